/*
 * Defines two message shapes that store every value as a string. message carries the id, subject,
 * body, sender and recipient with their names, date and time, read state, folder, all recipients
 * and sender id. e_message mirrors it but splits the body into message_html and message_nohtml and
 * has no senderid. Several properties are named differently from the fields they wrap.
 */
namespace SELMELIN.Data
{
    public class message
    {
        /// <summary>
        /// Every field, including the id, date, time and read state, is a string, so any parsing or
        /// formatting happens outside this class.
        /// </summary>
        private string _message_id;
        private string _subject;
        private string _message;
        private string _sender;
        private string _recipient;
        private string _messagedate;
        private string _messagetime;
        private string _read;
        private string _sendername;
        private string _recipientname;
        private string _folder_id;
        private string _recipients;
        private string _recipients_id;
        private string _senderid;

        public string message_id
        {
            get { return _message_id; }
            set { _message_id = value; }
        }

        public string subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        /// <summary>
        /// Exposes the _message field under the name messagecontent.
        /// </summary>
        public string messagecontent
        {
            get { return _message; }
            set { _message = value; }
        }

        public string sender
        {
            get { return _sender; }
            set { _sender = value; }
        }

        public string recipient
        {
            get { return _recipient; }
            set { _recipient = value; }
        }

        /// <summary>
        /// Date and time are two separate strings; nothing here combines or checks them.
        /// </summary>
        public string messagedate
        {
            get { return _messagedate; }
            set { _messagedate = value; }
        }

        public string messagetime
        {
            get { return _messagetime; }
            set { _messagetime = value; }
        }

        /// <summary>
        /// The read state is text too, so whatever value the producer writes is kept as it is.
        /// </summary>
        public string read
        {
            get { return _read; }
            set { _read = value; }
        }

        public string sendername
        {
            get { return _sendername; }
            set { _sendername = value; }
        }

        public string recipientname
        {
            get { return _recipientname; }
            set { _recipientname = value; }
        }

        /// <summary>
        /// Exposes the _folder_id field under the name folder.
        /// </summary>
        public string folder
        {
            get { return _folder_id; }
            set { _folder_id = value; }
        }


        /// <summary>
        /// Wraps _recipients as one string, separate from the single recipient and recipientname.
        /// </summary>
        public string allrecipientsname
        {
            get { return _recipients; }
            set { _recipients = value; }
        }


        /// <summary>
        /// Wraps _recipients_id, also a single string, so several ids share it in whatever form the
        /// producer uses.
        /// </summary>
        public string allrecipients_id
        {
            get { return _recipients_id; }
            set { _recipients_id = value; }
        }

        public string senderid
        {
            get { return _senderid; }
            set { _senderid = value; }
        }
    }

    /// <summary>
    /// Mirrors message with the same string-only storage, but keeps the body in two independent
    /// fields and has no senderid.
    /// </summary>
    public class e_message
    {
        private string _message_id;
        private string _subject;
        private string _message;
        private string _message_nohtml;
        private string _sender;
        private string _recipient;
        private string _messagedate;
        private string _messagetime;
        private string _read;
        private string _sendername;
        private string _recipientname;
        private string _folder_id;
        private string _recipients;
        private string _recipients_id;


        public string message_id
        {
            get { return _message_id; }
            set { _message_id = value; }
        }

        public string subject
        {
            get { return _subject; }
            set { _subject = value; }
        }

        /// <summary>
        /// Wraps _message; setting it does not update message_nohtml, so the two can hold different
        /// text.
        /// </summary>
        public string message_html
        {
            get { return _message; }
            set { _message = value; }
        }

        /// <summary>
        /// Has its own field, written separately from message_html.
        /// </summary>
        public string message_nohtml
        {
            get { return _message_nohtml; }
            set { _message_nohtml = value; }
        }

        public string sender
        {
            get { return _sender; }
            set { _sender = value; }
        }

        public string recipient
        {
            get { return _recipient; }
            set { _recipient = value; }
        }

        public string messagedate
        {
            get { return _messagedate; }
            set { _messagedate = value; }
        }

        public string messagetime
        {
            get { return _messagetime; }
            set { _messagetime = value; }
        }

        public string read
        {
            get { return _read; }
            set { _read = value; }
        }

        public string sendername
        {
            get { return _sendername; }
            set { _sendername = value; }
        }

        public string recipientname
        {
            get { return _recipientname; }
            set { _recipientname = value; }
        }

        /// <summary>
        /// Wraps _folder_id under the name folder, as message does.
        /// </summary>
        public string folder
        {
            get { return _folder_id; }
            set { _folder_id = value; }
        }


        public string allrecipientsname
        {
            get { return _recipients; }
            set { _recipients = value; }
        }


        public string allrecipients_id
        {
            get { return _recipients_id; }
            set { _recipients_id = value; }
        }
    }
}
