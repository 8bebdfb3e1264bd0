using System;
using System.Globalization;

/// <summary>
/// Culture-independent texts of dates and times for PlayerPrefs and analytics, so the same
/// moment gives the same text on every device.
/// </summary>
public static class DateTimeUtil
{
    /// <summary>
    /// "yyyy-MM-dd HH:mm:ss", e.g. "2019-03-07 14:05:09"; DateTime.ParseExact with the same
    /// format and the invariant culture reads it back.
    /// </summary>
    public static string DateTimeToStringPlayerPrefs(DateTime dateTime)
    {
        return dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The English day name, e.g. "Thursday".
    /// </summary>
    public static string WeekDayToStringPlayerPrefs(DateTime dateTime)
    {
        return dateTime.DayOfWeek.ToString();
    }

    /// <summary>
    /// The hour on the 24-hour clock, two digits, e.g. "09" or "14".
    /// </summary>
    public static string HourToStringPlayerPrefs(DateTime dateTime)
    {
        return dateTime.ToString("HH", CultureInfo.InvariantCulture);
    }
}
