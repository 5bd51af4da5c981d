// Working replacement of the maker's MiscUtils, written from the game's callers: version, online state
// (setting GAME_OFFLINE=1 makes the game offline), nickname rules, server time stamps.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class MiscUtils
{
    /// <summary>The longest nickname, in characters.</summary>
    public const int NickNameMaxLength = 8;

    public static string GetVersion()
    {
        return Application.version;
    }

    public static bool IsOnline()
    {
        return Environment.GetEnvironmentVariable("GAME_OFFLINE") != "1";
    }

    /// <summary>A nickname is 1 to NickNameMaxLength letters (CJK ideographs included) or digits, nothing else.</summary>
    public static bool IsValidNickName(string name)
    {
        if (string.IsNullOrEmpty(name) || name.Length > NickNameMaxLength)
        {
            return false;
        }
        foreach (char c in name)
        {
            if (!char.IsLetterOrDigit(c))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Cuts the input's text to NickNameMaxLength characters (called as the text changes).</summary>
    public static void NickNameLengthCheck(InputField input)
    {
        if (input != null && input.text != null && input.text.Length > NickNameMaxLength)
        {
            input.text = input.text.Substring(0, NickNameMaxLength);
        }
    }

    /// <summary>The local date and time of a Unix time stamp in seconds (the server's time).</summary>
    public static DateTime GetDateTimeByTimeStamp(long timeStamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;
    }
}
