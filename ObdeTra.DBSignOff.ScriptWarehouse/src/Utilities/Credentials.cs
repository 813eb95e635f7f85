using System;
using System.Security.Cryptography;
using System.Text;

namespace ObdeTra.DBSignOff.Utilities
{
    public static class Credentials
    {
        /// <summary>
        /// The form a password is stored and compared in: a one-way SHA-256 hash, Base64 encoded.
        /// </summary>
        public static string Encrypt(string password)
        {
            using (SHA256 hash = SHA256.Create())
            {
                return Convert.ToBase64String(hash.ComputeHash(Encoding.UTF8.GetBytes(password)));
            }
        }
    }
}
