using System.Security.Cryptography;
using System.Text;

namespace SELMELIN.Utilities.Generators
{
    /// <summary>
    /// New passwords for users created in bulk: ten characters from a cryptographic random
    /// source, with at least one lower-case letter, one capital and one digit. Letters and digits
    /// that are easily confused (l, I, O, 0, 1) are left out.
    /// </summary>
    public static class RandomPasswordGenerator
    {
        private const string Lower = "abcdefghijkmnopqrstuvwxyz";
        private const string Upper = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string Digits = "23456789";
        private const int Length = 10;

        public static string GenerateRandomPassword()
        {
            string all = Lower + Upper + Digits;
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                char[] password = new char[Length];
                password[0] = Pick(random, Lower);
                password[1] = Pick(random, Upper);
                password[2] = Pick(random, Digits);
                for (int i = 3; i < Length; i++)
                {
                    password[i] = Pick(random, all);
                }
                for (int i = Length - 1; i > 0; i--)
                {
                    int j = Next(random, i + 1);
                    char c = password[i];
                    password[i] = password[j];
                    password[j] = c;
                }
                return new string(password);
            }
        }

        private static char Pick(RandomNumberGenerator random, string chars)
        {
            return chars[Next(random, chars.Length)];
        }

        private static int Next(RandomNumberGenerator random, int max)
        {
            byte[] bytes = new byte[4];
            random.GetBytes(bytes);
            return (int)(System.BitConverter.ToUInt32(bytes, 0) % (uint)max);
        }
    }
}
