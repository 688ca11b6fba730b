/*
 * Sends each request as a JSON HTTP POST to a fixed endpoint and reads the reply from that same
 * exchange, fitting the RemoteConnection send-then-receive flow. OpenConnection always reports
 * success and CloseConnection does nothing, so the base class's open checks never fail here.
 */
using CoreTransmission;
using CoreTransmission.Entities;
using Plugin.FirebasePushNotification;
using System;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Telvitra.ClientWebSocket
{
    public class HTTPSocketClient : RemoteConnection
    {
        private readonly HttpClient client;
        private readonly Uri uri;
        /// <summary>
        /// Set by SendRawMessage and read by ReceiveRawMessage, so a receive must follow a
        /// successful send.
        /// </summary>
        private HttpResponseMessage response;

        public HTTPSocketClient(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
            HttpClientHandler handler = new HttpClientHandler();
            client = new HttpClient(handler);
            uri = new Uri("http://192.168.1.110:8080/services/app/");
        }

        protected override void CloseConnection()
        {
        }

        protected override bool OpenConnection()
        {
            return true;
        }


        protected override async Task<IMessageObject> ReceiveRawMessage()
        {
            string responseString = await response.Content.ReadAsStringAsync();
            return responseString.ToObjectResult();
        }

        protected override async Task<bool> SendRawMessage(string json)
        {
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            try
            {
                response = await client.PostAsync(uri, content);
                // PostAsync does not throw on a non-success status code, so such a reply still
                // returns true.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
