using System;
using System.Globalization;
using System.Text;

namespace LANBERIO
{
    /// <summary>
    /// 公历对象对应的农历年月日的类
    /// </summary>
    public partial class ChineseCalendar
    {
        /// <summary>
        /// 日历类
        /// </summary>
        private static ChineseLunisolarCalendar m_calendar = null;

        /// <summary>
        /// 构造方法
        /// </summary>
        static ChineseCalendar()
        {
            // One shared calendar instance serves every ChineseCalendar object, so it is created
            // once here rather than per instance.
            m_calendar = new ChineseLunisolarCalendar();
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public ChineseCalendar()
        {
            // Captures the clock once at construction; later reads of the properties keep
            // describing that moment, not the current time.
            m_dt = DateTime.Now;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="dt"></param>
        public ChineseCalendar(DateTime dt)
        {
            m_dt = dt;
        }

        /// <summary>
        /// 时间设置
        /// </summary>
        private DateTime m_dt;

        /// <summary>
        /// 时间设置
        /// </summary>
        public DateTime DateTime
        {
            get { return m_dt; }
            set { m_dt = value; }
        }

        /// <summary>
        /// 取得当前星期几的短字符串
        /// </summary>
        public string ShortWeek
        {
            get { return new String(GetShortWeekArray((int)m_dt.DayOfWeek)); }
        }

        /// <summary>
        /// 取得当前星期几的短全称字符串
        /// </summary>
        public string Week
        {
            get { return "星期" + ShortWeek; }
        }

        /// <summary>
        /// 获得中文“年”的表示
        /// </summary>
        public string Year
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                int nYear = m_dt.Year;
                // Peels off one decimal digit per pass and prepends it, so 2024 becomes four
                // Chinese digits in the original order; do/while makes year 0 still yield one
                // digit.
                do
                {
                    int nNext = nYear / 10;
                    sb.Insert(0, new string(GetChineseNumber(nYear - nNext * 10)));
                    nYear = nNext;
                } while (nYear > 0);
                sb.Append("年");

                return sb.ToString();
            }
        }

        /// <summary>
        /// 获得中文“月”的表示
        /// </summary>
        public string Month
        {
            get
            {
                return new string(GetUpperChineseMonth(m_dt.Month, false))
                    + "月";
            }
        }

        /// <summary>
        /// 获得中文“日期”的表示
        /// </summary>
        public string Date
        {
            get
            {
                return Year + Month + Day;
            }
        }

        /// <summary>
        /// 对象的简便表示
        /// </summary>
        public string ShortDate
        {
            get
            {
                return String.Format(
                    "{0}年{1}月{2}日",
                    m_dt.Year,
                    m_dt.Month,
                    m_dt.Day);
            }
        }

        /// <summary>
        /// 获得中文的农历月的表示
        /// </summary>
        public string LunarMonth
        {
            get
            {
                int nMonth = m_calendar.GetMonth(m_dt);
                int nYear = m_calendar.GetYear(m_dt);

                int nLeapMonth = 0;
                // A leap month shifts every later month number up by one in
                // ChineseLunisolarCalendar, so the first leap month found at or before nMonth is
                // subtracted back out.
                for (int i = 3; i <= nMonth; ++i)
                {
                    if (m_calendar.IsLeapMonth(nYear, i))
                    {
                        nLeapMonth = i;
                        if (i > 0)
                        {
                            --nMonth;
                        }
                        break;
                    }
                }

                // When the leap month sits right after the reduced month, the date falls in that
                // leap month itself and gets the leap prefix, e.g. calendar month 7 with leap
                // month 7 reduces to 6 and prints as leap month 6.
                return
                    (nLeapMonth == nMonth + 1 ? "闰" : "")
                    + new string(GetUpperChineseMonth(nMonth, true)) + "月";
            }
        }

        /// <summary>
        /// 获得农历日期的表示
        /// </summary>
        public string LunarDate
        {
            get 
            {
                return LunarYear + LunarMonth + LunarDay;
            }
        }

    }

}
