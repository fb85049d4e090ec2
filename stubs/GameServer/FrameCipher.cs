// Stand-in of the game's server (not the game's own code): the socket framing and cipher that the
// client's network service uses, written here from the shared protocol decision.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GinRummy.GameServer
{
    /// <summary>
    /// A frame is a 4-byte big-endian length N and N bytes of ciphertext. The cipher is
    /// AES-256-CBC with PKCS7 padding, key = SHA-256 of the UTF-8 key string, and the ciphertext
    /// is preceded by its 16 random IV bytes.
    /// </summary>
    public class FrameCipher
    {
        private const int MaxFrameLength = 4 * 1024 * 1024;
        private readonly byte[] key;

        public FrameCipher(string keyString)
        {
            key = SHA256.HashData(Encoding.UTF8.GetBytes(keyString));
        }

        public byte[] Encrypt(byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(data, aes.IV, PaddingMode.PKCS7);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                return result;
            }
        }

        public byte[] Decrypt(byte[] data)
        {
            if (data.Length < 32)
            {
                throw new CryptographicException("Frame too short for IV and one block.");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[16];
                Buffer.BlockCopy(data, 0, iv, 0, 16);
                return aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv, PaddingMode.PKCS7);
            }
        }

        public void WriteFrame(Stream stream, string json)
        {
            byte[] body = Encrypt(Encoding.UTF8.GetBytes(json));
            byte[] frame = new byte[4 + body.Length];
            frame[0] = (byte)(body.Length >> 24);
            frame[1] = (byte)(body.Length >> 16);
            frame[2] = (byte)(body.Length >> 8);
            frame[3] = (byte)body.Length;
            Buffer.BlockCopy(body, 0, frame, 4, body.Length);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>Reads one frame and returns its JSON text, or null when the stream ended.</summary>
        public string ReadFrame(Stream stream)
        {
            byte[] header = ReadExactly(stream, 4);
            if (header == null)
            {
                return null;
            }
            int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
            if (length <= 0 || length > MaxFrameLength)
            {
                throw new IOException("Bad frame length " + length);
            }
            byte[] body = ReadExactly(stream, length);
            if (body == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(Decrypt(body));
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }
    }
}
