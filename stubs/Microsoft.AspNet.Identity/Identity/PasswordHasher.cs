// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity, not served): password hashing with PBKDF2.
using System;
using System.Security.Cryptography;

namespace Microsoft.AspNet.Identity
{
    public enum PasswordVerificationResult
    {
        Failed = 0,
        Success = 1,
        SuccessRehashNeeded = 2
    }

    public interface IPasswordHasher
    {
        string HashPassword(string password);

        PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword);
    }

    /// <summary>
    /// Stores a password as base64 of a version byte (0), a 16-byte salt and a 32-byte PBKDF2 (HMAC-SHA1,
    /// 1000 rounds) key, the layout of the hashes already kept in AspNetUsers.
    /// </summary>
    public class PasswordHasher : IPasswordHasher
    {
        private const int SaltSize = 16;
        private const int KeySize = 32;
        private const int Rounds = 1000;

        public virtual string HashPassword(string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, SaltSize, Rounds))
            {
                byte[] stored = new byte[1 + SaltSize + KeySize];
                Buffer.BlockCopy(pbkdf2.Salt, 0, stored, 1, SaltSize);
                Buffer.BlockCopy(pbkdf2.GetBytes(KeySize), 0, stored, 1 + SaltSize, KeySize);
                return Convert.ToBase64String(stored);
            }
        }

        public virtual PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            // A null provided password gives Failed in this stub, unlike ASP.NET Identity 2, which
            // throws ArgumentNullException for it. A null stored hash gives Failed in both.
            if (hashedPassword == null || providedPassword == null)
            {
                return PasswordVerificationResult.Failed;
            }
            byte[] stored;
            try
            {
                stored = Convert.FromBase64String(hashedPassword);
            }
            catch (FormatException)
            {
                return PasswordVerificationResult.Failed;
            }
            if (stored.Length != 1 + SaltSize + KeySize || stored[0] != 0)
            {
                return PasswordVerificationResult.Failed;
            }
            byte[] salt = new byte[SaltSize];
            Buffer.BlockCopy(stored, 1, salt, 0, SaltSize);
            byte[] key;
            using (var pbkdf2 = new Rfc2898DeriveBytes(providedPassword, salt, Rounds))
            {
                key = pbkdf2.GetBytes(KeySize);
            }
            int difference = 0;
            for (int i = 0; i < KeySize; i++)
            {
                difference |= key[i] ^ stored[1 + SaltSize + i];
            }
            return difference == 0 ? PasswordVerificationResult.Success : PasswordVerificationResult.Failed;
        }
    }
}
