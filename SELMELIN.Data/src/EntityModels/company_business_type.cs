/*
 * Pairs a company id with a business type id and holds nothing else.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_business_type
    {
        public int company_id { get; set; }
        public int business_type_id { get; set; }
    }
}
