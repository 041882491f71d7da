/*
 * Exercises GZip compression of bytes, text and whole folders, the MD5 and SHA1 helpers, and two
 * text encryption paths. xUnit builds a new instance for each test, so every test gets its own
 * empty temp folder from the constructor, removed recursively in Dispose.
 */
using System;
using System.IO;
using System.Text;
using JalleTo;
using Xunit;

namespace JalleTo.Tests
{
    public class CodecTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "jt-codec-" + Guid.NewGuid().ToString("N"));

        public CodecTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void GZipRoundTripsBytesAndText()
        {
            var data = Encoding.UTF8.GetBytes("hello hello hello");
            Assert.Equal(data, GZipCompress.Decompress(GZipCompress.Compress(data)));
            Assert.Equal("压缩 text", GZipCompress.Decompress(GZipCompress.Compress("压缩 text")));
        }

        [Fact]
        public void GZipFolderRoundTripLeavesOtherFilesAlone()
        {
            File.WriteAllText(Path.Combine(_dir, "data.txt"), "plain text");
            // After compressing, data.txt is deleted and an unrelated file named data is written,
            // so decompressing must rebuild data.txt and leave the contents of data untouched.
            GZipCompress.Compress(new DirectoryInfo(_dir));
            File.Delete(Path.Combine(_dir, "data.txt"));
            File.WriteAllText(Path.Combine(_dir, "data"), "IMPORTANT");

            GZipCompress.Decompress(new DirectoryInfo(_dir));

            Assert.Equal("plain text", File.ReadAllText(Path.Combine(_dir, "data.txt")));
            Assert.Equal("IMPORTANT", File.ReadAllText(Path.Combine(_dir, "data")));
        }

        [Fact]
        public void HashesBytesTextAndFiles()
        {
            // Known digests of "abc", expected as uppercase hex without separators.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", HashHelper.GetMD5HashFromString("abc"));
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", HashHelper.GetSHA1HashFromString("abc"));
            var file = Path.Combine(_dir, "abc.txt");
            File.WriteAllText(file, "abc");
            // A file holding the same three bytes yields the same MD5 as the string.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", HashHelper.GetMD5HashFromFile(file));
            // A missing file gives null rather than an exception.
            Assert.Null(HashHelper.GetSHA1HashFromFile(Path.Combine(_dir, "missing")));
        }

        [Fact]
        public void EncryptsAndDecryptsText()
        {
            var cipher = TextEncry.EncryptText("secret text", "pwd");
            Assert.NotEqual("secret text", cipher);
            Assert.Equal("secret text", TextEncry.DecryptText(cipher, "pwd"));

            var xored = TextEncry.GetBytes("secret text", "key");
            Assert.Equal("secret text", TextEncry.GetString(xored, "key"));
            // The same call is repeated to show decoding leaves the byte array usable for a second
            // pass.
            Assert.Equal("secret text", TextEncry.GetString(xored, "key"));
            // Empty input is rejected on both the decode and the encrypt side.
            Assert.Throws<ArgumentException>(() => TextEncry.GetString(Array.Empty<byte>(), "key"));
            Assert.Throws<ArgumentException>(() => TextEncry.EncryptText("", "pwd"));
        }
    }
}
