/*
 * Provides one process-wide Prism event aggregator, created on first access, for publishing and
 * subscribing events such as ShowWindowEvent.
 */
using Prism.Events;

namespace JalleTo
{
    /// <summary>
    /// 消息订阅/发布模式
    /// </summary>
    public class EventHelper
    {
        private static IEventAggregator _aggregator;
        public static IEventAggregator Aggregator
        {
            get
            {
                if (_aggregator == null)
                {
                    _aggregator = new EventAggregator();
                }
                return _aggregator;
            }
        }
    }
}
