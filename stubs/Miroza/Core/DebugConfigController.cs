// Working replacement of the maker's DebugConfigController, written from the game's callers:
// the debug switch (cheat buttons and the like), off unless the setting GAME_DEBUG=1 turns it on.
using System;

public class DebugConfigController
{
    static DebugConfigController s_Instance;

    public bool _Debug;

    DebugConfigController()
    {
        _Debug = Environment.GetEnvironmentVariable("GAME_DEBUG") == "1";
    }

    public static DebugConfigController Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new DebugConfigController();
            }
            return s_Instance;
        }
    }
}
