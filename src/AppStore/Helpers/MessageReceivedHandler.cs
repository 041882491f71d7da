/*
 * Declares a callback signature that receives one incoming JSON message as a JObject.
 */
using Newtonsoft.Json.Linq;

namespace AppStore.Helpers
{
    public delegate void MessageReceivedHandler(JObject message);
}
