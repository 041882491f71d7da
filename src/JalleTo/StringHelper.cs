/*
 * Static string utilities: size and bit-rate formatting, enum parsing, e-mail and
 * Chinese-character checks, multi-string search, random strings and reading numbers in Chinese.
 * NumberToChinese reads digits in four-digit groups and feeds TimeToBroadcastText, and LogId is a
 * 48-character RandomString. Several methods start with Guards checks on their input, and no state
 * is kept between calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace JalleTo
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringHelper
    {

        #region 函数

        /// <summary>
        /// 获取一个48个字符组成的不重复的日志ID
        /// </summary>
        public static string LogId
        {
            get
            {
                return RandomString(48);
            }
        }

        /// <summary>
        /// 根据枚举类型和枚举值的描述转换到枚举
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="value">枚举值的描述</param>
        /// <returns>对应的枚举</returns>
        /// <remarks>使用示范：var x = StringHelper.EnumParse&lt;WorkType&gt;("加工中心");</remarks>
        public static T EnumParse<T>(string value) where T : struct
        {
            Guards.ThrowIfNullOrEmpty(value);
            // The struct constraint admits any value type, hence the run-time IsEnum check.
            Guards.ThrowIfNot(typeof(T).IsEnum);

            T result;
            // Enum.TryParse matches a member name, case-sensitively, or a numeric string;
            // unparsable input yields default(T) rather than throwing.
            return Enum.TryParse<T>(value, out result) ? result : default(T);
        }
        /// <summary>
        /// 根据字节取大小的描述
        /// </summary>
        /// <param name="value">字节数</param>
        /// <returns></returns>
        public static string GetSizeString(double value)
        {
            int i = 0;
            string[] sizeArray = { "B", "KB", "MB", "GB", "TB" };
            // Divides by 1024 until the value is below 1024 or the unit is TB, so larger amounts
            // stay in TB; values under 1024, negatives included, are not divided.
            while (value >= 1024 && i < sizeArray.Length - 1)
            {
                value /= 1024;
                i++;
            }
            // The format keeps at most one decimal and no trailing zero: 1536 gives 1.5 KB, 1024
            // gives 1 KB, 1000 gives 1000 B.
            return string.Format("{0:#0.#} {1}", value, sizeArray[i]);
        }
        /// <summary>
        /// 根据速度取大小的描述
        /// </summary>
        /// <param name="value">速度值</param>
        /// <returns></returns>
        public static string GetSpeedString(double value)
        {
            int i = 0;
            string[] speedArray = { "bps", "Kbps", "Mbps", "Gbps" };
            // Uses the same 1024 steps but tops out at Gbps: 1572864 gives 1.5 Mbps.
            while (value >= 1024 && i < speedArray.Length - 1)
            {
                value /= 1024;
                i++;
            }
            return string.Format("{0:#0.#} {1}", value, speedArray[i]);
        }

        /// <summary>
        /// 是否是Email
        /// </summary>
        /// <param name="text">文本</param>
        /// <returns></returns>
        public static bool IsEmail(string text)
        {
            Guards.ThrowIfNullOrEmpty(text);
            // The anchored pattern needs word characters, hyphens or dots before @, then dotted
            // labels ending in 2–4 letters or 1–3 digits, or a bracketed dotted IPv4 form.
            Regex regex = new Regex(@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            return regex.IsMatch(text);
        }
        /// <summary>
        /// 报告指定串中指定集合内”任意一个”字符串第一个匹配项的从零开始的索引位置。
        /// </summary>
        /// <param name="text">原字符串</param>
        /// <param name="items">要搜索的字符串集合</param>
        /// <param name="startIndex">搜索原字符串的起始位置</param>
        /// <returns></returns>
        public static int IndexOfAny(string text, IEnumerable<string> items, int startIndex)
        {
            Guards.ThrowIfNullOrEmpty(text);

            var indexList = new List<int>();
            foreach (var item in items)
            {
                // Uses the culture-sensitive IndexOf, so an empty item matches at startIndex
                // itself.
                var i = text.IndexOf(item, startIndex);
                if (i >= 0)
                {
                    indexList.Add(i);
                }
            }
            // The smallest hit wins: "abcabc" searched from 1 with "c" and "b" gives 1; no hits,
            // or no items, give -1.
            return indexList.IsNullOrEmpty() ? -1 : indexList.Min();
        }
        /// <summary>
        /// 美化字符串末尾的空格
        /// </summary>
        /// <param name="text">文本</param>
        /// <returns></returns>
        /// <remarks>美化字符串末尾的空格，防止换行</remarks>
        public static string RemoveExtraSpace(string text)
        {
            Guards.ThrowIfNullOrEmpty(text);
            return Regex.Replace(text, @"\b\s+\b", "\u00A0");
        }
        /// <summary>
        /// 随机字符串
        /// </summary>
        /// <param name="length">随机字符串长度</param>
        /// <returns></returns>
        public static string RandomString(int length)
        {
            Guards.ThrowIfNot(length > 0);
            // Every character is drawn from the system's cryptographic generator.
            string s = string.Empty;
            for (int i = 0; i < length; i++)
            {
                // The upper bound of GetInt32 is exclusive, so each step picks uniformly among the
                // 62 digits and ASCII letters.
                s += "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".Substring(RandomNumberGenerator.GetInt32(0, "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".Length), 1);
            }
            return s;
        }
        /// <summary>
        /// 是否包含汉字
        /// </summary>
        /// <param name="str">文本</param>
        /// <returns></returns>
        public static bool IsContainChinese(string str)
        {
            // One character in U+4E00–U+9FA5 anywhere gives true; a null string throws from
            // Regex.IsMatch.
            return Regex.IsMatch(str, @"[\u4e00-\u9fa5]");
        }
        /// <summary>
        /// 把时间转换成中文报时
        /// </summary>
        /// <param name="time">时间</param>
        /// <returns></returns>
        public static string TimeToBroadcastText(DateTime time)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("现在是北京时间：");
            sb.Append(NumberToChinese(time.Hour));
            sb.Append("点");
            // Uses the DateTime as given, with no time zone conversion: 14:30 gives 十四点半, 9:05
            // gives 九点五分 and 0:00 gives 零点整.
            if (time.Minute == 0)
                sb.Append("整");
            else if (time.Minute == 30)
                sb.Append("半");
            else
            {
                sb.Append(NumberToChinese(time.Minute));
                sb.Append("分");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 将数字转换为中文大写
        /// </summary>
        /// <param name="value">整数</param>
        /// <returns></returns>
        public static string NumberToChinese(int value)
        {
            // Splits the decimal digits from the left into four-digit groups, with the first group
            // taking the remainder, so 123456 gives "12" and "3456"; len tracks where each group
            // starts.
            string szStr = value.ToString();
            string[] szCh = new string[] { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
            string[] digitUnits = new string[] { "", "十", "百", "千" };
            string[] sectionUnits = new string[] { "", "万", "亿", "万亿" };
            string strReturn = "";
            int len = 0;
            int tlen = szStr.Length % 4;
            int num;
            if (tlen > 0)
                num = szStr.Length / 4 + 1;
            else
                num = szStr.Length / 4;
            for (int i = num; i > 0; i--)
            {
                int vLen = 4;
                if (i == num && tlen != 0)
                {
                    vLen = tlen;
                }
                string sz = szStr.Substring(len, vLen);
                for (int n = sz.Length, j = 0; j < n; j++)
                {
                    var k = Convert.ToInt32(sz.Substring(j, 1));
                    if (k == 0)
                    {
                        // A zero is written only before a non-zero digit in its group and never
                        // twice in a row, so 10005 gives 一万零五.
                        if (j < n - 1 && Convert.ToInt32(sz.Substring(j + 1, 1)) > 0)
                        {
                            if (!strReturn.EndsWith(szCh[k]))
                            {
                                strReturn += szCh[k];
                            }
                        }
                    }
                    else
                    {
                        // The leading 一 is dropped only for a tens digit of 1 at the very start,
                        // so 14 gives 十四 but 110 gives 一百一十.
                        if (strReturn.Length != 0 | (j != n - 2 | k != 1))
                        {
                            strReturn += szCh[k];
                        }
                        strReturn += digitUnits[n - j - 1];
                    }
                }
                len += vLen;

                // Lower groups that are all zeros get no unit (100000000 gives 一亿), while the
                // first group always gets one.
                if (i < num)
                {
                    if (Convert.ToInt32(sz) != 0)
                    {
                        strReturn += sectionUnits[i - 1];
                    }
                }
                else
                    strReturn += sectionUnits[i - 1];
            }
            // Zero writes nothing in the loop, so the empty result becomes 零.
            if (string.IsNullOrEmpty(strReturn))
            {
                strReturn = "零";
            }
            return strReturn;
        }
        #endregion
    }
}
