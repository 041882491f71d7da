using System;
using System.IO;
using System.Linq;

namespace JalleTo
{
    /// <summary>
    /// Argument checks shared by the helpers; each throws when one of its values fails.
    /// </summary>
    public static class Guards
    {
        public static void ThrowIfNullOrEmpty(params string[] values)
        {
            // Any stops at the first failing value, and the message does not say which argument it
            // was. A null argument given alone arrives as a one-element array and throws
            // ArgumentException.
            if (values.Any(string.IsNullOrEmpty))
            {
                throw new ArgumentException("A value is null or empty.");
            }
        }

        public static void ThrowIfNull(params object[] values)
        {
            if (values.Any(s => s == null))
            {
                throw new ArgumentNullException(nameof(values), "A value is null.");
            }
        }

        public static void ThrowIfNot(params bool[] conditions)
        {
            // Calling it with no conditions never throws.
            if (conditions.Any(s => !s))
            {
                throw new ArgumentException("A condition is not met.");
            }
        }

        public static void ThrowIfFileNotFound(string path)
        {
            // File.Exists is also false for folders and for paths the caller may not access, so
            // all of these throw.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found.", path);
            }
        }

        public static void ThrowIfFolderNotFound(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("Folder not found: " + path);
            }
        }
    }
}
