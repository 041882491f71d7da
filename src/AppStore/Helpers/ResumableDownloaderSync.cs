using AppStore.Helpers;

namespace Cgdata.QPlay.MgrApp.Helper
{
    /// <summary>
    /// The resumable download for the store's own installer: its events come on the caller's
    /// thread, and DownloadCompleted only when the whole file is on disk.
    /// </summary>
    public class ResumableDownloaderSync : ResumableDownloader
    {
        public void DownloadFile(string url, string filePath)
        {
            Start(url, new DownloadCompletedEventArgs { filePath = filePath }, false);
        }
    }
}
