/*
 * Declares the busy state an implementer exposes: a concurrent stack, a flag and content text.
 */
using System.Collections.Concurrent;

namespace JalleTo
{
    /// <summary>
    /// 繁忙进程接口
    /// </summary>
    public interface IBusyScope
    {
        ConcurrentStack<bool> BusyStack { get; set; }
        bool IsBusy { get; set; }
        string BusyContent { get; set; }
    }
}
