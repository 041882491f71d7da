/*
 * Computes MD5 and SHA1 digests of byte arrays, files, streams and text. Results are uppercase
 * hexadecimal with the dashes of BitConverter.ToString removed: 32 characters for MD5 and 40 for
 * SHA1. Null or empty inputs and missing files return null instead of a digest, except in
 * GetMD5HashFromStream, which checks nothing. Text is encoded as UTF-8 unless an encoding is
 * passed.
 */
using System.IO;
using System.Security.Cryptography;
using System;
using System.Text;

namespace JalleTo
{
    /// <summary>
    /// 计算MD5和SHA1哈希值的工具类。
    /// MD5 所产生哈希值的长度或位数是固定的， 在 .NET 框架下它只会产生固定 128 位
    /// 的哈希值，转换成字符形式则为 32 位。
    /// </summary>
    public class HashHelper
    {
        /// <summary>
        /// 计算MD5哈希
        /// </summary>
        public static string GetMD5HashFromBytes(byte[] buffer)
        {
            // A null buffer passes length 0 and is turned into null by the overload it calls.
            return GetMD5HashFromBytes(buffer, 0, buffer?.Length ?? 0);
        }

        /// <summary>
        /// 计算MD5哈希
        /// </summary>
        public static string GetMD5HashFromBytes(byte[] buffer, int offset, int count)
        {
            // The empty test looks at the whole buffer. offset and count go to ComputeHash
            // unchecked, and it throws if they fall outside the buffer.
            if (buffer == null || buffer.Length == 0)
            {
                return null;
            }
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(buffer, offset, count)).Replace("-", "");
            }
        }

        /// <summary>
        /// 根据文件得到哈希值
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }
            // FileShare.ReadWrite lets other processes keep the file open for reading or writing
            // while it is hashed.
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return GetMD5HashFromStream(file);
            }
        }

        /// <summary>
        /// Hashes from the stream's current position to its end and leaves the stream open; the
        /// caller owns and disposes it.
        /// </summary>
        public static string GetMD5HashFromStream(Stream stream)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
        }

        /// <summary>
        /// 得到文本的MD5哈希
        /// </summary>
        public static string GetMD5HashFromString(string text, Encoding encode = null)
        {
            // An empty string yields null, not the digest of zero bytes.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            if (encode == null)
            {
                encode = Encoding.UTF8;
            }
            using (var md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(encode.GetBytes(text))).Replace("-", "");
            }
        }

        /// <summary>
        /// 得到指定数据的SHA1哈希值（安全性比MD5更强，在文件MD5相同情况，建议使用SHA1）
        /// </summary>
        public static string GetSHA1HashFromBytes(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            using (var sha = SHA1.Create())
            {
                var result = sha.ComputeHash(data);
                return BitConverter.ToString(result).Replace("-", "");
            }
        }


        /// <summary>
        /// 读取文件流并得到指定文件数据的SHA1哈希值
        /// </summary>
        public static string GetSHA1HashFromFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (var sha = SHA1.Create())
                {
                    var result = sha.ComputeHash(file);
                    return BitConverter.ToString(result).Replace("-", "");
                }
            }
        }

        /// <summary>
        /// 获取指定文本的SHA1哈希值（安全性比MD5更强，在文件MD5相同情况，建议使用SHA1）
        /// </summary>
        public static string GetSHA1HashFromString(string text, Encoding encode = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            if (encode == null)
            {
                encode = Encoding.UTF8;
            }
            using (var sha = SHA1.Create())
            {
                var result = sha.ComputeHash(encode.GetBytes(text));
                return BitConverter.ToString(result).Replace("-", "");
            }
        }
    }
}
