/*
 * Holds two small enums plus helpers for PersonManager's profile pictures and company lookups. The
 * byte-array picture methods both go through the stream overload of SaveProfilePicture.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace SELMELIN.Data
{
    /// <summary>
    /// Premium and Admin share the value 1, so they compare equal and a stored 1 cannot tell them
    /// apart.
    /// </summary>
    public enum LicenseType
    {
        Premium = 1,
        Admin = 1,
        Supervisor = 2
    }

    public enum UserType
    {
        Administrator = 1
    }

    public partial class PersonManager
    {
        public bool SaveProfilePicture(string username, byte[] image)
        {
            // The memory stream is disposed as soon as the stream overload returns.
            using (MemoryStream instream = new MemoryStream(image))
            {
                return SaveProfilePicture(username, instream);
            }
        }

        public string UpdateProfilePicture(string username, byte[] image)
        {
            return SaveProfilePicture(username, image) ? Encoding.UTF8.GetString(image) : "";
        }

        public int GetCompanyIDByPersonID(int person_id)
        {
            try
            {
                // Takes the lowest company_id among the person's company_people rows, so rows for
                // companies 7 and 3 give 3. No row, or any exception (which is logged), gives -1.
                var companyPerson = db.company_people.Where(p => p.person_id == person_id).OrderBy(p => p.company_id).FirstOrDefault();
                return companyPerson != null ? companyPerson.company_id : -1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetCompanyIDByPersonID", "");
                return -1;
            }
        }
    }
}
