using System;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;

namespace JalleTo
{
    /// <summary>
    /// 命名管道，用于实现单实例运行程序
    /// </summary>
    public class PipeController
    {
        /// <summary>
        /// Lazy singleton without locking.
        /// </summary>
        static PipeController _instance;
        public static PipeController Instance
        {
            get
            {
                return _instance ?? (_instance = new PipeController());
            }
        }

        private BackgroundWorker worker;

        private Prism.Events.IEventAggregator Aggregator => EventHelper.Aggregator;

        /// <summary>
        /// The version is part of the name, so instances with different versions do not see each
        /// other.
        /// </summary>
        private string PipeName => Assembly.GetExecutingAssembly().GetName().Name + Assembly.GetExecutingAssembly().GetName().Version.ToString();

        // 后台监听管道
        public PipeController()
        {
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += Worker_DoWork;
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Stop ends the loop: a connection that arrives once cancellation is pending publishes
            // nothing.
            while (!worker.CancellationPending)
            {
                try
                {
                    // A new single-connection server is created for every wake-up; if it fails,
                    // for example because the name is taken, it logs and tries again straight
                    // away.
                    using (NamedPipeServerStream pipeReader = new NamedPipeServerStream(PipeName, PipeDirection.In))
                    {
                        pipeReader.WaitForConnection();
                        LogHelper.Info("Client connected.");
                        using (StreamReader reader = new StreamReader(pipeReader))
                        {
                            // The line sent is read only to finish the exchange; its content is
                            // not used.
                            string temp = reader.ReadLine();
                            if (worker.CancellationPending)
                            {
                                break;
                            }
                            // UIThread subscribers receive this on the UI thread, others on the
                            // worker thread.
                            Aggregator.GetEvent<ShowWindowEvent>().Publish();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Warn(ex);
                }
            }
        }

        /// <summary>
        /// 开始监听管道
        /// </summary>
        public void Start()
        {
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// 停止监听管道
        /// </summary>
        public void Stop()
        {
            worker.CancelAsync();
        }

        /// <summary>
        /// 唤醒其他程序
        /// </summary>
        public void WakeUpServer()
        {
            try
            {
                using (NamedPipeClientStream pipeWriter = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
                {
                    // The connect function will indefinitely wait for the pipe to become available
                    // If that is not acceptable specify a maximum waiting time (in ms)
                    pipeWriter.Connect(100);// 最多等待100毫秒
                    LogHelper.Info("Connected to pipe.");
                    using (StreamWriter writer = new StreamWriter(pipeWriter))
                    {
                        writer.AutoFlush = true;
                        writer.WriteLine(DateTime.Now.ToString());// send data by stream
                        // Keeps the pipe open briefly so the reader can read the line before the
                        // writer disposes it.
                        Thread.Sleep(100);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Warn(ex);
            }
        }
    }
}
