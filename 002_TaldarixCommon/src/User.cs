using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    /// <summary>
    /// A SonoLab user: name, role, the methods the user may run, and the password, kept as a hash
    /// together with the hashes of the passwords used before.
    /// </summary>
    public class User
    {
        public string Username { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Role Role { get; set; }

        public bool CanDelete { get; set; } = true;

        public bool AllMethods { get; set; }

        public List<string> MethodNames { get; set; } = new List<string>();

        public ConsumableBasedMethodSelection ConsumableBasedMethodSelection { get; set; }

        /// <summary>
        /// The hash of the password; null when no password has been set.
        /// </summary>
        public string Password { get; set; }

        public List<string> PreviousPasswords { get; set; } = new List<string>();

        public static string HashPassword(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            }
        }

        public bool IsPasswordReused(string newPassword)
        {
            string hash = HashPassword(newPassword);
            return hash == Password || PreviousPasswords.Contains(hash);
        }

        public void ChangePassword(string newPassword)
        {
            if (Password != null && !PreviousPasswords.Contains(Password))
            {
                PreviousPasswords.Add(Password);
            }
            Password = HashPassword(newPassword);
        }

        public void ResetPassword()
        {
            Password = null;
        }
    }
}
