/*
 * Turns strings into Base64 AES ciphertext and back using one fixed Key and IV held in static
 * fields, and hashes strings to lowercase hex MD5. Encrypt and Decrypt share the same Key and IV,
 * so Decrypt here can read back only text that Encrypt here produced. Group stores its secrets
 * this way.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class Encryption
{
    /// <summary>
    /// Key and IV are the UTF-8 bytes of their strings. AES accepts a 16, 24 or 32 byte key and a
    /// 16 byte IV, so setting them throws if a string's byte length changes.
    /// </summary>
    private static readonly byte[] Key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER!"); // 16 Bytes
    private static readonly byte[] IV = Encoding.UTF8.GetBytes("IV_PLACEHOLDER!!");  // 16 Bytes

    public static string Encrypt(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            aes.IV = IV;

            var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            using (var ms = new MemoryStream())
            using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            {
                // Disposing the writer also disposes the CryptoStream, which writes the last
                // padded block into ms. Reading ms before that would lose that block.
                using (var sw = new StreamWriter(cs))
                {
                    sw.Write(plainText);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }

    public static string Decrypt(string cipherText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            aes.IV = IV;

            var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
            // Text that is not valid Base64 throws FormatException here; Group.Read catches such
            // failures.
            using (var ms = new MemoryStream(Convert.FromBase64String(cipherText)))
            using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
            using (var sr = new StreamReader(cs))
            {
                return sr.ReadToEnd();
            }
        }
    }

    // MD5-Hash als Hex-String erzeugen
    public static string CreateMD5Hash(string Secret)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] inputBytes = Encoding.UTF8.GetBytes(Secret);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so the 16-byte hash gives 32
                // characters, and byte 0x0A gives "0a".
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
