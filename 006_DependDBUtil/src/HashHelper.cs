/*
 * Hashes a string with MD5 over its UTF-16 little-endian bytes and wraps the 16-byte digest in a
 * LINQ to SQL Binary; null or empty input gives null.
 */
using System.Text;
using System.Data.Linq;
using System.Security.Cryptography;

namespace DependDB.Util
{
    public static class HashHelper
    {
        public static Binary Hash(string input)
        {
            if (string.IsNullOrEmpty(input)) return null;

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] rawInput = Encoding.Unicode.GetBytes(input);
            byte[] rawOutput = md5.ComputeHash(rawInput);
            var hash = new Binary(rawOutput);
            return hash;
        }
    }
}
