/*
 * Checks that ChineseCalendar turns a DateTime into Chinese text for the date, the weekday and the
 * lunar date, including leap-month names and the day names used past the tenth and twentieth.
 */
using System;
using LANBERIO;
using Xunit;

public class CalendarTests
{
    [Fact]
    public void GivesChineseTextForDate()
    {
        ChineseCalendar calendar = new ChineseCalendar(new DateTime(2026, 12, 13));

        Assert.Equal("二〇二六年十二月十三日", calendar.Date);
        Assert.Equal("星期日", calendar.Week);
        Assert.Equal("丙午年冬月初五", calendar.LunarDate);
    }

    /// <summary>
    /// Each case pairs a Gregorian date with its expected lunar text; the first falls in a leap
    /// month.
    /// </summary>
    [Theory]
    [InlineData(2025, 8, 1, "乙巳年闰六月初八")]
    [InlineData(2025, 9, 1, "乙巳年七月初十")]
    [InlineData(2026, 3, 8, "丙午年正月二十")]
    [InlineData(2026, 3, 18, "丙午年正月三十")]
    public void GivesLunarDateWithLeapMonthsAndDayNames(int nYear, int nMonth, int nDay, string strLunarDate)
    {
        Assert.Equal(strLunarDate, new ChineseCalendar(new DateTime(nYear, nMonth, nDay)).LunarDate);
    }
}
