using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using AppStore.config;
using JalleTo;

namespace AppStore
{
    /// <summary>
    /// One instance runs at a time: a second start wakes the first one through the pipe and quits.
    /// </summary>
    public partial class App : Application
    {
        private static Mutex instanceMutex;

        /// <summary>
        /// The active window, else the main window; owners of the dialogs.
        /// </summary>
        public static Window GetActiveWindow()
        {
            return Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? Current.MainWindow;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            instanceMutex = new Mutex(true, "AppStore.SingleInstance", out bool first);
            if (!first)
            {
                PipeController.Instance.WakeUpServer();
                Shutdown();
                return;
            }

            // Created here, on the UI thread, so that UIThread subscribers are called on it.
            _ = EventHelper.Aggregator;
            if (Config.ReadConfig("", "DataPath") == null)
            {
                Config.WriteConfig("", "DataPath", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AppStore"));
            }
            PipeController.Instance.Start();

            MainWindow = new Views.MainWindow();
            MainWindow.Show();
        }
    }
}
