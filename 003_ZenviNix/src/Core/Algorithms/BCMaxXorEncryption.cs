using System;
using System.Text;

namespace ZenviNix.Core.Algorithms
{
    /// <summary>
    /// The encoding of login tokens between ZenviNix Login and BCMax: the UTF-8 text XORed with a
    /// shared key, carried as Base64.
    /// </summary>
    public static class BCMaxXorEncryption
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("BCMax");

        public static string Encrypt(string text)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
        }

        public static string Decrypt(string encrypted)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(encrypted)));
        }

        private static byte[] Xor(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= Key[i % Key.Length];
            return bytes;
        }
    }
}
