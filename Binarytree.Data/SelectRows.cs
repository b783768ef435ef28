using System.Collections.Generic;
using System.Linq;

namespace Binarytree.Data
{
    /// <summary>
    /// The rows of a select without single: a List&lt;T&gt; that the callers who read one row
    /// take as its first row (null when none).
    /// </summary>
    public class SelectRows<T> : List<T>
    {
        public SelectRows(IEnumerable<T> rows) : base(rows)
        {
        }

        /// <summary>
        /// The grid folder the rows were read for, which the caller sets (SearchSPIFunds).
        /// </summary>
        public int Folder { get; set; }

        public static implicit operator T(SelectRows<T> rows)
        {
            return rows.FirstOrDefault();
        }
    }
}
