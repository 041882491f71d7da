/*
 * Static file-system helpers over System.IO: copying and deleting folder trees, listing files by
 * folder name or extension, choosing a free file name, converting between absolute, relative and
 * slash-style paths, and reading whole files. Most public methods check their string arguments
 * through Guards before touching the disk. The string overload of CopyFolder wraps its paths in
 * DirectoryInfo and hands them to a private recursive overload. GetFileName falls back to
 * GetNewFileName when the name is taken, and GetFilesFromDirectory recurses into itself. No state
 * is kept, so each call works only on what is on disk at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace JalleTo
{
    /// <summary>
    ///     处理文件夹和文件的工具类
    /// </summary>
    public static class FileSystemHelper
    {
        /// <summary>
        ///     复制文件夹
        /// </summary>
        /// <param name="sourceFolder">原始文件夹路径</param>
        /// <param name="destFolder">目标文件夹路径</param>
        /// <param name="token">CancellationToken</param>
        public static void CopyFolder(string sourceFolder, string destFolder, CancellationToken token)
        {
            Guards.ThrowIfNullOrEmpty(sourceFolder, destFolder);
            Guards.ThrowIfNull(token);

            var source = new DirectoryInfo(sourceFolder);
            var target = new DirectoryInfo(destFolder);

            // Delegates to the recursive overload, which does all the creating and copying.
            CopyFolder(source, target, token);
        }

        /// <summary>
        ///     复制文件夹
        /// </summary>
        /// <param name="source">原始文件夹路径</param>
        /// <param name="target">目标文件夹路径</param>
        /// <param name="token">CancellationToken</param>
        private static void CopyFolder(DirectoryInfo source, DirectoryInfo target, CancellationToken token)
        {
            Guards.ThrowIfNull(source, target, token);

            //通过递归的方式实现文件夹的复制，并保存文件和目录的原有结构
            Directory.CreateDirectory(target.FullName);

            //复制文件
            foreach (var fi in source.GetFiles())
            {
                //如果取消，终止方法
                token.ThrowIfCancellationRequested();
                // Existing files in the target are overwritten. Cancellation is checked before
                // each file and before each subfolder, so a cancelled copy stops with the
                // exception and leaves the files already copied in place.
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            //循环子文件夹
            foreach (var diSourceSubDir in source.GetDirectories())
            {
                //如果取消，终止方法
                token.ThrowIfCancellationRequested();

                // CreateSubdirectory makes the matching folder under the target, and the recursion
                // then fills it, keeping the tree shape; a folder's own files are copied before
                // any of its subfolders are entered.
                var nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyFolder(diSourceSubDir, nextTargetSubDir, token);
            }
        }

        /// <summary>
        ///     删除文件或文件夹
        /// </summary>
        public static void DeleteFileSystemEntry(string path)
        {
            // A directory path is removed with everything under it, a file path is deleted alone,
            // and a path that exists as neither is left without error.
            Guards.ThrowIfNullOrEmpty(path);

            //删除文件夹及所有内容
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            //删除单个文件
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        ///     如果文件夹下没有任何文件，则删除之
        /// </summary>
        /// <param name="path">文件夹路径</param>
        public static void DeleteDirectoryIfEmpty(string path)
        {
            Guards.ThrowIfNullOrEmpty(path);

            // A missing folder simply returns. The file search below covers all subfolders, so a
            // tree holding only empty subfolders counts as empty and is deleted whole, while one
            // file anywhere keeps the entire folder.
            if (!Directory.Exists(path)) return;

            //检查文件夹内是否有文件
            var files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
            //没有文件则直接删除
            if (files.IsNullOrEmpty())
                Directory.Delete(path, true);
        }

        /// <summary>
        ///     递归遍历某个文件夹下的所有文件
        /// </summary>
        /// <param name="dirPath">要遍历的文件夹路径</param>
        /// <param name="ignoreFolders">要忽略的文件夹名称（不是文件夹路径，也不包括子文件夹里的文件）</param>
        public static List<string> GetFilesFromDirectory(string dirPath, IEnumerable<string> ignoreFolders = null)
        {
            Guards.ThrowIfNullOrEmpty(dirPath);

            var result = new List<string>();

            // Files directly in this folder are added first, then each subfolder's files are
            // appended depth-first, in the order Directory.GetFiles and GetDirectories return
            // them.
            var files = Directory.GetFiles(dirPath);
            if (files != null && files.Length > 0)
                result.AddRange(files);

            var dirs = Directory.GetDirectories(dirPath);
            // The else below pairs with the inner ignore-list test: with a null or empty ignore
            // list every subfolder is searched.
            if (dirs != null && dirs.Length > 0)
                if (ignoreFolders != null && ignoreFolders.Any())
                    foreach (var dir in dirs)
                    {
                        // Only the last path segment is compared, and the ignore list is passed to
                        // every recursive call, so a folder with an ignored name is skipped at any
                        // depth. Example: with the list {"bin"}, both root\bin and root\src\bin
                        // are skipped.
                        var folderName = Path.GetFileName(dir);
                        if (!ignoreFolders.Contains(folderName))
                            result.AddRange(GetFilesFromDirectory(dir, ignoreFolders));
                    }
                else
                    foreach (var dir in dirs)
                        result.AddRange(GetFilesFromDirectory(dir));

            return result;
        }

        /// <summary>
        ///     筛选出对应扩展名的文件
        /// </summary>
        public static IEnumerable<FileInfo> GetFilesByExtensions(DirectoryInfo dirInfo, params string[] extensions)
        {
            // Extensions must include the leading dot, as FileInfo.Extension does, and case is
            // ignored: ".jpg" matches photo.JPG, but "jpg" matches nothing. Only files directly in
            // dirInfo are searched, and the query runs lazily when enumerated.
            var allowedExtensions = new HashSet<string>(extensions, StringComparer.OrdinalIgnoreCase);
            return dirInfo.EnumerateFiles().Where(f => allowedExtensions.Contains(f.Extension));
        }

        /// <summary>
        ///     筛选出对应扩展名的文件
        /// </summary>
        public static IEnumerable<FileInfo> GetFilesByExtensions(DirectoryInfo dirInfo, bool recursive,
            params string[] extensions)
        {
            var allowedExtensions = new HashSet<string>(extensions, StringComparer.OrdinalIgnoreCase);
            // With recursive set, the whole subtree is searched; otherwise the result is the same
            // as the overload without the flag.
            if (recursive)
                return dirInfo.EnumerateFiles("*", SearchOption.AllDirectories)
                    .Where(f => allowedExtensions.Contains(f.Extension));

            return dirInfo.EnumerateFiles().Where(f => allowedExtensions.Contains(f.Extension));
        }

        /// <summary>
        ///     获得存在的文件长度，并格式化为易于阅读的字符串
        /// </summary>
        public static string GetFileLengthString(string fileName)
        {
            Guards.ThrowIfNullOrEmpty(fileName);
            Guards.ThrowIfFileNotFound(fileName);

            var fileInfo = new FileInfo(fileName);
            // The length is read from FileInfo, and the formatting is left to
            // StringHelper.GetSizeString.
            return StringHelper.GetSizeString(fileInfo.Length);
        }

        /// <summary>
        ///     获取指定文件的建议名
        ///     （程序会先判断当前文件是否存在，如果不存在，则建议名与文件名相同，如果存在，则生成建议名）
        /// </summary>
        /// <param name="dirPath">要保存的目录</param>
        /// <param name="fileName">文件名</param>
        public static string GetFileName(string dirPath, string fileName)
        {
            Guards.ThrowIfNullOrEmpty(dirPath, fileName);

            var fullPath = Path.Combine(dirPath, fileName);
            // A folder with the same name also counts as taken. When the name is free, the
            // combined full path is returned, not the bare name.
            if (File.Exists(fullPath) || Directory.Exists(fullPath))
                return GetNewFileName(dirPath, fileName);

            return fullPath;
        }

        /// <summary>
        ///     在给定的工作目录下创建一个建议文件名
        /// </summary>
        public static string GetNewFileName(string dirPath, string fileName)
        {
            Guards.ThrowIfNullOrEmpty(dirPath, fileName);

            var name = Path.GetFileNameWithoutExtension(fileName);
            var ext = Path.GetExtension(fileName);

            // Numbering starts at 2 and rises until neither a file nor a folder has the name.
            // Example: report.txt in a folder already holding report(2).txt gives report(3).txt; a
            // name without an extension, such as notes, becomes notes(2).
            var index = 2;
            string fullName;
            do
            {
                fullName = Path.Combine(dirPath, name + $"({index++})" + ext);
            } while (File.Exists(fullName) || Directory.Exists(fullName));

            return fullName;
        }

        /// <summary>
        ///     获取文件系统实体的全路径
        /// </summary>
        public static string GetFullPath(string path)
        {
            Guards.ThrowIfNullOrEmpty(path);

            // Path.GetFullPath resolves a relative path against the process's current directory,
            // so equality with the input means the path was already absolute and normalized.
            var fullPath = Path.GetFullPath(path); //说明是全路径
            // Otherwise the path is combined with the application base directory, not the current
            // directory. If path was rooted but not normalized, such as C:\a\..\b, Path.Combine
            // returns it unchanged.
            if (fullPath.Equals(path)) return fullPath;

            //否则，把路径附加到程序的根目录上
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, path);
        }

        /// <summary>
        ///     获取相对路径
        /// </summary>
        public static string GetRelativePath(string path, string baseDir)
        {
            Guards.ThrowIfNullOrEmpty(path, baseDir);

            var stringComparison = StringComparison.CurrentCultureIgnoreCase;
            // The prefix test ignores case using the current culture and must end at a path
            // boundary. A path outside baseDir is returned unchanged.
            if (path.StartsWith(baseDir, stringComparison) && (path.Length == baseDir.Length ||
                @"\/".IndexOf(path[baseDir.Length]) >= 0 || @"\/".IndexOf(baseDir[baseDir.Length - 1]) >= 0))
            {
                //满足这个条件，说明是的子文件或子文件夹的路径
                var subPath = path.Substring(baseDir.Length);
                // Example: path C:\data\img\a.png with baseDir C:\data leaves \img\a.png, and the
                // single leading separator is dropped to give img\a.png. A path equal to baseDir
                // yields an empty string.
                if (subPath.StartsWith(@"\") || subPath.StartsWith(@"/"))
                    subPath = subPath.Substring(1);
                return subPath;
            }

            return path;
        }

        /// <summary>
        ///     读取文件的所有二进制数据
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>读取到的所有二进制数据</returns>
        public static byte[] ReadAllBytes(string fileName)
        {
            Guards.ThrowIfNullOrEmpty(fileName);
            Guards.ThrowIfFileNotFound(fileName);

            // The length is taken before opening, and at most that many bytes are read, so data
            // appended after this point is not returned.
            var length = (int) new FileInfo(fileName).Length;
            // The sharing flags let other processes keep reading, writing or deleting the file
            // while it is open here.
            using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read,
                FileShare.ReadWrite | FileShare.Read | FileShare.Write | FileShare.Delete))
            {
                using (var reader = new BinaryReader(fs))
                {
                    return reader.ReadBytes(length);
                }
            }
        }

        /// <summary>
        ///     读取文本文件的全部内容
        /// </summary>
        /// <param name="fileName">文本文件的文件名</param>
        /// <param name="encoding">编码方式</param>
        /// <returns>文本文件的内容</returns>
        public static string ReadAllText(string fileName, Encoding encoding)
        {
            Guards.ThrowIfNullOrEmpty(fileName);
            Guards.ThrowIfFileNotFound(fileName);

            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read,
                FileShare.ReadWrite | FileShare.Read | FileShare.Write | FileShare.Delete))
            {
                // StreamReader still honors a byte order mark at the start of the file, which
                // takes precedence over the given encoding.
                using (var reader = new StreamReader(fs, encoding))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        ///     读取文本文件的全部内容
        /// </summary>
        /// <param name="fileName">文本文件的文件名</param>
        public static string ReadAllText(string fileName)
        {
            Guards.ThrowIfNullOrEmpty(fileName);
            Guards.ThrowIfFileNotFound(fileName);

            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read,
                FileShare.ReadWrite | FileShare.Read | FileShare.Write | FileShare.Delete))
            {
                // Without an encoding, StreamReader assumes UTF-8 unless a byte order mark says
                // otherwise.
                using (var reader = new StreamReader(fs))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        ///     尝试创建新的文件夹
        /// </summary>
        /// <param name="path">文件夹路径</param>
        public static void TryCreateDirectory(string path)
        {
            Guards.ThrowIfNullOrEmpty(path);

            // An existing folder is left as it is.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        /// <summary>
        ///     转换成Linux的路径格式
        /// </summary>
        public static string ChangePathToLinux(string path)
        {
            Guards.ThrowIfNullOrEmpty(path);
            // Example: \docs\a.txt becomes docs/a.txt. Only one leading separator is removed, so
            // \\x becomes /x.
            path = path.Replace(@"\", "/");
            if (path.StartsWith("/")) path = path.Substring(1);
            return path;
        }

        /// <summary>
        ///     转换成Windows的路径格式
        /// </summary>
        public static string ChangePathToWindows(string path)
        {
            Guards.ThrowIfNullOrEmpty(path);
            // Mirror of ChangePathToLinux: /a/b becomes a\b, with a single leading backslash
            // dropped.
            path = path.Replace("/", @"\");
            if (path.StartsWith(@"\")) path = path.Substring(1);
            return path;
        }

        /// <summary>
        ///     判断指定的文件是否可以读取
        /// </summary>
        /// <param name="path">文件完整路径</param>
        /// <returns>是否可以读取</returns>
        public static bool IsFileReadable(string path)
        {
            Guards.ThrowIfNullOrEmpty(path);

            try
            {
                // FileShare.None makes the open fail whenever another handle is open on the file,
                // so a file in use reports false. Missing files and access errors also report
                // false, because every exception is caught.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
                    return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///     获取路径中实际存在的最近一级文件夹路径
        /// </summary>
        public static string GetEffectivePath(string path)
        {
            // Blank input returns null without touching the disk.
            if (string.IsNullOrWhiteSpace(path))
                return null;
            var d = path;
            while (true)
            {
                if (Directory.Exists(d))
                    return d;
                // Directory.GetParent returns null at a root, which ends the walk. Example:
                // C:\data\new\sub with only C:\data existing returns C:\data; if no ancestor
                // exists, the result is null.
                var parent = (Directory.GetParent(d))?.FullName;
                if (string.IsNullOrEmpty(parent) || parent == d)
                    break;
                d = parent;
            }
            return null;
        }
    }
}
