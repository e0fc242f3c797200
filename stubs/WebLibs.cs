// Stand-in for the shared web library WebLibs: SystemMessage writes each message to the server's standard error
// (its log); EncryptDecrypt reads the Rijndael tokens of the password e-mails.
using System;
using System.Security.Cryptography;
using System.Text;

namespace WebLibs
{
    public class SystemMessage
    {
        public SystemMessage(string title, string url, string message)
        {
            Console.Error.WriteLine("[{0:yyyy-MM-dd HH:mm:ss}] {1} {2}: {3}", DateTime.Now, title, url, message);
        }
    }

    public static class EncryptDecrypt
    {
        // Base64 of Rijndael (AES-256, CBC, PKCS7); the key is the SHA-256 of the pass key, the IV its MD5
        public static string DecryptRijinDael(string text, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            using (RijndaelManaged rijndael = new RijndaelManaged())
            using (ICryptoTransform decryptor = rijndael.CreateDecryptor(SHA256.Create().ComputeHash(keyBytes), MD5.Create().ComputeHash(keyBytes)))
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
