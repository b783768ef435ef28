/*
 * Places a supplier id in a group under a company and holds nothing else.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_supplier
    {
        public int group_id { get; set; }
        public int company_id { get; set; }
        public int supplier_id { get; set; }
    }
}
