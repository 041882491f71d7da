/*
 * Provides two text ciphers. The first is Rijndael in ECB mode with PKCS7 padding, keyed by the
 * MD5 hash string of a password; the second is a repeating-key XOR over UTF-8 bytes. EncryptText
 * and DecryptText wrap Encrypt and Decrypt with Base64, so the string forms round-trip only
 * through each other. For XOR, GetBytes produces the bytes and GetString reverses them with the
 * same key.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace JalleTo
{
    /// <summary>
    /// 文本加密算法
    /// </summary>
    public class TextEncry
    {
        #region RijndaelManaged算法加密和解密

        /// <summary>
        /// 使用RijndaelManaged算法加密（算法加密过后的数据，几乎无法解密）
        /// </summary>
        /// <param name="toEncrypt">要加密的文本</param>
        /// <param name="password">自定义密码</param>
        /// <returns></returns>
        public static byte[] Encrypt(string toEncrypt, string password)
        {
            Guards.ThrowIfNullOrEmpty(toEncrypt, password);

            // 32字节的密钥，md5摘要的32个十六进制字符正好是32字节
            byte[] keyArray = Encoding.UTF8.GetBytes(HashHelper.GetMD5HashFromString(password, null));
            // The plaintext is UTF-8, so a Chinese character counts as three bytes toward the
            // block length.
            byte[] textArray = Encoding.UTF8.GetBytes(toEncrypt);
            //初始化加密机  
            var rm = new RijndaelManaged
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            var encryptor = rm.CreateEncryptor();
            //加密字符串AES  
            var result = encryptor.TransformFinalBlock(textArray, 0, textArray.Length);
            return result;
        }

        /// <summary>
        /// 使用RijndaelManaged算法加密（算法加密过后的数据，几乎无法解密）
        /// </summary>
        /// <param name="toEncrypt">要加密的文本</param>
        /// <param name="password">自定义密码</param>
        /// <returns></returns>
        public static string EncryptText(string toEncrypt, string password)
        {
            Guards.ThrowIfNullOrEmpty(toEncrypt, password);

            var bytes = Encrypt(toEncrypt, password);
            // Base64 of a 16-byte result is 24 characters.
            return Convert.ToBase64String(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// 使用RijndaelManaged算法解密
        /// </summary>
        /// <param name="toDecryptArray">要解密的数据</param>
        /// <param name="password">自定义密码</param>
        /// <returns></returns>
        public static string Decrypt(byte[] toDecryptArray, string password)
        {
            Guards.ThrowIfNot(toDecryptArray.HadItems());
            Guards.ThrowIfNullOrEmpty(password);
            // The key must be derived exactly as in Encrypt; otherwise the padding check at the
            // end of decryption usually fails and throws CryptographicException.
            byte[] keyArray = Encoding.UTF8.GetBytes(HashHelper.GetMD5HashFromString(password, null));

            //初始化解密机
            var rm = new RijndaelManaged
            {
                Key = keyArray,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            var decryptor = rm.CreateDecryptor();
            //解密文字  
            var resultArray = decryptor.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            //获取解密后的明文
            return Encoding.UTF8.GetString(resultArray);
        }
        /// <summary>
        /// 使用RijndaelManaged算法解密
        /// </summary>
        /// <param name="toDecrypt">要解密的文本</param>
        /// <param name="password">自定义密码</param>
        /// <returns></returns>
        public static string DecryptText(string toDecrypt, string password)
        {
            Guards.ThrowIfNullOrEmpty(toDecrypt, password);
            // Text that is not valid Base64 throws FormatException here, before any decryption.
            var result = Convert.FromBase64String(toDecrypt);
            return Decrypt(result, password);
        }

        #endregion

        #region 异或加密解密

        /// <summary>
        /// 异或加密解密文本（加密后的数据还是能被解密）
        /// </summary>
        /// <param name="content">加密解密的文本</param>
        /// <param name="secretKey">秘钥</param>
        /// <returns></returns>
        public static byte[] GetBytes(string content, string secretKey)
        {
            Guards.ThrowIfNullOrEmpty(content, secretKey);

            byte[] data, key;
            data = Encoding.UTF8.GetBytes(content);
            key = Encoding.UTF8.GetBytes(secretKey);
            for (int i = 0; i < data.Length; i++)
            {
                // The key repeats by byte index: with a 2-byte key, bytes 0, 2 and 4 use key[0]
                // and bytes 1, 3 and 5 use key[1]. XOR is its own inverse, which is what lets
                // GetString undo it.
                data[i] = (byte)(data[i] ^ key[i % key.Length]);
            }
            return data;
        }

        /// <summary>
        /// Returns the string represented by the specified Unicode byte array.
        /// <para>异或加密解密文本</para>
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="secretKey">秘钥</param>
        /// <returns></returns>
        public static string GetString(byte[] data, string secretKey)
        {
            Guards.ThrowIfNot(data.HadItems());
            Guards.ThrowIfNullOrEmpty(secretKey);

            byte[] key = Encoding.UTF8.GetBytes(secretKey);
            // A new array is filled, so the caller's data is left unchanged.
            var text = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                text[i] = (byte)(data[i] ^ key[i % key.Length]);
            }
            // With a wrong key the bytes are usually invalid UTF-8, which decodes to U+FFFD
            // replacement characters rather than throwing.
            return Encoding.UTF8.GetString(text, 0, text.Length);
        }

        #endregion
    }
}
