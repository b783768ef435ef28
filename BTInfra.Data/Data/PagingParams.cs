using System.Collections.Generic;
using System.Linq;

namespace BTInfra.Data
{
    /// <summary>
    /// One page of a list: pageIndex counts from 1, a pageSize of 0 or less means no paging.
    /// orderByClause, when set, is used as the whole ORDER BY text instead of the columns.
    /// </summary>
    public class PagingParams
    {
        public int pageIndex { get; set; }
        public int pageSize { get; set; }
        public bool orderByDesc { get; set; }
        public string orderByClause { get; set; }

        public virtual IEnumerable<string> OrderByColumnNames()
        {
            return Enumerable.Empty<string>();
        }
    }

    public class PagingParams<T> : PagingParams
    {
        public List<T> orderByColumns { get; set; } = new List<T>();

        public override IEnumerable<string> OrderByColumnNames()
        {
            return orderByColumns == null ? base.OrderByColumnNames() : orderByColumns.Select(c => c.ToString());
        }
    }
}
