using System;
using System.Security.Cryptography;
using System.Text;

namespace net.fendenor.gaminglib.encryption {

    /// <summary>
    /// AES-256-CBC with PKCS7 padding. The AES key is the SHA-256 of the UTF-8 key string.
    /// Encrypt returns 16 random IV bytes followed by the ciphertext; Decrypt takes the same.
    /// </summary>
    public class PeakEncryption : IEncryption {
        private const int IV_LENGTH = 16;
        private readonly byte[] key;

        public PeakEncryption(string key) {
            using (var sha = SHA256.Create()) {
                this.key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }

        public byte[] Encrypt(byte[] data) {
            using (var aes = CreateAes()) {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor()) {
                    byte[] cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                    byte[] result = new byte[IV_LENGTH + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, IV_LENGTH);
                    Buffer.BlockCopy(cipher, 0, result, IV_LENGTH, cipher.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// Throws CryptographicException for data shorter than the IV or not made with this key.
        /// </summary>
        public byte[] Decrypt(byte[] data) {
            if (data.Length < IV_LENGTH) {
                throw new CryptographicException("Encrypted data is shorter than its IV.");
            }
            using (var aes = CreateAes()) {
                byte[] iv = new byte[IV_LENGTH];
                Buffer.BlockCopy(data, 0, iv, 0, IV_LENGTH);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor()) {
                    return decryptor.TransformFinalBlock(data, IV_LENGTH, data.Length - IV_LENGTH);
                }
            }
        }

        private Aes CreateAes() {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = key;
            return aes;
        }
    }
}
