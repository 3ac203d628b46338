/*
 * Stateless static helpers for time strings, percentages capped at 100, dot-grouped numbers with
 * cash and coin forms, transform centres, price fractions, rounding to multiples, and platform
 * checks.
 */
using UnityEngine;
using System;

public class Helper
{
    public static string ToTime(float timeInSeconds)
    {
        // The value is truncated to whole seconds first, so 125.7 gives "2:05".
        int timeInMinutes = (int)timeInSeconds / 60;
        int timeInSecondsInt = (int)timeInSeconds % 60;

        return (timeInMinutes).ToString() + ":" + (timeInSecondsInt >= 10 ? timeInSecondsInt.ToString() : "0" + timeInSecondsInt.ToString());
    }

    public static int ToPercent(int count, int max)
    {
        // A zero count returns 0 before dividing, even when max is 0; results above 100 are
        // capped, so 150 of 100 gives 100.
        if (count == 0)
            return 0;

        int percent = (count * 100) / max;
        return percent <= 100 ? percent : 100;
    }

    public static int ToPercent(float count, float max)
    {
        if (count == 0f)
            return 0;

        // Rounds to the nearest whole percent, so 1 of 3 gives 33.
        int percent = Mathf.RoundToInt((count * 100f) / max);
        return percent <= 100 ? percent : 100;
    }

    public static string ToMinutesTime(int timeInSeconds)
    {
        int timeInMinutes = timeInSeconds / 60;
        int timeInSecondsInt = timeInSeconds % 60;
        // Minutes are not padded and seconds are, so 65 gives "1:05".
        return (timeInMinutes > 0 ? timeInMinutes.ToString() : "0") + ":" + (timeInSecondsInt > 9 ? timeInSecondsInt.ToString() : "0" + timeInSecondsInt.ToString());
    }

    public static string ToHoursTime(int timeInSeconds)
    {
        int timeInHours = timeInSeconds / 3600;
        if (timeInHours == 0)
        {
            return ToMinutesTime(timeInSeconds);
        }
        // Removes whole hours before splitting the rest, so 3725 gives "1:02:05".
        timeInSeconds -= timeInHours*3600;
        int timeInMinutes = timeInSeconds / 60;
        int timeInSecondsInt = timeInSeconds % 60;
        return (timeInHours).ToString() + ":" + (timeInMinutes >= 10 ? timeInMinutes.ToString() : "0" + timeInMinutes.ToString()) + ":" + (timeInSecondsInt >= 10 ? timeInSecondsInt.ToString() : "0" + timeInSecondsInt.ToString());
    }
    public static string ToHoursTimeIncludeZeros(int timeInSeconds)
    {
        int timeInHours = timeInSeconds / 3600;
        if (timeInHours == 0)
        {
            // ToMinutesTime does not pad minutes, so one zero is added below ten minutes: 65 seconds
            // gives "00:01:05".
            return "00:" + (timeInSeconds < 600 ? "0" : "") + ToMinutesTime(timeInSeconds);
        }
        timeInSeconds -= timeInHours * 3600;
        int timeInMinutes = timeInSeconds / 60;
        int timeInSecondsInt = timeInSeconds % 60;
        // Hours are padded too, so 3725 gives "01:02:05".
        return (timeInHours>=10 ? timeInHours.ToString() : "0" + timeInHours.ToString()) + ":" + (timeInMinutes >= 10 ? timeInMinutes.ToString() : "0" + timeInMinutes.ToString()) + ":" + (timeInSecondsInt >= 10 ? timeInSecondsInt.ToString() : "0" + timeInSecondsInt.ToString());
    }

    public static string ToNumber(int number)
    {
        bool isPositive = number >= 0;
        string incChars = Mathf.Abs(number).ToString();
        // Adds a dot every three digits from the right; i grows by 4 because each dot lengthens
        // the string by one, so 1234567 gives "1.234.567".
        for (int i = 3; i < incChars.Length; i += 4)
        {
            incChars = incChars.Insert(incChars.Length - i, ".");
        }

        return (isPositive) ? incChars : "-" + incChars;
    }

    public static string ToCash(int cash)
    {
        // The sign goes before the symbol, so -1500 gives "-$1.500".
        return (cash >= 0) ? "$" + Helper.ToNumber(cash) : "-$" + Helper.ToNumber(-cash);
    }

    public static string ToCoins(int cash)
    {
        // Integer division truncates, so 199 gives "1".
        return Helper.ToNumber(cash / 100);
    }
    public static int ToCoinsVal(int cash)
    {
        return cash / 100;
    }

    public static int ToCoinsValCeil(int cash)
    {
        // Rounds up instead, so 101 gives 2.
        return Mathf.CeilToInt(cash/100f);
    }

    public static Vector3 GetCenter(GameObject group)
    {
        Vector3 center = new Vector3(0, 0, 0);
        foreach (Transform child in group.transform)
        {
            center += child.localPosition;
        }
        // Averages the local positions of direct children only.
        return center / group.transform.childCount;
    }

    public static Vector3 GetGlobalCenter(GameObject group)
    {
        int count = 0;
        // Averages the world positions of the leaf transforms only.
        Vector3 outcenter = GetGlobalCenter(group.transform, ref count);
        return outcenter/count;
    }

    static Vector3 GetGlobalCenter(Transform transform, ref int count)
    {
        // A leaf adds its world position and raises count by one; a parent's own position is not
        // part of the average.
        if (transform.childCount == 0)
        {
            count++;
            return transform.position;
        }

        Vector3 center = new Vector3(0, 0, 0);
        foreach (Transform child in transform)
        {
            center += GetGlobalCenter(child, ref count);
        }
        return center;
    }

    public static int GetReplaceCash(int price)
    {
      return price/10;
    }

    public static int GetRepairCash(int price)
    {
      return price/5;
    }

    public static void SetRandomSeed()
    {
        // Seeds Unity's generator from the clock ticks cast to int.
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
    }

    public static int RoundMultipleInt(int value, int multiple)
    {
        // Rounds down to a multiple, so 27 with multiple 10 gives 20.
        return value/multiple*multiple;
    }

    public static int RoundMultipleIntNoZero(int value, int multiple)
    {
        int ret = value/multiple*multiple;
        // A result of zero or less becomes the multiple itself, so 7 with multiple 10 gives 10.
        return ret > 0 ? ret : multiple;
    }

    public static bool IsEditor()
    {
        return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor ? true : false;
    }

    public static bool IsDesktop()
    {
        return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer ? true : false;
    }

    public static bool IsWindowsPhone()
    {
        return Application.platform == RuntimePlatform.WP8Player || Application.platform == RuntimePlatform.WSAPlayerARM;
    }
}
