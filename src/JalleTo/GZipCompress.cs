/*
 * GZip helpers for three kinds of input: byte arrays compressed in memory, strings carried as
 * Base64 of compressed bytes, and files, or a folder's top-level files, written next to themselves
 * with a .gz suffix. Each Decompress overload reverses the matching Compress overload, and the
 * folder methods just loop over files and call the single-file methods.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace JalleTo
{
    /// <summary>
    ///     GZip压缩工具
    /// </summary>
    public class GZipCompress
    {
        #region SavedGZip

        /// <summary>
        ///     压缩Byte
        /// </summary>
        public static byte[] Compress(byte[] inputBytes)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                // leaveOpen is true so outStream stays usable after the GZipStream is disposed.
                // The dispose must come before ToArray, because it writes the final block and the
                // gzip footer.
                using (GZipStream zipStream = new GZipStream(outStream, CompressionMode.Compress, true))
                {
                    zipStream.Write(inputBytes, 0, inputBytes.Length);
                }
                return outStream.ToArray();
            }
        }

        /// <summary>
        ///     压缩
        /// </summary>
        public static string Compress(string input)
        {
            // The text is turned into bytes with Encoding.Default, compressed, then Base64-encoded
            // so the result is printable; Decompress(string) undoes these steps in reverse order.
            return Convert.ToBase64String(Compress(Encoding.Default.GetBytes(input)));
        }

        /// <summary>
        ///     压缩文件夹
        /// </summary>
        public static void Compress(DirectoryInfo dir)
        {
            // Only files directly in the folder are processed; subfolders are not entered.
            foreach (FileInfo fileToCompress in dir.GetFiles())
            {
                Compress(fileToCompress);
            }
        }

        /// <summary>
        ///     压缩文件
        /// </summary>
        public static void Compress(FileInfo fileToCompress)
        {
            using (FileStream originalFileStream = fileToCompress.OpenRead())
            {
                // Hidden files and files already ending in .gz are skipped, although the source is
                // opened before this check. Output goes to the same path plus .gz, e.g. log.txt to
                // log.txt.gz, and File.Create overwrites any existing file of that name.
                if (((File.GetAttributes(fileToCompress.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden) &
                    (fileToCompress.Extension != ".gz"))
                {
                    using (FileStream compressedFileStream = File.Create(fileToCompress.FullName + ".gz"))
                    {
                        using (GZipStream compressionStream = new GZipStream(compressedFileStream,
                            CompressionMode.Compress))
                        {
                            originalFileStream.CopyTo(compressionStream);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        ///     解压缩
        /// </summary>
        public static byte[] Decompress(byte[] inputBytes)
        {
            using (MemoryStream inputMs = new MemoryStream(inputBytes))
            {
                using (MemoryStream outputMs = new MemoryStream())
                {
                    using (GZipStream unzipStream = new GZipStream(inputMs, CompressionMode.Decompress))
                    {
                        unzipStream.CopyTo(outputMs);
                        return outputMs.ToArray();
                    }
                }
            }
        }


        /// <summary>
        ///     解压缩
        /// </summary>
        public static string Decompress(string input)
        {
            byte[] outBytes = Decompress(Convert.FromBase64String(input));
            return Encoding.Default.GetString(outBytes);
        }

        /// <summary>
        ///     解压缩文件夹
        /// </summary>
        public static void Decompress(DirectoryInfo dir)
        {
            // Only the top-level ".gz" files are passed on, the ones Compress(DirectoryInfo) writes.
            foreach (FileInfo fileToDecompress in dir.GetFiles("*.gz"))
            {
                Decompress(fileToDecompress);
            }
        }

        /// <summary>
        ///     解压缩文件
        /// </summary>
        public static void Decompress(FileInfo fileToDecompress)
        {
            using (FileStream originalFileStream = fileToDecompress.OpenRead())
            {
                string currentFileName = fileToDecompress.FullName;
                // The last extension is cut from the full name, e.g. log.txt.gz becomes log.txt,
                // and File.Create overwrites an existing file of that name.
                string newFileName = currentFileName.Remove(currentFileName.Length - fileToDecompress.Extension.Length);

                using (FileStream decompressedFileStream = File.Create(newFileName))
                {
                    using (GZipStream decompressionStream = new GZipStream(originalFileStream,
                        CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(decompressedFileStream);
                    }
                }
            }
        }
    }
}
