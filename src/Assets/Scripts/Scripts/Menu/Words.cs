/// <summary>
/// Formats counts and countdowns for the menu. GetNumEnding picks one of three word forms from the
/// last two digits: 11 to 19 take the third form; otherwise a last digit of 1 takes the first, 2 to
/// 4 the second and the rest the third. E.g. 21 gives the first and 112 the third. GetEndingTime
/// starts with one of two colour tags and adds localized days when a day or more is left, e.g.
/// 90061 seconds give 1 day and 1:01:01. GetEndingTimeHour puts all the time in hours, e.g.
/// 25:01:01. Ends already passed show 0:00:00.
/// </summary>
public static class Words
{
    public enum ColorTypes
    {
        upgrade,
        shop,
    }

    // endings: { for 1, for 2..4, for 5..20 }, e.g. день, дня, дней
    public static string GetNumEnding(int number, string[] endings)
    {
        int n = System.Math.Abs(number) % 100;
        if (n >= 11 && n <= 19)
            return endings[2];
        n = n % 10;
        if (n == 1)
            return endings[0];
        if (n >= 2 && n <= 4)
            return endings[1];
        return endings[2];
    }

    // time left till endTime: [D days] H:MM:SS, coloured for the place it is shown
    public static string GetEndingTime(int nowTime, int endTime, ColorTypes colorType)
    {
        int left = endTime - nowTime;
        if (left < 0)
            left = 0;

        int days = left / 86400;
        string text = colorType == ColorTypes.shop ? "^CffffffFF" : "^Cffb400FF";
        if (days > 0)
        {
            text += days + " " + GetNumEnding(days, new string[] {
                Localization.GetTranslationForWord(Localization.GetWord("TIME_DAY")),
                Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS2")),
                Localization.GetTranslationForWord(Localization.GetWord("TIME_DAYS5")) }) + " ";
        }
        return text + string.Format("{0}:{1:00}:{2:00}", (left % 86400) / 3600, (left % 3600) / 60, left % 60);
    }

    // time left till endTime in hours: H:MM:SS
    public static string GetEndingTimeHour(int nowTime, int endTime)
    {
        int left = endTime - nowTime;
        if (left < 0)
            left = 0;
        return string.Format("{0}:{1:00}:{2:00}", left / 3600, (left % 3600) / 60, left % 60);
    }
}
