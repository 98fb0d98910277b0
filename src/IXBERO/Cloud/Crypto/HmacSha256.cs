/*
 * Computes HMAC-SHA256 tags, always with the key given at construction.
 */
using System.Security.Cryptography;

namespace IXBERO.Cloud.Crypto
{
    /// <summary>
    /// HMAC-SHA256 with a fixed key.
    /// </summary>
    public class HmacSha256
    {
        private readonly byte[] _key;

        public HmacSha256(byte[] key)
        {
            _key = key;
        }

        public byte[] ComputeHash(byte[] message)
        {
            return HMACSHA256.HashData(_key, message);
        }
    }
}
