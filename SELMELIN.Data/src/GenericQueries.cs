using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Linq.Dynamic;
using System.Data.Entity.Core.Objects;
using SELMELIN.Data.EntityModels;
using System.Data.Entity;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    /// <summary>
    /// Used to execute queries that can not be easily translated using LINQ
    /// </summary>
    public class SelectQuery
    {
        /// <summary>
        /// List of filteres used to execute the query
        /// </summary>
        public List<FilterNode> Where { get; set; }
        /// <summary>
        /// List of selected fields used to execute the query
        /// </summary>
        public List<SelectNode> Select { get; set; }
        /// <summary>
        /// List of sortes fields used to execute teh query
        /// </summary>
        public List<SortNode> Sort { get; set; }
        /// <summary>
        /// The table from which we wish to select
        /// </summary>
        public string From { get; set; }
        /// <summary>
        /// Default Constructor
        /// </summary>
        public SelectQuery()
        {
            // Lists start empty rather than null, so callers can add filters, fields and sorts
            // straight away and loops over them never meet null.
            Where = new List<FilterNode>();
            Select = new List<SelectNode>();
            Sort = new List<SortNode>();
            // From starts as an empty string, so a query built without setting it names no table.
            From = "";
        }
    }
    /// <summary>
    /// Paging request and reply in one shape; counts, page numbers and size are strings, so the
    /// code reading them must parse them and handle empty or non-numeric text.
    /// </summary>
    public class PagingQuery
    {
        /// <summary>
        /// Unlike SelectQuery, nothing here creates the list, so filter is null until assigned.
        /// </summary>
        private List<FilterNode> _filter;
        private string _sortField;
        private string _sortOrder;
        private string _totalRows;
        private string _totalPages;
        private string _requestedPage;
        private string _pageIndex;
        private string _pageSize;
        private object _postObect;

        public List<FilterNode> filter
        {
            get { return _filter; }
            set { _filter = value; }
        }
        public string sortField
        {
            get { return _sortField; }
            set { _sortField = value; }
        }
        /// <summary>
        /// sortField when it is a bare column name (letters, digits and underscores only), so it
        /// can go into ORDER BY as it is; fallback when it is empty or holds anything else.
        /// </summary>
        public string SortFieldOr(string fallback)
        {
            return string.IsNullOrEmpty(sortField) || !sortField.All(c => char.IsLetterOrDigit(c) || c == '_') ? fallback : sortField;
        }
        public string sortOrder
        {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }
        public string totalRows
        {
            get { return _totalRows; }
            set { _totalRows = value; }
        }
        public string totalPages
        {
            get { return _totalPages; }
            set { _totalPages = value; }
        }
        public string requestedPage
        {
            get { return _requestedPage; }
            set { _requestedPage = value; }
        }
        public string pageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }
        public string pageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }
        public object postObect
        {
            get { return _postObect; }
            set { _postObect = value; }
        }
    }
    /// <summary>
    /// RecordCount carries the total match count, which can exceed the number of items in Data when
    /// only one page is returned.
    /// </summary>
    public class PagingResult<T>
    {
        public IEnumerable<T> Data { get; set; }
        public int RecordCount { get; set; }
    }
    /// <summary>
    /// Used in combination with the SelectQuery modal in order to query
    /// the database with dynamic filters and orders.
    /// A SelectNode actually describes the columns that will be fetched 
    /// from the database's result.
    /// </summary>
    public class SelectNode
    {
        private string _name;
        private string _alias;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Alias
        {
            get { return _alias; }
            set { _alias = value; }
        }
        /// <summary>
        /// A SelectNode actually describes the columns that will be fetched 
        /// from the database's result.
        /// </summary>
        public SelectNode(string Name = "", string Alias = "")
        {
            // Null arguments are stored as they are; only omitted arguments become empty strings.
            _name = Name;
            _alias = Alias;
        }
    }
}
