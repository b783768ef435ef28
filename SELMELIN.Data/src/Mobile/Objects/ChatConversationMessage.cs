/*
 * One message in a conversation, linked by conversation_id, carrying the sender's identity, the
 * send time and the text.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    public class ChatConversationMessage
    {
        public ChatConversationMessage()
        {
            message_id = 0;
            conversation_id = 0;
            sender_id = 0;
            company_id = 0;
            send_date = new DateTime();
            message = string.Empty;
            sender_name = string.Empty;
            sender_username = string.Empty;
            // sender_image alone is left null rather than empty, so code that reads the picture
            // bytes must check for null before using Length or copying them.
            sender_image = null;
        }

        public int conversation_id { get; set; }
        public int message_id { get; set; }
        public int sender_id { get; set; }
        public int company_id { get; set; }
        public DateTime send_date { get; set; }
        public string message { get; set; }
        public string sender_name { get; set; }
        public string sender_username { get; set; }
        public byte[] sender_image { get; set; }
    }
}
