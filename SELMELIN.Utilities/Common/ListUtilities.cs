using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;

namespace SELMELIN.Utilities
{
    public static class ListUtilities
    {
        /// <summary>
        /// The codes of the company roles whose people receive the administrative mails, from the
        /// comma separated application setting "MailReceipientsAdministrativeRoles".
        /// </summary>
        public static List<string> GetMailReceipientsAdministrativeRolesList()
        {
            string setting = ConfigurationManager.AppSettings["MailReceipientsAdministrativeRoles"] ?? string.Empty;
            return setting.Split(',').Select(r => r.Trim()).Where(r => r.Length > 0).ToList();
        }

        /// <summary>Puts the items of the list in a random order (Fisher-Yates), in place.</summary>
        public static void Shuffle<T>(IList<T> list)
        {
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                for (int i = list.Count - 1; i > 0; i--)
                {
                    random.GetBytes(bytes);
                    int j = (int)(BitConverter.ToUInt32(bytes, 0) % (uint)(i + 1));
                    T item = list[i];
                    list[i] = list[j];
                    list[j] = item;
                }
            }
        }
    }
}
