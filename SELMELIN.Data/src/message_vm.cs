/*
 * Holds a message with typed values: an integer id, read state and sender id, a DateTime date and
 * a TimeSpan time, plus strings for the subject, body, sender, recipient, names, folder and
 * recipient lists. Its members match those of the string-only message class, except that the
 * folder is exposed as folder_id.
 */
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;

namespace SELMELIN.Data
{
    public class message_vm
    {
        private int _message_id;

        public int message_id
        {
            get { return this._message_id; }
            set { this._message_id = value; }
        }

        private string _subject;

        public string subject
        {
            get { return this._subject; }
            set { this._subject = value; }
        }


        /// <summary>
        /// The body field _message is exposed as messagecontent, the same property name that
        /// message uses.
        /// </summary>
        private string _message;
        public string messagecontent
        {
            get { return this._message; }
            set { this._message = value; }
        }

        private string _sender;

        public string sender
        {
            get { return this._sender; }
            set { this._sender = value; }
        }

        private string _recipient;

        public string recipient
        {
            get { return this._recipient; }
            set { this._recipient = value; }
        }

        /// <summary>
        /// An unset messagedate is DateTime.MinValue and an unset messagetime is TimeSpan.Zero;
        /// neither is ever null.
        /// </summary>
        private DateTime _messagedate;

        public DateTime messagedate
        {
            get { return this._messagedate; }
            set { this._messagedate = value; }
        }

        private TimeSpan _messagetime;

        public TimeSpan messagetime
        {
            get { return this._messagetime; }
            set { this._messagetime = value; }
        }


        /// <summary>
        /// The read state is an int rather than a bool, and no range is enforced on it.
        /// </summary>
        private int _read;

        public int read
        {
            get { return this._read; }
            set { this._read = value; }
        }


        private string _sendername;

        public string sendername
        {
            get { return this._sendername; }
            set { this._sendername = value; }
        }


        private string _recipientname;

        public string recipientname
        {
            get { return this._recipientname; }
            set { this._recipientname = value; }
        }

        private string _folder_id;

        public string folder_id
        {
            get { return this._folder_id; }
            set { this._folder_id = value; }
        }


        /// <summary>
        /// Wraps _recipients as a single string; allrecipients_id below likewise holds all the ids
        /// in one string.
        /// </summary>
        private string _recipients;

        public string allrecipientsname
        {
            get { return this._recipients; }
            set { this._recipients = value; }
        }


        private string _recipients_id;

        public string allrecipients_id
        {
            get { return this._recipients_id; }
            set { this._recipients_id = value; }
        }

        /// <summary>
        /// senderid is an int while sender is a string, so the two cannot be compared directly.
        /// </summary>
        private int _senderid;

        public int senderid
        {
            get { return this._senderid; }
            set { this._senderid = value; }
        }
    }





}
