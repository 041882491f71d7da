/*
 * Maps a date to a weekday number from 1 to 7, where Monday is 1 and Sunday, which .NET numbers 0,
 * becomes 7.
 */
using System;

namespace JalleTo
{
    /// <summary>
    /// 日期时间的工具类
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// 获取指定日期是一周的第几天。注意，本方法中是以周一为一周的第一天而不是系统默认的周日（星期天）。
        /// </summary>
        public static int GetDayOfWeek(DateTime date)
        {
            int weekday = (int)date.DayOfWeek;
            return weekday == 0 ? 7 : weekday;
        }
    }
}
