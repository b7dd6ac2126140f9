/*
 * Computes a SHA-256 digest of a string's UTF-8 bytes, either as raw bytes or as a hex string.
 */
using System.Security.Cryptography;
using System.Text;

namespace Loggly
{
    public class HashString
    {
        public static byte[] GET_HASH(string inputString)
        {
            using HashAlgorithm algorithm = SHA256.Create();
            return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        }

        public static string GET_HASH_STRING(string inputString)
        {
            StringBuilder sb = new StringBuilder();
            // The 32 digest bytes become 64 uppercase hex digits, two per byte.
            foreach (byte b in GET_HASH(inputString))
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }
    }
}
