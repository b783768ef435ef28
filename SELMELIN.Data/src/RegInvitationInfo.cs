/*
 * Pairs a message text with a recipient email address; both are strings, stored and returned
 * unchanged with no formatting or validation, and both start null.
 */
namespace SELMELIN.Data
{
    public class RegInvitationInfo
    {
        private string _message;
        private string _recipientEmail;

        public string message
        {
            get
            {
                return this._message;
            }
            set
            {
                this._message = value;
            }
        }
        public string recipientEmail
        {
            get
            {
                return this._recipientEmail;
            }
            set
            {
                this._recipientEmail = value;
            }
        }

    }
}
