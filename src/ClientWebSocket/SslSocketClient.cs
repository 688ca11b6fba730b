using CoreTransmission;
using CoreTransmission.Entities;
using System;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Telvitra.ClientWebSocket
{
    public class SslSocketClient : RemoteConnection
    {
        TcpClient client;
        SslStream sslStream;
        const string EOF = "<EEOOFF?>"; // All string within this tag will be considered as EOF

        //Certificato caricato nel server COLLEGATO al nome host
        const string cert = "MIIB+zCCAWQCCQDoXWF1F/zg9DANBgkqhkiG9w0BAQsFADBCMQswCQYDVQQGEwJJ\n" +
                            "VDENMAsGA1UEBwwEUm9tZTEQMA4GA1UECgwHRmlkZWxpYTESMBAGA1UEAwwJbG9j\n" +
                            "YWxob3N0MB4XDTIwMDUwMjEwNTIzNloXDTIxMDUwMjEwNTIzNlowQjELMAkGA1UE\n" +
                            "BhMCSVQxDTALBgNVBAcMBFJvbWUxEDAOBgNVBAoMB0ZpZGVsaWExEjAQBgNVBAMM\n" +
                            "CWxvY2FsaG9zdDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA0d17KC9EyHYl\n" +
                            "HVLXtR4lB3pgbRgG9B/7ALl4zL0g7WGCIbgZLXN+j5sPrlYjboKEwcPfRHA2cFQH\n" +
                            "k+FA7V4Z1AyF2T1xtk9Nzkow8aOMtabBiH2SRaCH9wlVBG3IHbi+a6KAMQjscPV1\n" +
                            "KEmSQH9zMOYSeSdXsBt2CpKP4SVxyE8CAwEAATANBgkqhkiG9w0BAQsFAAOBgQCK\n" +
                            "wInDfrCuqAFFnV/Zx9FYQ8OsvDZMoLYUXm2FVba7Zth1MV1ywTvBXwXRqALN9RDI\n" +
                            "J4Ui0t2zpWKE1ryeqLhZlt0EivLJOifvyqYa9436bv05gQCKWwZhKvKnPcevHHCL\n" +
                            "bsWolSAO6s73Dc8rvNvmdD8a6qy14aULR3qY+y6rkQ==";

        // Same in array
        readonly string[] certArray = new string[]
        {
            "MIIB+zCCAWQCCQDoXWF1F/zg9DANBgkqhkiG9w0BAQsFADBCMQswCQYDVQQGEwJJ",
            "VDENMAsGA1UEBwwEUm9tZTEQMA4GA1UECgwHRmlkZWxpYTESMBAGA1UEAwwJbG9j",
            "YWxob3N0MB4XDTIwMDUwMjEwNTIzNloXDTIxMDUwMjEwNTIzNlowQjELMAkGA1UE",
            "BhMCSVQxDTALBgNVBAcMBFJvbWUxEDAOBgNVBAoMB0ZpZGVsaWExEjAQBgNVBAMM",
            "CWxvY2FsaG9zdDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA0d17KC9EyHYl",
            "HVLXtR4lB3pgbRgG9B/7ALl4zL0g7WGCIbgZLXN+j5sPrlYjboKEwcPfRHA2cFQH",
            "k+FA7V4Z1AyF2T1xtk9Nzkow8aOMtabBiH2SRaCH9wlVBG3IHbi+a6KAMQjscPV1",
            "KEmSQH9zMOYSeSdXsBt2CpKP4SVxyE8CAwEAATANBgkqhkiG9w0BAQsFAAOBgQCK",
            "wInDfrCuqAFFnV/Zx9FYQ8OsvDZMoLYUXm2FVba7Zth1MV1ywTvBXwXRqALN9RDI",
            "J4Ui0t2zpWKE1ryeqLhZlt0EivLJOifvyqYa9436bv05gQCKWwZhKvKnPcevHHCL",
            "bsWolSAO6s73Dc8rvNvmdD8a6qy14aULR3qY+y6rkQ=="
        };
        public SslSocketClient(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
        }

        public static bool ValidateServerCertificate(object sender, X509Certificate certificate,
            X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            // A self-signed server certificate is accepted only when it is the known one.
            if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors && certificate != null)
            {
                return certificate.GetRawCertData().SequenceEqual(Convert.FromBase64String(cert));
            }
            Console.WriteLine("Certificate error: {0}", sslPolicyErrors);
            // Do not allow this client to communicate with unauthenticated servers.
            return false;
        }

        protected override bool OpenConnection()
        {
            // The reply comes on the connection the request went out on.
            if (client != null && client.Connected)
                return true;
            // Create a TCP/IP client socket.
            // machineName is the host running the server application.
            client = new TcpClient(ServerIP, ServerPort);
            // Create an SSL stream that will close the client's stream.
            sslStream = new SslStream(client.GetStream(), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
            // The server name must match the name on the server certificate.            
            try
            {
                var certificate = new X509Certificate(Convert.FromBase64String(string.Join("\n", certArray)));
                var certs = new X509CertificateCollection();
                certs.Add(certificate);
                sslStream.AuthenticateAsClient(ServerIP, certs, SslProtocols.Tls12, false);
            }
            catch (AuthenticationException e)
            {
                Console.WriteLine("Exception: {0}", e.Message);
                if (e.InnerException != null)
                {
                    Console.WriteLine("Inner exception: {0}", e.InnerException.Message);
                }
                Console.WriteLine("Authentication failed – closing the connection.");
                client.Close();
                return false;
            }
            return true;
        }

        protected override async Task<bool> SendRawMessage(string json)
        {
            // Encode the message into a byte array.
            // Signal the end of the message using the EOF tag.
            byte[] message = Encoding.UTF8.GetBytes(json + EOF);

            // Send the message to the server. 
            try
            {
                await sslStream.WriteAsync(message);
                sslStream.Flush();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected override async Task<IMessageObject> ReceiveRawMessage()
        {
            // Read message from the server.
            byte[] buffer = new byte[4096];
            var messageData = new StringBuilder();
            int bytes = -1;
            // Use Decoder class to convert from bytes to UTF8
            // in case a character spans two buffers.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            do
            {
                bytes = await sslStream.ReadAsync(buffer, 0, buffer.Length);

                char[] chars = new char[decoder.GetCharCount(buffer, 0, bytes)];
                decoder.GetChars(buffer, 0, bytes, chars, 0);
                messageData.Append(chars);
                // Check for EOF or an empty message.
            } while (messageData.ToString().IndexOf(EOF) == -1 && bytes != 0);
            return messageData.ToString().Split(EOF)[0].ToObjectResult();
        }

        protected override void CloseConnection()
        {
            if (client != null)
                client.Close();
        }
    }
}
