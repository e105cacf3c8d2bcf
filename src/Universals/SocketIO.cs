using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MeetingBar.Universals
{
    /// <summary>
    /// The web socket to the meeting service. The first read of Instance connects it; the service
    /// sends "refreshMeetings" whenever one of the user's meetings changes, and RefreshMeetings is
    /// then raised on the socket's thread. A dropped connection is opened again after 5 seconds,
    /// with the token of the user signed in at that time; a read of Instance after another sign-in
    /// drops it.
    /// </summary>
    public class SocketIO
    {
        private static readonly object _lock = new object();
        private static SocketIO instance = null;
        private static ClientWebSocket current = null;
        private static string currentToken = null;

        public static event EventHandler RefreshMeetings;

        public static SocketIO Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_lock)
                    {
                        if (instance == null)
                        {
                            instance = new SocketIO();
                            Task.Run(instance.RunAsync);
                        }
                    }
                }
                else if (currentToken != GlobalData.Account?.token)
                {
                    // Another sign-in: the open socket is dropped and reopened with the new token.
                    try { current?.Abort(); } catch { }
                }
                return instance;
            }
        }

        private SocketIO()
        {
        }

        /// <summary>
        /// ws(s)://host/api/meeting/socket?token=…, built from GlobalData.Host.
        /// </summary>
        private static Uri SocketUri()
        {
            UriBuilder ub = new UriBuilder(GlobalData.Host.TrimEnd('/') + "/api/meeting/socket");
            ub.Scheme = ub.Scheme == "https" ? "wss" : "ws";
            ub.Query = "token=" + Uri.EscapeDataString(GlobalData.Account?.token ?? string.Empty);
            return ub.Uri;
        }

        private async Task RunAsync()
        {
            while (true)
            {
                try
                {
                    using (ClientWebSocket socket = new ClientWebSocket())
                    {
                        current = socket;
                        currentToken = GlobalData.Account?.token;
                        await socket.ConnectAsync(SocketUri(), CancellationToken.None);
                        byte[] buffer = new byte[4096];
                        StringBuilder message = new StringBuilder();
                        while (socket.State == WebSocketState.Open)
                        {
                            WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                            if (result.MessageType == WebSocketMessageType.Close)
                            {
                                break;
                            }
                            message.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                            if (result.EndOfMessage)
                            {
                                if (message.ToString().Contains("refreshMeetings"))
                                {
                                    // A failing handler must not drop the connection.
                                    try { RefreshMeetings?.Invoke(this, EventArgs.Empty); } catch { }
                                }
                                message.Clear();
                            }
                        }
                    }
                }
                catch
                {
                }
                await Task.Delay(5000);
            }
        }
    }
}
