/*
 * Downloads a file on a thread-pool task and resumes from the bytes already on disk. It reports
 * progress and completion through two events. DownloadFile packs the app's ids and paths into one
 * DownloadCompletedEventArgs, and Start hands that object to DownloadAsync. Start copies the
 * object's ids into every progress event and raises the same object as the completion. Progress
 * travels through a Progress<int> made in Start. DownloadAsync returns only a success flag and
 * never throws.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace AppStore.Helpers
{
    public class DownloadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Whole percent from 0 to 100, raised only when it differs from the previous report.
        /// </summary>
        public int ProgressPercentage { get; set; }
        public int categoryType { get; set; }
        public int appType { get; set; }
        public int appId { get; set; }
    }

    public class DownloadCompletedEventArgs : EventArgs
    {
        public string filePath { get; set; }
        public string zipFilePath { get; set; }
        public int categoryType { get; set; }
        public int appType { get; set; }
        public int appId { get; set; }
    }

    /// <summary>
    /// Downloads a file in the background, going on from the part already on disk with an HTTP Range
    /// request. The events are raised on the thread that started the download. A failed download
    /// also raises DownloadCompleted, so that the handler finds no whole file and reports it.
    /// </summary>
    public class ResumableDownloader
    {
        /// <summary>
        /// One HttpClient serves every downloader instance and every download.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public event EventHandler<DownloadProgressEventArgs> DownloadProgressChanged;
        public event EventHandler<DownloadCompletedEventArgs> DownloadCompleted;

        public void DownloadFile(string url, string filePath, string zipFilePath, int appTypeId, int appId, int categoryType)
        {
            // reportFailure true makes DownloadCompleted fire even after a failed download.
            Start(url, new DownloadCompletedEventArgs
            {
                filePath = filePath,
                zipFilePath = zipFilePath,
                categoryType = categoryType,
                appType = appTypeId,
                appId = appId
            }, true);
        }

        protected async void Start(string url, DownloadCompletedEventArgs completed, bool reportFailure)
        {
            // The Progress<int> captures the caller's SynchronizationContext here, so Report calls
            // made on the pool thread run this handler on that context.
            var progress = new Progress<int>(percent => DownloadProgressChanged?.Invoke(this, new DownloadProgressEventArgs
            {
                ProgressPercentage = percent,
                categoryType = completed.categoryType,
                appType = completed.appType,
                appId = completed.appId
            }));
            // With reportFailure false, as ResumableDownloaderSync passes, a failed download
            // raises no completion event at all.
            if (await Task.Run(() => DownloadAsync(url, completed.filePath, progress)) || reportFailure)
            {
                DownloadCompleted?.Invoke(this, completed);
            }
        }

        /// <summary>
        /// True when the whole file is on disk.
        /// </summary>
        private static async Task<bool> DownloadAsync(string url, string filePath, IProgress<int> progress)
        {
            try
            {
                // The length of the partial file is the resume offset. For example, 40,000 bytes
                // on disk give the header Range: bytes=40000-.
                long start = File.Exists(filePath) ? new FileInfo(filePath).Length : 0;
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (start > 0)
                {
                    request.Headers.Range = new RangeHeaderValue(start, null);
                }
                using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    // A 416 answer to a range request is taken to mean the file is already
                    // complete, so the file is not touched.
                    if (start > 0 && response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
                    {
                        return true;
                    }
                    response.EnsureSuccessStatusCode();
                    // A plain 200 means the server ignored the range and sends the whole body.
                    // Resetting start makes FileMode.Create truncate the file, and keeps total and
                    // done from counting the old bytes.
                    if (response.StatusCode != HttpStatusCode.PartialContent)
                    {
                        start = 0;
                    }
                    // A 206 body's length is only the remainder. For example, 40,000 bytes on disk
                    // plus 60,000 to come give a total of 100,000.
                    long total = start + (response.Content.Headers.ContentLength ?? 0);
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = new FileStream(filePath, start > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                    {
                        var buffer = new byte[81920];
                        long done = start;
                        int read, last = -1;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read);
                            done += read;
                            // The percent is computed in long arithmetic. For example, 70,000 of
                            // 100,000 gives 70. With no known size, total is 0 and the percent
                            // stays 0.
                            int percent = total > 0 ? (int)(done * 100 / total) : 0;
                            // Reporting only changes caps the events at about 101, instead of one
                            // for every 80 KB buffer.
                            if (percent != last)
                            {
                                last = percent;
                                progress.Report(percent);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The partial file stays on disk, so the next call resumes from it.
                Logger.Log(url + " " + ex.Message, true);
                return false;
            }
        }
    }
}
