/*
 * Forwards error, warning, info, debug and trace messages, with or without exceptions, to one NLog
 * logger. Where they end up depends on NLog's configuration.
 */
using System;
using NLog;

namespace JalleTo
{
    /// <summary>
    /// 使用NLog写的日志类
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// The logger is named after the class that creates it, so every entry carries LogHelper's
        /// name rather than the caller's.
        /// </summary>
        private static Logger MyLogger = NLog.LogManager.GetCurrentClassLogger();
        public static void Error(Exception ex, string message)
        {
            MyLogger.Error(ex, message);
        }
        public static void Error(Exception ex)
        {
            MyLogger.Error(ex);
        }
        public static void Error(string message)
        {
            MyLogger.Error(message);
        }
        public static void Info(string message)
        {
            MyLogger.Info(message);
        }
        public static void Warn(Exception ex)
        {
            MyLogger.Warn(ex);
        }
        public static void Warn(string message)
        {
            MyLogger.Warn(message);
        }
        public static void Debug(string message)
        {
            MyLogger.Debug(message);
        }
        public static void Trace(string message)
        {
            MyLogger.Trace(message);
        }
    }
}
