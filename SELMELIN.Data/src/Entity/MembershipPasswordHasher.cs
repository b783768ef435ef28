/*
 * Verifies a provided password against a stored value that can come in one of two layouts. A value
 * with exactly two '|' separators is checked by decrypting its stored part and comparing; any
 * other value goes to the standard ASP.NET Identity hasher inherited from PasswordHasher. The
 * private EncryptPassword helper builds a salted Base64 digest on its own and is not called from
 * VerifyHashedPassword.
 */
using Microsoft.AspNet.Identity;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;

namespace SELMELIN.Data.Entity
{
    public class MembershipPasswordHasher : PasswordHasher
    {
        public override PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            //Verify that old membership was saved using encrypt functions
            var passparts = hashedPassword.Split('|');
            // "a|b|c" splits into three parts; a value with no separator, one separator or three
            // or more gives another count and falls through to the base hasher.
            if (passparts.Length != 3)
            {
                return base.VerifyHashedPassword(hashedPassword, providedPassword);
            }
            else
            {
                var salt = passparts[0];
                var pocoPassword = passparts[1];

                // The salt comes first and the stored password second; the third part is not read.
                // The stored part is lowercased before decrypting, and string.Equals compares
                // ordinally and case-sensitively.
                if (string.Equals(providedPassword, SELMELIN.Utilities.EncFunctions.decrypt(salt, pocoPassword.ToLower())))
                {
                    // A match counts as success but marks the stored value as not being in the
                    // base hasher's own format.
                    return PasswordVerificationResult.SuccessRehashNeeded;
                }
                return PasswordVerificationResult.Failed;
            }
        }
        private string EncryptPassword(string pass, int passwordFormat, string salt)
        {
            if (passwordFormat == 0) // MembershipPasswordFormat.Clear
                return pass;

            byte[] bIn = Encoding.Unicode.GetBytes(pass);
            byte[] bSalt = Convert.FromBase64String(salt);
            byte[] bRet = null;

            if (passwordFormat == 1)
            { // MembershipPasswordFormat.Hashed 
                // SHA1 is not a KeyedHashAlgorithm, so the salt-then-password concatenation
                // further down is the branch that runs.
                HashAlgorithm hm = HashAlgorithm.Create("SHA1"); ;
                if (hm is KeyedHashAlgorithm)
                {
                    KeyedHashAlgorithm kha = (KeyedHashAlgorithm)hm;
                    if (kha.Key.Length == bSalt.Length)
                    {
                        kha.Key = bSalt;
                    }
                    else if (kha.Key.Length < bSalt.Length)
                    {
                        byte[] bKey = new byte[kha.Key.Length];
                        Buffer.BlockCopy(bSalt, 0, bKey, 0, bKey.Length);
                        kha.Key = bKey;
                    }
                    else
                    {
                        byte[] bKey = new byte[kha.Key.Length];
                        // Repeats the salt until the key is full: a 20-byte key and an 8-byte salt
                        // copy 8, 8 and then 4 bytes.
                        for (int iter = 0; iter < bKey.Length; )
                        {
                            int len = Math.Min(bSalt.Length, bKey.Length - iter);
                            Buffer.BlockCopy(bSalt, 0, bKey, iter, len);
                            iter += len;
                        }
                        kha.Key = bKey;
                    }
                    bRet = kha.ComputeHash(bIn);
                }
                else
                {
                    byte[] bAll = new byte[bSalt.Length + bIn.Length];
                    Buffer.BlockCopy(bSalt, 0, bAll, 0, bSalt.Length);
                    Buffer.BlockCopy(bIn, 0, bAll, bSalt.Length, bIn.Length);
                    bRet = hm.ComputeHash(bAll);
                }
            }

            // A format other than 0 or 1 leaves bRet null, and Convert.ToBase64String then throws
            // ArgumentNullException.
            return Convert.ToBase64String(bRet);
        }

    }
}
