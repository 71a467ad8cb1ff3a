using System;
using System.Security.Cryptography;

namespace Taldarix.Common
{
    //-----------------------------------------------------------------------
    // Implements a simple key-hash generation and verification scheme.
    // Generates a hashed signature using the salt version of the PBKDF2
    // algorithm. Then encrypts the results with a simple key.
    // To verify the key: 
    //      -- decrypt the signature
    //      -- perform the PBKDF2 test, compare hashes
    //-----------------------------------------------------------------------
    public static class EncryptedSigner
    {
        private const int SALT_SIZE = 16;       // size in bytes
        private const int HASH_SIZE = 20;       // size in bytes
        private const string SHHHH = "ENCRYPTION_PASSWORD_PLACEHOLDER";      // encryption password

        //-----------------------------------------------------------------------
        // Generate hash.
        //-----------------------------------------------------------------------
        public static string GenerateHash(string text)
        {

            // generate the salt value. this is a 128-bit array of random data ~n
            byte[] salt;
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) rng.GetBytes(salt = new byte[SALT_SIZE]);

            // first hash the text using the salt ~n
            byte[] hash;
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(text, salt, 10000)) hash = pbkdf2.GetBytes(HASH_SIZE);

            // combine the salt with the resulting hash value and convert to base64 ~n
            byte[] hashBytes = new byte[SALT_SIZE + HASH_SIZE];
            Array.Copy(salt, 0, hashBytes, 0, SALT_SIZE);
            Array.Copy(hash, 0, hashBytes, SALT_SIZE, HASH_SIZE);
            string hashBase64 = Convert.ToBase64String(hashBytes);

            // Return the hash encrypted.
            string encryptedBase64 = Encrypter.Encrypt(hashBase64, SHHHH);

            return encryptedBase64;
        }

        //-----------------------------------------------------------------------
        // Verify the hash.
        //-----------------------------------------------------------------------
        public static bool VerifyHash(string text, string encryptedHash)
        {
            try
            {
                // Decrypt the hash.
                string hashBase64 = Encrypter.Decrypt(encryptedHash, SHHHH);

                // convert the encrypted 
                byte[] hashBytes = Convert.FromBase64String(hashBase64);

                // get the salt out ~n
                byte[] salt = new byte[SALT_SIZE];
                Array.Copy(hashBytes, 0, salt, 0, SALT_SIZE);

                // compute the hash of the text using the salt ~n
                Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(text, salt, 10000);
                byte[] newHash = pbkdf2.GetBytes(HASH_SIZE);

                // loop through the hash and compare each byte ~n
                for (int i = 0; i < HASH_SIZE; i++)
                {
                    if (hashBytes[i + SALT_SIZE] != newHash[i])
                    {
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
