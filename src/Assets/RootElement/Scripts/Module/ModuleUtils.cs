/*
 * Static helpers for parsing recorded times and measuring a full-circle angle between vectors.
 */
using System;
using UnityEngine;

public class ModuleUtils
{
    public static float TimeToFloat(string time)
    {

        if (time == "0")
        {
            return 0;
        }

        var ss = time.Split(':');

        if (string.IsNullOrEmpty(ss[0]))
        {
            return 0;
        }

        // Reads minutes:seconds:hundredths, so "1:02:50" gives 60 + 2 + 0.5 = 62.5. Fewer than
        // three parts throws.
        float first = float.Parse(ss[0])*60;
        float second = float.Parse(ss[1]);
        float third = float.Parse(ss[2])*0.01f;
        return first + second + third;
    }

    public static float GetAngle(Vector3 from, Vector3 to)
    {
        // A negative cross-product z maps the 0–180 result to 360 minus it, so the range becomes
        // 0–360.
        if (Vector3.Cross(from, to).z >= 0)
        {
            return Vector3.Angle(from, to);
        }
        else
        {
            return 360 - Vector3.Angle(from, to);
        }
    }
}
