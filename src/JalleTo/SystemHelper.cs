/*
 * Wraps platform and DNS queries: an OS version test, IPv4 lookups for a host name, and a check
 * that text parses as an IP address.
 */
using System;
using System.Net;
using System.Linq;
using System.Net.Sockets;
using System.Security.Principal;

namespace JalleTo
{
    /// <summary>
    /// 系统帮助类
    /// </summary>
    public static class SystemHelper
    {

        #region 函数

        /// <summary>
        /// 是否大于 windows 7 的系统
        /// </summary>
        /// <returns></returns>
        public static bool IsWindows7Above()
        {
            // NT version 6.1 is Windows 7, so the test is true for Windows 7 and every later NT
            // release.
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1);
        }

        /// <summary>
        /// 获取IP地址
        /// </summary>
        /// <param name="address">请求地址</param>
        /// <returns>返回IP</returns>
        public static string GetIPAddress(string address)
        {
            if (address.IsNullOrWhiteSpace())
            {
                return null;
            }
            // GetHostEntry resolves through DNS and throws when resolution fails; only IPv4
            // entries are kept, and the first one, or null, is returned.
            return Dns.GetHostEntry(address).AddressList.FirstOrDefault(s => s.AddressFamily == AddressFamily.InterNetwork)?.ToString();
        }

        /// <summary>
        /// 获取地址列表
        /// </summary>
        /// <param name="address">请求地址</param>
        /// <returns>返回IP地址列表</returns>
        public static string[] GetIPAddressList(string address)
        {
            if (address.IsNullOrWhiteSpace())
            {
                return null;
            }
            // Runs the same lookup but returns all IPv4 addresses in resolver order; a host with
            // only IPv6 entries gives an empty array, while blank input gives null.
            return Dns.GetHostEntry(address).AddressList.Where(s => s.AddressFamily == AddressFamily.InterNetwork).Select(s => s.ToString()).ToArray();
        }

        /// <summary>
        /// 判断是否是IP地址
        /// </summary>
        /// <param name="address">需要判断是否为IP地址的文本</param>
        /// <returns>是否为IP地址</returns>
        public static bool IsIPAddress(string address)
        {
            if (address.IsNullOrWhiteSpace())
            {
                return false;
            }
            IPAddress ip;
            // TryParse accepts IPv6 as well as IPv4 text.
            return IPAddress.TryParse(address, out ip);
        }
        #endregion
    }
}
