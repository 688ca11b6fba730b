using CoreTransmission;
using CoreTransmission.Entities;
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Telvitra.ClientWebSocket
{
    /// <summary>
    /// TCP connection using encrypted stream and Rijndael encryption.
    /// </summary>
    public class TCPSocketClient : RemoteConnection
    {
        /// <summary>
        /// TCP network client.
        /// </summary>
        TcpClient client;

        /// <summary>
        /// Network data stream.
        /// </summary>
        NetworkStream networkStream;

        /// <summary>
        /// Rijndael encryption manager.
        /// </summary>
        RijndaelManaged rmCrypto;

        /// <summary>
        /// Encrypted communication reader stream.
        /// </summary>
        CryptoStream cryptReadStream = null;

        /// <summary>
        /// Encrypted communication write stream.
        /// </summary>
        CryptoStream cryptWriteStream = null;

        /// <summary>
        /// Reader stream.
        /// </summary>
        StreamReader streamReader = null;

        /// <summary>
        /// Writer stream.
        /// </summary>
        StreamWriter streamWriter = null;

        //KEY PRIVATE -- RIJNDAEL ALGORITHM
        byte[] key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                  0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        byte[] iv = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Creates a new TCP network connection.
        /// </summary>
        /// <param name="connectionInfo">Server information.</param>
        public TCPSocketClient(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
            rmCrypto = new RijndaelManaged();
        }

        protected override void CloseConnection()
        {
            if (cryptWriteStream is not null)
                cryptWriteStream.Flush();
            if (streamWriter is not null)
                streamWriter.Flush();
            if (networkStream is not null)
                networkStream.Close();
            if (client is not null)
                client.Close();
        }

        protected override bool OpenConnection()
        {
            var ret = false;
            // The reply comes on the connection the request went out on.
            if (client != null && client.Connected)
                return true;
            try
            {
                client = new TcpClient(ServerIP, ServerPort);
                networkStream = client.GetStream();
                cryptReadStream = new CryptoStream(networkStream, rmCrypto.CreateDecryptor(key, iv), CryptoStreamMode.Read);
                cryptWriteStream = new CryptoStream(networkStream, rmCrypto.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                streamReader = new StreamReader(cryptReadStream);
                streamWriter = new StreamWriter(cryptWriteStream);
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        protected override async Task<IMessageObject> ReceiveRawMessage()
        {
            return (await streamReader.ReadToEndAsync()).ToObjectResult();
        }

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="json">Message.</param>
        protected override async Task<bool> SendRawMessage(string json)
        {
            try
            {
                streamWriter.Write(json);
                streamWriter.Flush();
                cryptWriteStream.FlushFinalBlock();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
