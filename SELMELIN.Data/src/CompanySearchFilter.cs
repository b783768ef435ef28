/*
 * Carries the criteria for a company search: text filters on title, uid and description, paging
 * through pageIndex and pageSize, sorting through sortColumn and sortDirectionAsc, and a selected
 * supplier group id. The class only holds values and validates none of them, so unset strings stay
 * null and unset numbers stay zero.
 */
namespace SELMELIN.Data
{
    public class CompanySearchFilter
    {
        private string _company_title;
        public string company_title
        {
            get { return _company_title; }
            set { _company_title = value; }
        }

        private string _uid;
        public string uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        private string _description;
        public string description
        {
            get { return _description; }
            set { _description = value; }
        }

        private int _pageIndex;
        public int pageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        private int _pageSize;
        public int pageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        private string _sortColumn;
        public string sortColumn
        {
            get { return _sortColumn; }
            set { _sortColumn = value; }
        }

        /// <summary>
        /// Stored as an int rather than a bool; this class neither restricts nor interprets its
        /// value.
        /// </summary>
        private int _sortDirectionAsc;
        public int sortDirectionAsc
        {
            get { return _sortDirectionAsc; }
            set { _sortDirectionAsc = value; }
        }

        private int _selected_supplier_group_id;
        public int selected_supplier_group_id
        {
            get { return _selected_supplier_group_id; }
            set { _selected_supplier_group_id = value; }
        }
    }
}
