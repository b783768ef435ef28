/*
 * Holds the outcome of a support material import as a success flag plus an optional message.
 */
namespace SELMELIN.Data.Services
{
    public class ValidSupportMaterialImportResponse
    {
        public bool success { get; set; }
        public string message { get; set; }
        public ValidSupportMaterialImportResponse()
        {
        }
        /// <summary>
        /// Leaving out msg sets message to null.
        /// </summary>
        public ValidSupportMaterialImportResponse(bool rslt, string msg = null)
        {
            success = rslt;
            message = msg;
        }
    }
}
