/*
 * Derives a cached key and IV from embedded byte arrays and converts UTF-8 text to and from Base64
 * AES ciphertext. AESEncrypt and AESDecrypt space-pad the given key string, use its first 32 UTF-8
 * bytes, and run Rijndael in ECB mode with PKCS7 padding. Decryption therefore succeeds only with
 * the same key string used to encrypt.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace SolneZa
{
    public class AESHelper
    {
        static byte[] inner = Encoding.UTF8.GetBytes("INNER_KEY_MATERIAL_PLACEHOLDER");

        static byte[] magic = Encoding.UTF8.GetBytes("MAGIC_PLACEHOLDER");

        static byte[] iv = Encoding.UTF8.GetBytes("IV_PLACEHOLDER16");

        static string _Key;

        static string _IV;

        /// <summary>
        /// The key is built by XORing inner with magic, repeating magic by index, and hashing the
        /// result with MD5. Each byte is then XORed with the unchanged byte after it, so [a, b, c]
        /// becomes [a^b, b^c, c]. The result is cached on first access.
        /// </summary>
        public static string Key
        {
            get
            {
                if (string.IsNullOrEmpty(_Key))
                {
                    byte[] key = new byte[inner.Length];
                    for (int i = 0; i < inner.Length; i++)
                    {
                        key[i] = (byte)(inner[i] ^ magic[i % magic.Length]);
                    }
                    var md = new System.Security.Cryptography.MD5CryptoServiceProvider();
                    if (md != null)
                        key = md.ComputeHash(key);
                    for (int i = 0; i < key.Length - 1; i++)
                    {
                        key[i] = (byte)(key[i] ^ key[i + 1]);
                    }
                    _Key = Encoding.UTF8.GetString(key);
                }
                return _Key;
            }
        }

        /// <summary>
        /// Uses the same magic XOR and neighbour XOR as Key, but with no hash, so its length equals
        /// iv's byte length.
        /// </summary>
        public static string IV {
            get {
                if (string.IsNullOrEmpty (_IV)) {
                    byte[] ivf = new byte[iv.Length];
                    for (int i = 0; i < iv.Length; i++) {
                        ivf [i] = (byte)(iv [i] ^ magic [i % magic.Length]);
                    }

                    for (int i = 0; i < ivf.Length - 1; i++) {
                        ivf [i] = (byte)(ivf [i] ^ ivf [i + 1]);
                    }
                    _IV = Encoding.UTF8.GetString (ivf);
                }
                return _IV;
            }
        }

        private const int blockSize = 2000;

        /// <summary>
        /// AESEncrypt加密算法
        /// </summary>
        /// <param name="Data">被加密的明文</param>
        /// <param name="Key">密钥必须为32位</param>
        /// <returns>密文</returns>
        public static string AESEncrypt(string Data, string Key)
        {
            MemoryStream mStream = new MemoryStream();
            RijndaelManaged aes = new RijndaelManaged();

            byte[] plainBytes = Encoding.UTF8.GetBytes(Data);
            Byte[] bKey = new Byte[32];
            // The key is padded with spaces to 32 characters and its first 32 bytes are copied, so
            // longer keys are truncated.
            Array.Copy(Encoding.UTF8.GetBytes(Key.PadRight(bKey.Length)), bKey, bKey.Length);

            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.KeySize = 128;
            aes.Key = bKey;

            CryptoStream cryptoStream = new CryptoStream(mStream, aes.CreateEncryptor(), CryptoStreamMode.Write);
            try
            {
                cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                // FlushFinalBlock writes the padded last block. A 20-byte plaintext yields 32
                // cipher bytes, which Base64-encode to 44 characters.
                cryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());

            }
            finally
            {
                cryptoStream.Close();
                mStream.Close();
                aes.Clear();
            }
        }

        /// <summary>
        /// AESDecrypt解密算法
        /// </summary>
        /// <param name="Data">被解密的密文</param>
        /// <param name="Key">密钥,必须为32位</param>
        /// <returns>返回明文</returns>
        public static string AESDecrypt(string Data, string Key)
        {
            // Invalid Base64 throws here, before any stream is opened.
            Byte[] encryptedBytes = Convert.FromBase64String(Data);
            Byte[] bKey = new Byte[32];
            Array.Copy(Encoding.UTF8.GetBytes(Key.PadRight(bKey.Length)), bKey, bKey.Length);

            MemoryStream mStream = new MemoryStream(encryptedBytes);
            RijndaelManaged aes = new RijndaelManaged();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.KeySize = 128;
            aes.Key = bKey;
            CryptoStream cryptoStream = new CryptoStream(mStream, aes.CreateDecryptor(), CryptoStreamMode.Read);
            try
            {
                // The count returned by Read decides how many bytes become plaintext, which leaves
                // out the padding.
                byte[] tmp = new byte[encryptedBytes.Length + 32];
                int len = cryptoStream.Read(tmp, 0, encryptedBytes.Length + 32);
                byte[] ret = new byte[len];
                Array.Copy(tmp, 0, ret, 0, len);
                return Encoding.UTF8.GetString(ret);
            }
            finally
            {
                cryptoStream.Close();
                mStream.Close();
                aes.Clear();
            }
        }
    }
}
