using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalleTo
{
    /// <summary>
    /// Null-safe helpers for sequences and strings.
    /// </summary>
    public static class Extensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // Any() starts enumerating the sequence, so a sequence that can be read only once
            // loses items for later use.
            return source == null || !source.Any();
        }

        public static bool HadItems<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }

        public static string StringJoin(this IEnumerable<string> source, string separator)
        {
            // Null items join as empty strings. A null source throws ArgumentNullException.
            return string.Join(separator, source);
        }

        /// <summary>
        /// Runs the action for each item, in order on this thread, or in parallel when asked.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action, bool parallel)
        {
            if (parallel)
            {
                // ForAll runs the action on pool threads in no set order, so the action must be
                // thread-safe. Its exceptions arrive wrapped in an AggregateException.
                source.AsParallel().ForAll(action);
                return;
            }
            foreach (var item in source)
            {
                action(item);
            }
        }

        public static bool IsNullOrWhiteSpace(this string s)
        {
            return string.IsNullOrWhiteSpace(s);
        }

        public static bool IsContainValidText(this string s)
        {
            // True only when s has at least one non-whitespace character. Null gives false.
            return !string.IsNullOrWhiteSpace(s);
        }

        public static bool FileExists(this string path)
        {
            return File.Exists(path);
        }
    }
}
