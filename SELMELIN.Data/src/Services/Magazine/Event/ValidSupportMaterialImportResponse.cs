/*
 * Declares an empty partial class and a response type holding a success flag and message.
 */
namespace SELMELIN.Data.Services.Magazine.Event
{
    public partial class EventCalendarService
    {

    }

    public class ValidSupportMaterialImportResponse
    {
        public bool success { get; set; }
        public string message { get; set; }

        public ValidSupportMaterialImportResponse() { }

        /// <summary>
        /// The message defaults to null when only the flag is given.
        /// </summary>
        public ValidSupportMaterialImportResponse(bool rslt, string msg = null)
        {
            success = rslt;
            message = msg;
        }
    }
}
