/*
 * Carries one notification's data as plain properties: its id, subject and message, when it was
 * sent and last touched, its read, sticky, source, type and folder markers, and the name and
 * username of a person tied to it. Every value except personID is kept as a string, so dates,
 * times and flags pass through exactly as they were set, with no parsing or checking here.
 */
using System.Web;
using System.Data.Entity.Core.Objects;

namespace SELMELIN.Data
{
    public class notification
    {
        /// <summary>
        /// Backs messagecontent rather than a property named message, so code reading or writing
        /// the message text must use messagecontent.
        /// </summary>
        private string _notification_id;
        private string _subject;
        private string _message;
        /// <summary>
        /// Date and time are held in separate strings, as are lastdate and lasttime; nothing here
        /// joins or compares them.
        /// </summary>
        private string _notifdate;
        private string _notiftime;
        private string _read;
        private string _source;
        private string _type;
        private string _folder_id;
        private string _sticky;
        private string _lastdate;
        private string _lasttime;
        private string _lastname;
        private string _firstname;
        private string _username;
        /// <summary>
        /// The only non-string field, so personID reads 0 until it is set, while every string
        /// property reads null.
        /// </summary>
        private int    _personID;
        public string  notification_id
        {
            get { return _notification_id; }
            set { _notification_id = value; }
        }
        public string subject
        {
            get { return _subject; }
            set { _subject = value; }
        }
        public string messagecontent
        {
            get { return _message; }
            set { _message = value; }
        }
        public string notifdate
        {
            get { return _notifdate; }
            set { _notifdate = value; }
        }
        public string notiftime
        {
            get { return _notiftime; }
            set { _notiftime = value; }
        }
        public string read
        {
            get { return _read; }
            set { _read = value; }
        }
        public string source
        {
            get { return _source; }
            set { _source = value; }
        }
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        public string folder_id
        {
            get { return _folder_id; }
            set { _folder_id = value; }
        }
        public string sticky
        {
            get { return _sticky; }
            set { _sticky = value; }
        }
        public string lastdate
        {
            get { return _lastdate; }
            set { _lastdate = value; }
        }
        public string lasttime
        {
            get { return _lasttime; }
            set { _lasttime = value; }
        }
        public string lastname
        {
            get { return _lastname; }
            set { _lastname = value; }
        }
        public string firstname
        {
            get { return _firstname; }
            set { _firstname = value; }
        }
        public string username
        {
            get { return _username; }
            set { _username = value; }
        }
        public int personID
        {
            get { return _personID; }
            set { _personID = value; }
        }
    }
}
