/*
 * Keeps one ClientWebSocket. ConnectAsync opens it and starts a background loop that joins
 * fragments into whole text messages and parses each one as JSON. DisconnectAsync sends a close
 * frame, cancels the token shared by connect, send and receive, and disposes the socket, which
 * ends the loop. Neither the socket nor the token is ever recreated, so a disconnected instance
 * cannot connect again.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AppStore.Helpers
{
    /// <summary>
    /// The push channel to the server. Its id is made here, so it is known before the connection
    /// is up; each text message received is parsed as JSON and raised on the application's
    /// dispatcher, whatever thread created the client.
    /// </summary>
    public class WebSocketClient
    {
        private readonly Uri uri;
        private readonly string id = Guid.NewGuid().ToString("N");
        private readonly ClientWebSocket socket = new ClientWebSocket();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        public event MessageReceivedHandler MessageReceived;

        public WebSocketClient(string url)
        {
            uri = new Uri(url);
        }

        public string GetId()
        {
            return id;
        }

        public async Task ConnectAsync()
        {
            await socket.ConnectAsync(uri, cancel.Token);
            // The loop is not awaited, so ConnectAsync returns once the handshake is done.
            _ = Task.Run(ReceiveLoopAsync);
        }

        public async Task DisconnectAsync()
        {
            try
            {
                if (socket.State == WebSocketState.Open)
                {
                    // CloseOutputAsync sends the close frame without waiting for the server's own
                    // close.
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                }
            }
            catch (WebSocketException ex)
            {
                Logger.Log(ex.Message, true);
            }
            // Cancelling aborts a pending ReceiveAsync, and the loop catches the resulting
            // exception.
            cancel.Cancel();
            socket.Dispose();
        }

        public async Task SendMessageAsync(string message)
        {
            // Only one send may be in flight on a ClientWebSocket, so concurrent callers queue
            // here.
            await sendLock.WaitAsync();
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, cancel.Token);
            }
            finally
            {
                sendLock.Release();
            }
        }

        private async Task ReceiveLoopAsync()
        {
            var buffer = new byte[8192];
            var message = new MemoryStream();
            try
            {
                while (socket.State == WebSocketState.Open)
                {
                    var result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    // Fragments pile up until EndOfMessage. For example, a 20 KB message arrives
                    // in three reads of at most 8192 bytes.
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }
                    var text = Encoding.UTF8.GetString(message.ToArray());
                    // Emptying the stream readies it for the next message.
                    message.SetLength(0);
                    JObject json;
                    try
                    {
                        json = JObject.Parse(text);
                    }
                    catch (JsonException ex)
                    {
                        Logger.Log(ex.Message + " " + text, true);
                        // A message that is not a JSON object is logged and skipped, and the loop
                        // keeps running.
                        continue;
                    }
                    // BeginInvoke posts the handler call, so the receive loop never waits for it.
                    _ = System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => MessageReceived?.Invoke(json)));
                }
            }
            catch (Exception ex) when (ex is WebSocketException || ex is OperationCanceledException || ex is ObjectDisposedException)
            {
                // These exceptions end the loop after logging, and callers are not told.
                Logger.Log(ex.Message, true);
            }
        }
    }
}
