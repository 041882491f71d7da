/*
 * Owns a scratch directory for the span of a using block. The constructor passes the path to
 * FileSystemHelper.DeleteFileSystemEntry and then creates the directory, and Dispose calls the
 * same helper on it. MoveTo can carry the whole directory or one subfolder out before disposal.
 */
using System;
using System.IO;

namespace JalleTo
{
    /// <summary>
    /// 临时目录，使用时最好通过using语法创建临时目录实例
    /// <para>使用示范：using(var tempDirectory=new TempDirectory(@"temp")){//逻辑处理代码}</para>
    /// </summary>
    public sealed class TempDirectory : IDisposable
    {
        #region 属性

        /// <summary>
        /// 临时目录
        /// <para>要求程序必须对临时目录有读写权限</para>
        /// </summary>
        public string TempPath { get; private set; }

        #endregion

        #region 构造

        /// <summary>
        /// 临时目录，使用时最好通过using语法创建临时目录实例
        /// <para>使用示范：using(var tempDirectory=new TempDirectory(@"temp")){//逻辑处理代码}</para>
        /// </summary>
        /// <param name="tempDirectoryPath">临时目录路径</param>
        public TempDirectory(string tempDirectoryPath)
        {
            Guards.ThrowIfNullOrEmpty(tempDirectoryPath);
            TempPath = tempDirectoryPath;
            FileSystemHelper.DeleteFileSystemEntry(TempPath);
            Directory.CreateDirectory(TempPath);
        }

        #endregion

        #region 函数

        /// <summary>
        /// 清理临时目录
        /// </summary>
        public void Dispose()
        {
            FileSystemHelper.DeleteFileSystemEntry(TempPath);
        }

        /// <summary>
        /// 把临时目录下的子目录移动到指定地址
        /// </summary>
        /// <param name="targetPath">目标地址</param>
        /// <param name="subDirectoryName">临时目录地址下的子目录名，为空则把临时目录移走</param>
        /// <returns></returns>
        public bool MoveTo(string targetPath, string subDirectoryName = null)
        {
            try
            {
                // A null subDirectoryName combines to TempPath itself, so the whole temporary
                // directory is moved and TempPath no longer exists afterwards.
                var p = Path.Combine(TempPath, subDirectoryName ?? string.Empty);
                Guards.ThrowIfFolderNotFound(p);
                Directory.Move(p, targetPath);
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a missing source folder or an existing target, is reported
                // as false instead of thrown.
                return false;
            }
        }

        #endregion
    }
}
