using CoreTransmission;
using CoreTransmission.Controllers;
using CoreTransmission.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace Telvitra.ClientWebSocket
{
    public class WebSocketClient : RemoteConnection
    {
        public WebSocketClient(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
        }

        protected override bool OpenConnection()
        {
            // Returns false without building anything when the base class reports no connection is
            // available; an already open socket is reused rather than replaced.
            if (!this.ConnectionAvailable)
                return false;
            if (this.connection != null && this.connection.State == WebSocketState.Open)
                return true;

            var urlSend = "telvitra/ios";

            Uri url;
            try
            {
                url = new Uri(string.Format("ws://{0}:{1}/{2}", this.ServerIP, this.ServerPort, urlSend));
            }catch(Exception e)
            {
                try
                {
                    url = new Uri("ws://203.0.113.10:5000/" + urlSend);
                }
                catch(Exception ee)
                {
                    return false;
                }

            }
            // Every open that gets past the checks above creates a new socket. This per-socket
            // callback accepts a server certificate only when there are no SSL policy errors.
            connection = new System.Net.WebSockets.ClientWebSocket();
            connection.Options.RemoteCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) =>
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            };
            // This callback is process-wide and replaces any earlier ServicePointManager callback.
            // Certificates with no errors pass, chain errors pass only when the request's full URI
            // equals the compared string, and everything else is rejected.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicy) => {
                if (sslPolicy == System.Net.Security.SslPolicyErrors.None)
                {
                    return true;
                }            
                if (sslPolicy == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors && ((System.Net.HttpWebRequest)sender).RequestUri.AbsoluteUri.Equals("a trusted URL"))
                {
                    return true;
                }
                return false;
            };
            if (!url.IsWellFormedOriginalString())
            {
                Connected = false;
                return Connected;
            }
            try
            {
                // Wait(3000) blocks for up to three seconds and returns true only if the connect
                // finished in time; a faulted connect throws here and leaves Connected false.
                Connected = connection.ConnectAsync(url, CancellationToken.None).Wait(3000);
            }
            catch (Exception e)
            {
                Connected = false;
            }
            
            return Connected;
        }

        /// <summary>
        /// Does nothing when there is no socket; otherwise it requests a normal close if the socket
        /// is open, disposes it and clears Connected.
        /// </summary>
        protected override void CloseConnection()
        {
            if (this.connection == null)
                return;
            if (this.connection.State == WebSocketState.Open)
            {
                connection.CloseAsync(WebSocketCloseStatus.NormalClosure, "OK", CancellationToken.None);
            }
            this.connection.Dispose();
            Connected = false;
            GC.SuppressFinalize(this);
        }

        protected override async Task<bool> SendRawMessage(String json)
        {
            
            // Encrypts the whole JSON first, then sends it as one binary message split into
            // 4096-byte frames. For 10000 bytes, chunkCount is 10000/4096+1 = 3: two full frames
            // carry 8192 bytes, then a final frame of 10000%4096 = 1808 bytes has endOfMessage
            // true. For an exact multiple such as 8192, both full frames are sent and the final
            // frame is empty, only ending the message.
            var crypter = new Crypter();
            var byteArray = crypter.EncryptStringToBytes_Aes(json);
            int i = 0;
            int chunkCount = byteArray.Length / 4096 + 1;
            byte[] chunk = new byte[4096];
            try
            {
                while (i < chunkCount - 1)
                {
                    Array.Copy(byteArray, i * 4096, chunk, 0, 4096);

                    await connection.SendAsync(chunk, WebSocketMessageType.Binary, false, CancellationToken.None);
                    i++;
                }
                Array.Copy(byteArray, i* 4096, chunk, 0, byteArray.Length % 4096);

                await connection.SendAsync(new ArraySegment<byte>(chunk, 0, byteArray.Length % 4096), WebSocketMessageType.Binary, true, CancellationToken.None);
                return true;
            }
            catch (Exception e)
            {
                // Any failure during encryption or sending is returned as false instead of being
                // thrown.
                return false;
            }
        }

        /// <summary>
        /// Reads 4096-byte fragments until EndOfMessage and returns the parsed message. Returns
        /// null when the socket is not open or a Close frame arrives.
        /// </summary>
        protected override async Task<IMessageObject> ReceiveRawMessage()
        {
            byte[] receivedBuffer = new byte[4096];
            while (connection.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = await connection.ReceiveAsync(new ArraySegment<byte>(receivedBuffer), CancellationToken.None);

                if (result.MessageType == WebSocketMessageType.Text)
                {
                    // Text messages are decoded fragment by fragment and the strings are
                    // concatenated, without decryption.
                    string messageString = receivedBuffer.Take(result.Count).GetStringFromArraySegment();
                    while (!result.EndOfMessage)
                    {
                        result = await connection.ReceiveAsync(new ArraySegment<byte>(receivedBuffer), CancellationToken.None);
                        messageString += receivedBuffer.Take(result.Count).GetStringFromArraySegment();
                    }
                    return messageString.ToObjectResult();
                }
                else if (result.MessageType == WebSocketMessageType.Binary)
                {
                    // Binary fragments are collected as raw bytes and decrypted only after the
                    // whole message has arrived, because the encrypted payload spans several
                    // frames.
                    List<byte> resultingSegment = new List<byte>();
                    resultingSegment.AddRange(receivedBuffer.Take(result.Count));
                    while (!result.EndOfMessage)
                    {
                        result = await connection.ReceiveAsync(new ArraySegment<byte>(receivedBuffer), CancellationToken.None);
                        resultingSegment.AddRange(receivedBuffer.Take(result.Count));
                    }
                    Crypter crypter = new Crypter();
                    string messageString = crypter.DecryptStringFromBytes_Aes(resultingSegment.ToArray());
                    return messageString.ToObjectResult();
                }
                else if (result.MessageType == WebSocketMessageType.Close)
                {
                    break;
                }
            }
            return null;
        }


        string[] certArray = { "MIIETTCCArWgAwIBAgIRAPhyuuK+mblV8TSIUNjEHkowDQYJKoZIhvcNAQELBQAw",
                "aTEeMBwGA1UEChMVbWtjZXJ0IGRldmVsb3BtZW50IENBMR8wHQYDVQQLDBZmaWRl",
                "bGlhdm9pcEB0ZXN0c2VydmVyMSYwJAYDVQQDDB1ta2NlcnQgZmlkZWxpYXZvaXBA",
                "dGVzdHNlcnZlcjAeFw0xOTA2MDEwMDAwMDBaFw0zMDA1MDkxNDQ3MjVaMEMxJzAl",
                "BgNVBAoTHm1rY2VydCBkZXZlbG9wbWVudCBjZXJ0aWZpY2F0ZTEYMBYGA1UECwwP",
                "cm9vdEB0ZXN0c2VydmVyMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA",
                "z777O8nFBoyOeJQ145tays1ub2JBPpxh5I41yJ02pGoH8HT8066VInCfIfLymxXk",
                "M2KUNuP57EGwrk7U96XXxm6AD5XO5z5cPG/Mdi/2mq2vNONMzlvb7KC7Pva+Y94A",
                "b3GQvbQE7pSQ3Qty9k2ON5VD2CvpyZ3k6jql9kqKIljG9VFq+aSgx+j8+6VC8ght",
                "lqJekhG92pt0QRbbHGJ0dvjTViyaacE5VsQa6sPylo36V97wTNL4kp8fthHjQIe5",
                "YxYq2PifJpTosl1FGk0dWLXdqcH8ldUex+ugXZwzJwh4ZNn4VRS0MuGuh+l9OWCe",
                "G1xMbd3WXRomVZLPjshWJQIDAQABo4GVMIGSMA4GA1UdDwEB/wQEAwIFoDAdBgNV",
                "HSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwEwDAYDVR0TAQH/BAIwADAfBgNVHSME",
                "GDAWgBQQ74QSJz0Wpfr2zN0uayFwE1ofFzAyBgNVHREEKzApgglsb2NhbGhvc3SH",
                "BMCoASaHBH8AAAGHEAAAAAAAAAAAAAAAAAAAAAEwDQYJKoZIhvcNAQELBQADggGB",
                "AIc5zesgDL46TocoIbgO+QRMBiwU5nluy8HO9vMNX94vxXgK7GhmUlo8+sYTN2kf",
                "WyTT5iC1xHgbqahcJTSl6H55FoCDyKLMr+RA9xzWRnhCcS6OdEcuv6xFmNHGNzzd",
                "hJVa9vSq/IHH/gf2kkLlHha85gmT68CpLqIr5hhBzvbybCIQzzabKaL2PUazkfBg",
                "CvgteNcWKxTCWMIGymfHiLIo8Ce5z4EoqTu7FOucDFgAV3EY8rHxMEo3lCHrLNOA",
                "IpcAc//tyUtNe3FGS3wE/eWGqBAwWkCa0L9vIpyNf67gQRAHH6TaVm/TW4SN53B4",
                "KiQiq8e0JqXjNN91eNx6X/ViAY6wewz5N9zQMQxCyj82BDBFi7GRH8p7h3VeQg++",
                "vPD+FMOwHQJKKZUrC7JS3IArp4hu+t3yG+h0rpECp6oqWUJzI3K8F+AuoCzUyeYS",
                "N5Og8zeFlQ8hrizVUEKme2Qim8nHXoMeJuGWQ3C5uNn8u7LCxUNmO5wZEXSH2Cjr",
                "rw=="};
    }
}
