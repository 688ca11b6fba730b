/*
 * Resolves a server address once at construction, then lets subclasses carry one JSON request and
 * its reply through SendReceiveMessage. That entry point fills the caller's MessageRequest with
 * the stored card number, phone number and a push token, and hands the JSON to SendRawMessage. It
 * then reads the reply through ReceiveRawMessage and closes the connection. Subclasses supply the
 * transport through the four abstract methods, and OpenConnection is called again before each send
 * and each receive. Any failure along this path comes back as null.
 */
using CoreTransmission.Entities;
using Plugin.FirebasePushNotification;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Telvitra.ClientWebSocket
{
    public class ConnectionInfo : ICloneable
    {
        public String CardNumber { get; set; }
        public String PhoneNumber { get; set; }
        public String GoogleUUID { get; set; }
        public object Clone()
        {
            // A shallow copy; the three members are strings, which are immutable, so the copy is
            // independent.
            return this.MemberwiseClone();
        }
    }

    public abstract class RemoteConnection : IDisposable
    {
        protected ConnectionInfo connectionInfo;
        protected readonly String ServerIP;
        protected readonly int ServerPort;

        protected bool Connected;
        protected bool ConnectionAvailable;
        protected System.Net.WebSockets.ClientWebSocket connection;

        protected abstract bool OpenConnection();
        protected abstract void CloseConnection();
        protected abstract Task<bool> SendRawMessage(string json);
        protected abstract Task<IMessageObject> ReceiveRawMessage();
        public RemoteConnection(ConnectionInfo connectionInfo)
        {
            ServerIP = "";
            ServerPort = 5000;

            // The copy keeps later changes to the caller's object from reaching this connection.
            this.connectionInfo = connectionInfo.Clone() as ConnectionInfo;

            // Readonly fields may be passed by ref only inside a constructor; the returned flag
            // decides whether OpenConnection runs here.
            ConnectionAvailable = GetIPConnection(ref ServerIP, ref ServerPort);
            if (ConnectionAvailable)
            {
                Connected = OpenConnection();
            }
        }

        /// <summary>
        /// Tries a DNS lookup of a fixed host name first and takes the first address returned.
        /// Failing that, it downloads a 'host:port' text: the part before the colon becomes the
        /// server, and the part after sets the port only if it parses, so 'host:6000' gives 6000
        /// while 'host' keeps 5000. If the download throws, a fixed fallback address and port 5000
        /// are set and false is returned.
        /// </summary>
        private bool GetIPConnection(ref String serverIP, ref int serverPort)
        {
            serverPort = 5000;
            serverIP = "app.services.loyaltyapp.example";


            try
            {
                var hostAddresses = System.Net.Dns.GetHostAddresses(serverIP);
                if (hostAddresses.Count() > 0)
                {
                    serverIP = hostAddresses[0].ToString();
                    return true;
                }
            }
            catch (Exception)
            {
            }

            bool found;
            try
            {
                using (WebClient client = new WebClient())
                {
                    using (Stream stream = client.OpenRead("https://www.loyaltyapp.example/app/serverip"))
                    {
                        StreamReader reader = new StreamReader(stream);

                        var server = reader.ReadToEnd().Trim().Split(":");
                        if ((server != null) && (server.Length > 0))
                        {
                            serverIP = server[0];
                            found = true;
                        }
                        else
                        {
                            found = false;
                        }

                        int port;
                        if ((server != null) && (server.Length > 1) && (int.TryParse(server[1], out port)))
                        {
                            serverPort = port;
                        }
                    }
                }
            }
            catch (Exception)
            {
                serverIP = "203.0.113.48";
                serverPort = 5000;
                found = false;
            }
            return found;

        }


        /// <summary>
        /// Returns true only if opening a read on a connectivity-check URL raises no exception; the
        /// content is never read.
        /// </summary>
        public static bool TestConnection()
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    using (client.OpenRead("http://clients3.google.com/generate_204"))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        private async Task<bool> SendMessage(MessageRequest messageRequest)
        {
            if (!OpenConnection())
                return false;

            // Card numbers of four characters or fewer are right-padded with spaces to four, e.g.
            // '12' becomes '12  '; a null card number throws, and SendReceiveMessage turns that
            // into null.
            if (connectionInfo.CardNumber.Length > 4)
                messageRequest.CardNumber = connectionInfo.CardNumber;
            else
                messageRequest.CardNumber = connectionInfo.CardNumber.PadRight(4);
            messageRequest.PhoneNumber = connectionInfo.PhoneNumber;
            try
            {
                // Reading the push token can throw, in which case the stored GoogleUUID is sent
                // instead.
                messageRequest.GoogleID = CrossFirebasePushNotification.Current.Token;
            }
            catch (Exception)
            {
                messageRequest.GoogleID = connectionInfo.GoogleUUID;
            }

            return await SendRawMessage(messageRequest.ToJsonString());
        }

        private async Task<IMessageObject> ReceiveMessage()
        {
            if (!OpenConnection())
                return null;
            IMessageObject result = await ReceiveRawMessage();
            CloseConnection();
            return result;
        }

        public async Task<IMessageObject> SendReceiveMessage(MessageRequest messageRequest)
        {
            try
            {
                if (!await SendMessage(messageRequest))
                    return null;

                return await ReceiveMessage();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
            CloseConnection();
        }
    }
}
