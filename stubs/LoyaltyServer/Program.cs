// Stands in for the card's server: the WebSocket endpoint the app sends its encrypted requests to.
using CoreTransmission.Controllers;
using CoreTransmission.Entities;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace LoyaltyServer
{
    public static class Server
    {
        // The data of the running server (cards, codes sent, tokens), for the tests to read.
        public static ServerData Data { get; private set; }

        public static void Main(string[] args)
        {
            Start(args).WaitForShutdown();
        }

        // Starts the server on 127.0.0.1:5000 with the given data file (default: data.json beside the program).
        public static WebApplication Start(string dataPath = null, int protocol = 0)
        {
            return Start(new[] { "--DataPath=" + dataPath, "--Protocol=" + protocol });
        }

        // Settings: DataPath and Protocol, from the command line or the environment.
        public static WebApplication Start(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls("http://127.0.0.1:5000");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();

            string path = app.Configuration["DataPath"];
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppContext.BaseDirectory, "data.json");
            Data = ServerData.Load(path, app.Configuration.GetValue("Protocol", 0));

            app.UseWebSockets();
            app.Map("/telvitra/ios", context => Serve(context, app.Lifetime.ApplicationStopping));
            app.Start();
            return app;
        }

        // One request and one reply per socket. A client may close without a handshake, or send nothing at all.
        private static async Task Serve(HttpContext context, CancellationToken stopping)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }

            using var cancel = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, stopping);
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            try
            {
                var buffer = new byte[4096];
                var message = new MemoryStream();
                WebSocketReceiveResult received;
                do
                {
                    received = await socket.ReceiveAsync(buffer, cancel.Token);
                    if (received.MessageType == WebSocketMessageType.Close)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, cancel.Token);
                        return;
                    }
                    message.Write(buffer, 0, received.Count);
                }
                while (!received.EndOfMessage);

                var crypter = new Crypter();
                var request = JsonConvert.DeserializeObject<MessageRequest>(crypter.DecryptStringFromBytes_Aes(message.ToArray()));
                var reply = crypter.EncryptStringToBytes_Aes(Data.Handle(request).ToJsonString());
                await socket.SendAsync(reply, WebSocketMessageType.Binary, true, cancel.Token);

                // Wait briefly for the client's close, so the reply is not cut off.
                cancel.CancelAfter(5000);
                received = await socket.ReceiveAsync(buffer, cancel.Token);
                if (received.MessageType == WebSocketMessageType.Close)
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, cancel.Token);
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is IOException)
            {
                // The client went away.
            }
        }
    }
}
