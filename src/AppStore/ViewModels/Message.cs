/*
 * Acts as a static event hub that lets windows and view models exchange notifications without
 * holding references to each other. Each On...MessageReceived method wraps its string in a Message
 * and raises the matching static event with a null sender, so handlers must not rely on sender.
 * Because the events are static, a subscriber stays referenced until it removes its handler.
 */
using System;

namespace AppStore.ViewModels
{
    /// <summary>
    /// EventArgs subclass carrying a single string payload in msg.
    /// </summary>
    public class Message : EventArgs
    {
        public string msg { get; set; }
    }

    public static class MessageManager
    {
        public delegate void MessageEventHandler(object sender, Message e);

        public static void OnNeedLoginMessageReceived(string message)
        {
            // The null-conditional call makes raising with no subscribers a no-op; the other
            // raisers follow the same pattern.
            NeedLoginMsgReceived?.Invoke(null, new Message { msg = message });
        }

        public static void OnPaySuccessMessageReceived(string message)
        {
            PaySuccessMsgReceived?.Invoke(null, new Message { msg = message });
        }

        public static void OnLoginSuccessMessageReceived(string message)
        {
            LoginOkMsgReceived?.Invoke(null, new Message { msg = message });
        }

        public static void OnLoginWndClosedMessageReceived(string message)
        {
            LoginWndClosedMsgReceived?.Invoke(null, new Message { msg = message });
        }

        public static void OnMaterialBuySuccessMessageReceived(string message)
        {
            MaterialBuySuccessMsgReceived?.Invoke(null, new Message { msg = message });
        }

        public static void OnVipBuySuccessMessageReceived(string message)
        {
            VipBuySuccessMsgReceived?.Invoke(null, new Message { msg = message });
        }

        public static void OnJoinChannelSuccessMessageReceived(string message)
        {
            JoinChannelSuccessMsgReceived?.Invoke(null, new Message { msg = message });
        }

        public static void OnDataPathChangedMessageReceived(string message)
        {
            DataPathChangedMsgReceived?.Invoke(null, new Message { msg = message });
        }

        public static event MessageEventHandler NeedLoginMsgReceived;

        public static event MessageEventHandler PaySuccessMsgReceived;

        public static event MessageEventHandler LoginOkMsgReceived;

        public static event MessageEventHandler LoginWndClosedMsgReceived;

        public static event MessageEventHandler MaterialBuySuccessMsgReceived;

        /// <summary>
        /// VipBuyViewModel raises this with "success" both when a balance-only order completes and
        /// when polling finds a paid order.
        /// </summary>
        public static event MessageEventHandler VipBuySuccessMsgReceived;

        public static event MessageEventHandler JoinChannelSuccessMsgReceived;

        public static event MessageEventHandler DataPathChangedMsgReceived;
    }
}
