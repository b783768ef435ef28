/*
 * Pairs a certification id with a company id and holds nothing else.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_certification
    {
        public int certification_id { get; set; }
        public int company_id { get; set; }
    }
}
