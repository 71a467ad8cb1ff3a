using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Taldarix.Common
{
    //-----------------------------------------------------------------------
    // Implements a very simple symmetric encryption / decryption scheme.
    // Encrypts with Rijndael algorithm
    // Based on example code at:
    //      http://msdn.microsoft.com/en-us/library/system.security.cryptography.rijndaelmanaged.aspx
    //-----------------------------------------------------------------------
    public static class Encrypter
    {
        //-----------------------------------------------------------------------
        // Encrypt.
        //-----------------------------------------------------------------------
        public static string Encrypt(string plainText, string password)
        {
            if (plainText == null)
            {
                throw new ArgumentNullException("plainText");
            }
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            // Convert text to bytes. ~n
            byte[] textBytes = Encoding.UTF8.GetBytes(plainText);

            // Convert password to bytes. ~n
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);

            // Compute the hash of the password. ~n
            using (SHA256 sha = SHA256.Create())
                passwordBytes = sha.ComputeHash(passwordBytes);

            // Perform the encryption. ~n
            byte[] encrypted = Encrypt(textBytes, passwordBytes);

            // return the result as a base64 encoded string ~n
            return Convert.ToBase64String(encrypted);
        }

        //-----------------------------------------------------------------------
        // Decrypt.
        //-----------------------------------------------------------------------
        public static string Decrypt(string encryptedText, string password)
        {
            if (encryptedText == null)
            {
                throw new ArgumentNullException("encryptedText");
            }
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            // Convert text to bytes. ~n
            byte[] encryptedBytes = Convert.FromBase64String(encryptedText);

            // Convert password to bytes. ~n
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);

            // Compute the hash of the password. ~n
            using (SHA256 sha = SHA256.Create())
                passwordBytes = sha.ComputeHash(passwordBytes);

            // Perform the decryption. ~n
            byte[] decrypted = Decrypt(encryptedBytes, passwordBytes);

            return Encoding.UTF8.GetString(decrypted);
        }

        //-----------------------------------------------------------------------
        // Encrypt.
        //-----------------------------------------------------------------------
        private static byte[] Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes)
        {
            byte[] encryptedBytes = null;

            // Salt bytes must be at least 8 bytes long. ~n
            byte[] saltBytes = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

            using (MemoryStream ms = new MemoryStream())
            {
                using (RijndaelManaged rmCrypto = new RijndaelManaged())
                {
                    using Rfc2898DeriveBytes saltIterator = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);

                    rmCrypto.KeySize = 256;
                    rmCrypto.BlockSize = 128;

                    // Now get the encryption key and IV. ~n
                    rmCrypto.Key = saltIterator.GetBytes(rmCrypto.KeySize / 8);
                    rmCrypto.IV = saltIterator.GetBytes(rmCrypto.BlockSize / 8);
                    rmCrypto.Mode = CipherMode.CBC;

                    using (CryptoStream cs = new CryptoStream(ms, rmCrypto.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                        cs.Close();
                    }

                    encryptedBytes = ms.ToArray();
                }
            }

            return encryptedBytes;
        }

        //-----------------------------------------------------------------------
        // Decrypt.
        //-----------------------------------------------------------------------
        private static byte[] Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
        {
            byte[] decryptedBytes = null;

            // the salt bytes must be at least eight bytes. ~n
            byte[] saltBytes = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

            using (MemoryStream ms = new MemoryStream())
            {
                using (RijndaelManaged rmCrypto = new RijndaelManaged())
                {
                    using Rfc2898DeriveBytes saltIterator = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);

                    rmCrypto.KeySize = 256;
                    rmCrypto.BlockSize = 128;

                    // Now get the encryption key and IV. ~n
                    rmCrypto.Key = saltIterator.GetBytes(rmCrypto.KeySize / 8);
                    rmCrypto.IV = saltIterator.GetBytes(rmCrypto.BlockSize / 8);
                    rmCrypto.Mode = CipherMode.CBC;

                    using (CryptoStream cs = new CryptoStream(ms, rmCrypto.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
                        cs.Close();
                    }

                    decryptedBytes = ms.ToArray();
                }
            }

            return decryptedBytes;
        }
    }
}
