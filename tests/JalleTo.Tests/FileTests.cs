/*
 * Tests FileSystemHelper copying, reading, naming, relative path and delete calls, and
 * TempDirectory's move and cleanup, each inside a unique temp folder that Dispose removes through
 * the helper itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JalleTo;
using Xunit;

namespace JalleTo.Tests
{
    public class FileTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "jt-file-" + Guid.NewGuid().ToString("N"));

        public FileTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => FileSystemHelper.DeleteFileSystemEntry(_dir);

        [Fact]
        public void CopiesReadsAndDeletesFolders()
        {
            var source = Path.Combine(_dir, "src");
            // Creating src/sub in one call shows missing parent folders are created too.
            FileSystemHelper.TryCreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "abc");
            var target = Path.Combine(_dir, "dst");

            FileSystemHelper.CopyFolder(source, target, CancellationToken.None);

            var copied = Path.Combine(target, "sub", "a.txt");
            Assert.Equal("abc", FileSystemHelper.ReadAllText(copied));
            Assert.Equal(new[] { copied }, FileSystemHelper.GetFilesFromDirectory(target).ToArray());
            // a.txt already exists there, so the helper proposes a(2).txt as the new name.
            Assert.Equal("a(2).txt", Path.GetFileName(FileSystemHelper.GetNewFileName(Path.Combine(target, "sub"), "a.txt")));
            FileSystemHelper.DeleteFileSystemEntry(target);
            Assert.False(Directory.Exists(target));
            // Once the copy is gone, reading it throws FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => FileSystemHelper.ReadAllBytes(copied));
            Assert.Throws<ArgumentException>(() => FileSystemHelper.TryCreateDirectory(""));
        }

        [Fact]
        public void RelativePathNeedsAPathBoundary()
        {
            Assert.Equal("x.txt", FileSystemHelper.GetRelativePath("/a/b/x.txt", "/a/b"));
            // The base works with or without a trailing separator.
            Assert.Equal("x.txt", FileSystemHelper.GetRelativePath("/a/b/x.txt", "/a/b/"));
            // /a/bc starts with the text /a/b but not at a folder boundary, so the path comes back
            // unchanged.
            Assert.Equal("/a/bc/x.txt", FileSystemHelper.GetRelativePath("/a/bc/x.txt", "/a/b"));
        }

        [Fact]
        public void TempDirectoryMovesAndCleansUp()
        {
            var temp = Path.Combine(_dir, "temp");
            var target = Path.Combine(_dir, "moved");
            using (var directory = new TempDirectory(temp))
            {
                Directory.CreateDirectory(Path.Combine(temp, "out"));
                // MoveTo reports false when the named subfolder does not exist.
                Assert.False(directory.MoveTo(target, "missing"));
                Assert.True(directory.MoveTo(target, "out"));
                // Moving out the subfolder leaves the temp folder itself in place until Dispose
                // deletes it.
                Assert.True(Directory.Exists(temp));
            }
            Assert.False(Directory.Exists(temp));
            Assert.True(Directory.Exists(target));
        }
    }
}
