/*
 * Turns strings into AES ciphertext and back. Each call builds a fresh Aes object through Create
 * from the same static Key and IV, so text encrypted here decrypts only where that same pair is
 * used.
 */
using System.Security.Cryptography;
using System.Text;

namespace CoreTransmission.Controllers
{
    // AES-256, CBC, PKCS7: the cipher of the binary WebSocket messages between app and server.
    public class Crypter
    {
        private static readonly byte[] Key =
        {
            0xE5, 0x2A, 0xB5, 0x34, 0xFF, 0xA3, 0xC6, 0x37, 0x9B, 0x9A, 0x8A, 0x44, 0x44, 0xBE, 0x6E, 0x0E,
            0xF2, 0xEC, 0x0D, 0x06, 0x90, 0x20, 0x69, 0xE5, 0x62, 0x0F, 0xEC, 0x9E, 0x72, 0xD7, 0x78, 0xF5
        };
        private static readonly byte[] IV =
        {
            0x93, 0x9C, 0x90, 0x4E, 0x3C, 0x0E, 0x3F, 0x4E, 0x64, 0x12, 0x0A, 0x90, 0xC5, 0xEA, 0x4C, 0x71
        };

        public byte[] EncryptStringToBytes_Aes(string plainText)
        {
            using (var aes = Create())
            using (var encryptor = aes.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(plainText);
                // PKCS7 always pads to the next multiple of 16 bytes, so a 5-byte UTF-8 string
                // encrypts to 16 bytes and a 16-byte string to 32.
                return encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
            }
        }

        public string DecryptStringFromBytes_Aes(byte[] cipherText)
        {
            using (var aes = Create())
            using (var decryptor = aes.CreateDecryptor())
            {
                // Input whose length is not a multiple of 16, or whose last block does not end in
                // valid padding, throws a CryptographicException.
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length));
            }
        }

        private static Aes Create()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Key;
            aes.IV = IV;
            return aes;
        }
    }
}
