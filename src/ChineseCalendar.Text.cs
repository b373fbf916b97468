/*
 * Spells the date in m_dt as Chinese text: Day gives the day of the month in numerals, LunarYear
 * the year's stem and branch from m_calendar, and LunarDay the lunar day. The helpers index
 * constant character tables, so an index past a table throws.
 */
namespace LANBERIO
{
    public partial class ChineseCalendar
    {
        /// <summary>
        /// 中文数字
        /// </summary>
        private const string m_strNumbers = "〇一二三四五六七八九";
        /// <summary>
        /// 农历月名
        /// </summary>
        private static readonly string[] m_astrLunarMonths = { "正", "二", "三", "四", "五", "六", "七", "八", "九", "十", "冬", "腊" };
        /// <summary>
        /// 天干
        /// </summary>
        private const string m_strStems = "甲乙丙丁戊己庚辛壬癸";
        /// <summary>
        /// 地支
        /// </summary>
        private const string m_strBranches = "子丑寅卯辰巳午未申酉戌亥";

        /// <summary>
        /// 星期几的短字符（日 一 … 六）
        /// </summary>
        private static char[] GetShortWeekArray(int nDayOfWeek)
        {
            return new char[] { "日一二三四五六"[nDayOfWeek] };
        }

        /// <summary>
        /// 一位数字的中文（〇 … 九）
        /// </summary>
        private static char[] GetChineseNumber(int nDigit)
        {
            return new char[] { m_strNumbers[nDigit] };
        }

        /// <summary>
        /// 1到99的中文数字，如十三、二十、三十一
        /// </summary>
        private static string GetUpperChineseNumber(int n)
        {
            // The tens digit is written only from 2 up: 13 gives 十三, 20 gives 二十, 31 gives 三十一,
            // and 0 gives an empty string.
            int nTen = n / 10;
            int nUnit = n % 10;

            return (nTen > 1 ? m_strNumbers.Substring(nTen, 1) : "")
                + (nTen > 0 ? "十" : "")
                + (nUnit > 0 ? m_strNumbers.Substring(nUnit, 1) : "");
        }

        /// <summary>
        /// 月的中文（农历为正 二 … 十 冬 腊）
        /// </summary>
        private static char[] GetUpperChineseMonth(int nMonth, bool bLunar)
        {
            // Lunar months index the name table from 1, so 1 gives 正 and 12 gives 腊; otherwise the
            // number is spelled, so 11 gives 十一.
            return (bLunar ? m_astrLunarMonths[nMonth - 1] : GetUpperChineseNumber(nMonth)).ToCharArray();
        }

        /// <summary>
        /// 获得中文“日”的表示
        /// </summary>
        public string Day
        {
            get { return GetUpperChineseNumber(m_dt.Day) + "日"; }
        }

        /// <summary>
        /// 获得农历年（干支）的表示
        /// </summary>
        public string LunarYear
        {
            get
            {
                int nYear = m_calendar.GetSexagenaryYear(m_dt);

                // The - 1 turns the calendar's 1-based stem and branch into string indexes, so
                // stem 1 and branch 1 give 甲子年.
                return m_strStems.Substring(m_calendar.GetCelestialStem(nYear) - 1, 1)
                    + m_strBranches.Substring(m_calendar.GetTerrestrialBranch(nYear) - 1, 1)
                    + "年";
            }
        }

        /// <summary>
        /// 获得农历日的表示（初一 … 初十，十一 … 二十，廿一 … 廿九，三十）
        /// </summary>
        public string LunarDay
        {
            get
            {
                int nDay = m_calendar.GetDayOfMonth(m_dt);

                // 10 is written 初十, while 20 and 30 go to the number speller and come out as 二十
                // and 三十.
                if (nDay % 10 == 0)
                {
                    return nDay == 10 ? "初十" : GetUpperChineseNumber(nDay);
                }

                // Otherwise nDay / 10 picks 初, 十 or 廿 and the units digit follows: 3 gives 初三, 15
                // gives 十五, 21 gives 廿一.
                return "初十廿"[nDay / 10] + m_strNumbers.Substring(nDay % 10, 1);
            }
        }
    }
}
