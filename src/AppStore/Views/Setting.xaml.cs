/*
 * Lets the user pick the data folder. The window loads the DataPath setting and offers a folder
 * picker. On confirm, it normalizes the path, creates the folder if needed, saves the setting,
 * closes, and announces the change.
 */
using AppStore.ViewModels;
using AdonisUI.Controls;
using AppStore.config;
using Prism.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

using JalleTo;
using System;

namespace AppStore.Views
{
    public partial class Setting : AdonisWindow
    {
        public Setting()
        {
            InitializeComponent();
            save_path.Text = Config.ReadConfig("", "DataPath");
        }

        private void OnSureClick(object sender, RoutedEventArgs e)
        {
            string new_path = save_path.Text;
            // A path that does not contain "AppStore" anywhere gets an AppStore subfolder with
            // exactly one separator, so both C:\Data\ and C:\Data become C:\Data\AppStore.
            if (!new_path.Contains("AppStore"))
            {
                if(new_path.LastIndexOf("\\") == new_path.Length - 1)
                {
                    new_path = save_path.Text +  "AppStore";
                }
                else
                    new_path = save_path.Text + "\\AppStore";
            }
            // When the folder cannot be created, the error is shown and the method returns before
            // anything is saved or closed.
            if (!System.IO.Directory.Exists(new_path))
            {
                // An invalid or inaccessible path is reported and the setting is kept.
                try
                {
                    System.IO.Directory.CreateDirectory(new_path);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                Console.WriteLine("路径已创建");
            }

            // The setting is written only once the folder exists, and the change message is sent
            // after the window closes.
            Config.WriteConfig("", "DataPath", new_path);
            this.Close();
            MessageManager.OnDataPathChangedMessageReceived("success");
        }

        private void OnChangePath(object sender, RoutedEventArgs e)
        {
            //带使用System.Windows.Forms;
            using (var folder = new FolderBrowserDialog()) 
            {
                folder.ShowDialog();
                // A cancelled picker leaves SelectedPath empty, so the text box keeps its value.
                // Nothing is saved until OnSureClick runs.
                if (!string.IsNullOrWhiteSpace(folder.SelectedPath))
                {
                    string tempFolderPath = folder.SelectedPath;
                    this.save_path.Text = tempFolderPath;
                }
               
            }
        }
    }
}
