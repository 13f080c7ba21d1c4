/*
 * String encryption contract keyed by a password; TryDecrypt returns success and outputs the plain
 * text.
 */
namespace Krypto
{
    public interface IEncryption
    {
        string Encrypt(string plainText, string password);
        bool TryDecrypt(string cipherText, string password, out string plainText);
    }
}
