/*
 * Checks that LogHelper output reaches a file in the logs folder beside the test binaries, and
 * that the PipeController wake-up publishes ShowWindowEvent only while the controller is started.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JalleTo;
using Prism.Events;
using Xunit;

namespace JalleTo.Tests
{
    public class LogAndPipeTests
    {
        [Fact]
        public void LogHelperWritesThroughTheShippedConfig()
        {
            var marker = Guid.NewGuid().ToString("N");
            LogHelper.Info(marker);
            // Flush forces pending log entries out before the files are read.
            NLog.LogManager.Flush();
            var logs = Path.Combine(AppContext.BaseDirectory, "logs");
            Assert.Contains(Directory.GetFiles(logs), f => File.ReadAllText(f).Contains("INFO JalleTo.LogHelper " + marker));
        }

        [Fact]
        public void WakeUpPublishesShowWindowUntilStopped()
        {
            int shown = 0;
            // Interlocked because the handler may run on a thread other than the test's.
            EventHelper.Aggregator.GetEvent<ShowWindowEvent>().Subscribe(() => Interlocked.Increment(ref shown), ThreadOption.UIThread);
            PipeController.Instance.Start();

            // The worker may not be listening yet, so the wake-up is repeated until it arrives.
            Assert.True(SpinWait.SpinUntil(() => { PipeController.Instance.WakeUpServer(); return shown > 0; }, 5000));

            var count = shown;
            PipeController.Instance.Stop();
            PipeController.Instance.WakeUpServer();
            // Gives a late delivery time to arrive, so an unchanged count means the stopped
            // controller published nothing.
            Thread.Sleep(300);
            Assert.Equal(count, shown);
        }
    }
}
