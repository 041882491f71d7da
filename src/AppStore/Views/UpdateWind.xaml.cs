/*
 * Shows an update prompt and, once the user confirms, either launches an installer already in the
 * data directory or downloads it first and then launches it. The constructor takes a force flag,
 * title, description and a download path relative to Config.file_url. A download is written under
 * the file name plus "_" and renamed to the final name when it completes, then LaunchSetup starts
 * it and shuts the application down. When the update is forced (flag equal to 1), cancelling or
 * closing this window also shuts down the whole application.
 */
using Cgdata.QPlay.MgrApp.Helper;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using AppStore.config;
using AppStore.Models;

namespace AppStore.Views
{
    /// <summary>
    /// UpdateWind.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateWind : Window
    {
        /// <summary>
        /// 1 marks a mandatory update; any other value lets the user dismiss the prompt and keep
        /// running.
        /// </summary>
        int is_Force = 0;
        /// <summary>
        /// Relative path; Button_Sure_Click appends it to Config.file_url to form the full download
        /// URL.
        /// </summary>
        string download_url;

        public UpdateWind(int isForce, String title, String desc, String url)
        {
            is_Force = isForce;
            download_url = url;
            InitializeComponent();

            tb_title.Text = title;
            tb_dest.Text = desc;
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A forced update cannot be skipped, so declining exits the application instead of
            // just closing the prompt.
            if(is_Force==1)
            {
                Close();
                Application.Current.Shutdown();
            }
            else
            {
                Close();
            }
        }

        private void Button_Sure_Click(object sender, RoutedEventArgs e)
        {
            // Hides the choice panel once the user commits, so the confirm path is not started
            // twice from this window.
            sp_choose_visibility.Visibility = Visibility.Hidden;

            string url = Config.file_url + download_url;
            // The last URL segment names the installer, e.g. ".../pkg/setup.exe" gives "setup.exe"
            // and a download name of "setup.exe_".
            string fileName = System.IO.Path.GetFileName(url);
            fileName.Replace(".exe", "");
            String savePath = fileName+"_";

            // Both the temporary download path and the final installer path live in the DataPath
            // directory read from the config.
            String data_path = Config.ReadConfig("", "DataPath");
            String DataPath = data_path+"\\"+ savePath;
            String exeFilePath = data_path + "\\" + fileName;

            bool bExist = false;
            // A non-empty file at the final path is taken as a finished earlier download and
            // launched without downloading; a zero-length file is deleted and downloaded again.
            if (System.IO.File.Exists(exeFilePath))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(exeFilePath);
                try
                {
                    //判断文件存在且不为空
                    if (fileInfo.Length > 0)
                    {
                        bExist = true;
                        LaunchSetup(exeFilePath);
                    }
                    else
                    {
                        DeleteFile(exeFilePath);
                    }
                }
                catch 
                {
                    bExist = false;
                    DeleteFile(exeFilePath);
                }
            }

            if (bExist == false)
            {
                ResumableDownloaderSync downloader = new ResumableDownloaderSync();
                downloader.DownloadProgressChanged += (progressSender, progressArgs) =>
                {
                    // 在这里处理下载进度更新事件
                    Console.WriteLine($"下载进度：{progressArgs.ProgressPercentage}%");

                    download_progress.Value = progressArgs.ProgressPercentage;
                };

                // The file only gets its final name after the download completes, so a partial
                // download is never found at exeFilePath by the existence check above.
                downloader.DownloadCompleted += (completedSender, completedArgs) =>
                {
                    // 在这里处理下载完成事件
                    System.IO.File.Move(DataPath, exeFilePath);
                    LaunchSetup(exeFilePath);
                };

                // Both handlers are attached before this call so progress and completion events
                // are received.
                downloader.DownloadFile(url, DataPath);
            }
        }


        /// <summary>
        /// Returns true only when the file has neither the ReadOnly nor the Hidden attribute; any
        /// error reading attributes yields false.
        /// </summary>
        static bool IsFileExecutable(string filePath)
        {
            try
            {
                FileAttributes attributes = File.GetAttributes(filePath);
                return (attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly &&
                       (attributes & FileAttributes.Hidden) != FileAttributes.Hidden;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Errors are caught and written to the console, so a failed delete never stops the update
        /// flow.
        /// </summary>
        static void DeleteFile(string filePath)
        {
            try
            {
                File.Delete(filePath);
                Console.WriteLine("File deleted successfully.");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to delete file: " + e.Message);
            }
        }

        /// <summary>
        /// Closing this window first runs Window_Closed, then the installer starts with no
        /// arguments and the application shuts down, leaving only the installer running.
        /// </summary>
        private void LaunchSetup(String exeFile)
        {
            //隐藏
            this.Close();
            Process myProcess = Process.Start(exeFile, "");
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Same rule as Cancel: a forced update window that closes by any means ends the
        /// application.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (is_Force == 1)
            {
                Close();
                Application.Current.Shutdown();
            }
            else
            {
                Close();
            }
        }
    }
}
