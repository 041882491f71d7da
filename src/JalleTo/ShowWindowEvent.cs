/*
 * Payload-free Prism event, published when another instance signals through the named pipe.
 */
using Prism.Events;

namespace JalleTo
{
    public class ShowWindowEvent:PubSubEvent
    {

    }
}
