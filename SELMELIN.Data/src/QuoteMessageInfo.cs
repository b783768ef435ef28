/*
 * Holds one message on a quote: its sender, the request and offer, both companies, and its date
 * and time as text. Most members are plain storage, but offer_id and requestor_company_id keep int
 * fields while exposing text or an object, converting on every get and set.
 */
using System;

namespace SELMELIN.Data
{
    public class QuoteMessageInfo
    {
        private int _request_id;
        private int _offer_id;
        private int _sender_person_id;
        private int _requestor_company_id;
        private int _offerer_company_id;
        private string _message;
        private string _create_date;
        private string _create_time;

        public int request_id
        {
            get { return _request_id; }
            set { _request_id = value; }
        }

        public int offerer_company_id
        {
            get { return _offerer_company_id; }
            set { _offerer_company_id = value; }
        }

        public int sender_person_id
        {
            get { return _sender_person_id; }
            set { _sender_person_id = value; }
        }

        public string message
        {
            get { return _message; }
            set { _message = value; }
        }

        public string create_date
        {
            get { return _create_date; }
            set { _create_date = value; }
        }

        public string create_time
        {
            get { return _create_time; }
            set { _create_time = value; }
        }
        /// <summary>
        /// The setter runs Convert.ToInt32 on the string: "42" stores 42 and reads back as "42",
        /// null stores 0, non-numeric text throws FormatException and out-of-range text throws
        /// OverflowException.
        /// </summary>
        public string offer_id
        {
            get { return _offer_id.ToString(); }
            set { _offer_id = Convert.ToInt32(value); }
        }

        /// <summary>
        /// Declared as object, so the setter accepts any convertible value: a double 3.7 rounds to
        /// 4, a string is parsed, and null gives 0. The getter still returns the int as a string.
        /// </summary>
        public object requestor_company_id
        {
            get { return _requestor_company_id.ToString(); }
            set { _requestor_company_id = Convert.ToInt32(value); }
        }
    }
}
