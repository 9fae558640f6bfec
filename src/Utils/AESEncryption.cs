using System;
using System.Security.Cryptography;
using System.Text;

namespace WinOfflineReader.Utils
{
    /// <summary>
    /// AES-128 for short strings: the book keys (bk) and entitlement fields the server sends,
    /// the stored PDF password key and the login password. Key and IV are handled as in
    /// SymetricDEncrypt: the UTF-8 bytes of the text are copied into 16 zero-filled bytes, and
    /// when no IV is given the key bytes serve as the IV. Cipher text is Base64.
    /// The flag chooses the padding: true is PKCS7, false is zero padding (as the cp files
    /// that SymetricDEncrypt.DecryptFile reads). DecryptCp throws on text that does not decrypt
    /// (PKCS7 text that is not PKCS7-padded, for one), which EntitlementGetFileCommand's retry
    /// with the other flag catches; Decrypt returns null instead, which its callers test for.
    /// </summary>
    public class AESEncryption
    {
        private static AESEncryption _instance;
        public static AESEncryption Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AESEncryption();
                }
                return _instance;
            }
        }

        /// <summary>
        /// CBC with PKCS7 padding; the key is also the IV.
        /// </summary>
        public string Encrypt(string text, string key)
        {
            return EncryptPDF(text, key, "CBC", true);
        }

        public string EncryptPDF(string text, string key, string mode, bool pkcs7Padding)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(Transform(true, plain, key, "", mode, pkcs7Padding));
        }

        public string Decrypt(string text, string key, string mode, bool pkcs7Padding)
        {
            try
            {
                return DecryptCp(text, key, "", mode, pkcs7Padding);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same as Decrypt with an IV of its own (the entitlement transaction time). Zero padding
        /// leaves trailing NUL characters, which are cut off.
        /// </summary>
        public string DecryptCp(string text, string key, string iv, string mode, bool pkcs7Padding)
        {
            byte[] cipher = Convert.FromBase64String(text);
            string plain = Encoding.UTF8.GetString(Transform(false, cipher, key, iv, mode, pkcs7Padding));
            return pkcs7Padding ? plain : plain.TrimEnd('\0');
        }

        private static byte[] Transform(bool encrypt, byte[] input, string key, string iv, string mode, bool pkcs7Padding)
        {
            byte[] keyBytes = new byte[16];
            byte[] ivBytes = new byte[16];
            var keyByte = Encoding.UTF8.GetBytes(key);
            Array.Copy(keyByte, keyBytes, Math.Min(keyBytes.Length, keyByte.Length));
            if (!string.IsNullOrEmpty(iv))
            {
                var ivByte = Encoding.UTF8.GetBytes(iv);
                Array.Copy(ivByte, ivBytes, Math.Min(ivBytes.Length, ivByte.Length));
            }
            else
            {
                ivBytes = keyBytes;
            }

            using (RijndaelManaged rij = new RijndaelManaged())
            {
                rij.Mode = (CipherMode)System.Enum.Parse(typeof(CipherMode), mode, true);
                rij.Padding = pkcs7Padding ? PaddingMode.PKCS7 : PaddingMode.Zeros;
                rij.KeySize = 128;
                rij.BlockSize = 128;
                rij.Key = keyBytes;
                rij.IV = ivBytes;
                using (ICryptoTransform transform = encrypt ? rij.CreateEncryptor() : rij.CreateDecryptor())
                {
                    return transform.TransformFinalBlock(input, 0, input.Length);
                }
            }
        }
    }
}
