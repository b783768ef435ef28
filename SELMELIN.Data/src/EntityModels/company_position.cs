/*
 * Defines one position under a company, with a code, a description, comments and a bool active
 * flag.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_position
    {
        public int position_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
    }
}
