using System;
using System.Security.Cryptography;
using System.Text;

namespace Krypto
{
    /// <summary>
    /// Triple-DES (CBC, PKCS7, a fresh IV per message) in the backend's framing: the base64 IV is
    /// put after the first eight characters of the base64 ciphertext. The password's UTF-8 bytes
    /// (16 or 24) are the key, as in DataTransfer.
    /// </summary>
    public class DESforDummies : IEncryption
    {
        public string Encrypt(string plainText, string password)
        {
            using (TripleDES tdes = TripleDES.Create())
            {
                tdes.Key = Encoding.UTF8.GetBytes(password);

                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher = tdes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                string text = Convert.ToBase64String(cipher);

                return text.Substring(0, 8) + Convert.ToBase64String(tdes.IV) + text.Substring(8);
            }
        }

        /// <summary>
        /// False with an empty plainText for text that is not in the framing, does not decrypt
        /// with this password or is not UTF-8 text; never throws.
        /// </summary>
        public bool TryDecrypt(string cipherText, string password, out string plainText)
        {
            plainText = string.Empty;

            try
            {
                using (TripleDES tdes = TripleDES.Create())
                {
                    tdes.Key = Encoding.UTF8.GetBytes(password);
                    tdes.IV = Convert.FromBase64String(cipherText.Substring(8, 12));

                    byte[] cipher = Convert.FromBase64String(cipherText.Substring(0, 8) + cipherText.Substring(20));
                    byte[] plain = tdes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);

                    plainText = new UTF8Encoding(false, true).GetString(plain);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
