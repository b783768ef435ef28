/*
 * Represents one node in a tree of titled entries, each with a code, an active flag, day, month
 * and year decimal limits, a line order number and several approval-related flags. children holds
 * the nested nodes themselves, while parent holds only an integer id, and nothing here keeps the
 * two in agreement. description builds a display label from title and code.
 */
using SELMELIN.Data;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class ChartTitlesNode
    {
        /// <summary>
        /// Starts as an empty list, so children can be added without a null check; the setter can
        /// still replace it, even with null.
        /// </summary>
        private List<ChartTitlesNode> _children= new List<ChartTitlesNode>();
        public List<ChartTitlesNode> children
        {
            get { return _children;  }
            set
            { _children = value; }
        }

        private string _title;
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string description
        {
            // Appends the code in brackets only when it is non-empty, e.g. title "Travel" with
            // code "TR" gives "Travel [TR]", and an empty code gives just "Travel"; code must be
            // assigned first because its Length is read.
            get { return _code.Length > 0 ? _title + " [" + _code + "]" : _title; }
        }

        private string _code;
        public string code
        {
            get { return _code; }
            set { _code = value; }
        }

        private bool _active;
        public bool active
        {
            get { return _active; }
            set { _active = value; }
        }

        private int _parent;
        public int parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        private int _id;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        private bool _canOveride;
        public bool canoveride
        {
            get { return _canOveride; }
            set { _canOveride = value; }
        }

        private decimal _maxDay;
        public decimal max_day
        {
            get { return _maxDay; }
            set { _maxDay = value; }
        }

        private decimal _maxMonth;
        public decimal max_month
        {
            get { return _maxMonth; }
            set { _maxMonth = value; }
        }

        private decimal _maxYear;
        public decimal max_year
        {
            get { return _maxYear; }
            set { _maxYear = value; }
        }

        private bool _mustapproved;
        public bool mustapproved
        {
            get { return _mustapproved; }
            set { _mustapproved= value; }
        }

        private bool _cantransactover;
        public bool cantransactover
        {
            get { return _cantransactover; }
            set { _cantransactover = value; }
        }

        private int _lineOrder;
        public int lineOrder
        {
            get { return _lineOrder;}
            set { _lineOrder = value; }
        }

        public bool final_approval_notification { get; set; }
        public bool simple_approval { get; set; }
        public bool preview_only { get; set; }
    }
}
