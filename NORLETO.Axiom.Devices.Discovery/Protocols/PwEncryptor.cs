using System.Security.Cryptography;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    /// <summary>
    /// Turns the four random bytes that travel with each NORLETO4 to 7 packet into its AES-256 key.
    /// </summary>
    static class PwEncryptor
    {
        internal static byte[] GenerateKeyAES256(byte[] rndKey)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(rndKey);
            }
        }
    }
}
