/*
 * Records one company subscription row: company and subscription ids, a license type with its text
 * description, a count and a used figure, a validity window from datefrom to dateto, and an active
 * flag. No rule is enforced here, so used may exceed count and dateto may come before datefrom.
 */
using System;

namespace SELMELIN.Data
{
    public class CompanySubscriptions
    {

        private int _company_id;
        public int company_id
        {
            get { return _company_id; }
            set { _company_id = value; }
        }

        private int _subscription_id;
        public int subscription_id
        {
            get { return _subscription_id; }
            set { _subscription_id = value; }
        }

        private int _license_type;
        public int license_type
        {
            get { return _license_type; }
            set { _license_type = value; }
        }

        private int _count;
        public int count
        {
            get { return _count; }
            set { _count = value; }
        }

        private int _used;
        public int used
        {
            get { return _used; }
            set { _used = value; }
        }

        /// <summary>
        /// An unassigned DateTime holds DateTime.MinValue rather than null, so an unset start
        /// cannot be told apart from that value.
        /// </summary>
        private DateTime _datefrom;
        public DateTime datefrom
        {
            get { return _datefrom; }
            set { _datefrom = value; }
        }

        private DateTime _dateto;
        public DateTime dateto
        {
            get { return _dateto; }
            set { _dateto = value; }
        }

        private bool _active;
        public bool active
        {
            get { return _active; }
            set { _active = value; }
        }

        private string _license_descr;
        public string license_descr
        {
            get { return _license_descr; }
            set { _license_descr = value; }
        }

        /// <summary>
        /// Held apart from subscription_id, which appears in the same row; the two are set
        /// independently.
        /// </summary>
        private int _company_subscription_id;
        public int company_subscription_id
        {
            get { return _company_subscription_id; }
            set { _company_subscription_id = value; }
        }

    }
}
