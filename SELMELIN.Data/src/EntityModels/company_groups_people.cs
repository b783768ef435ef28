/*
 * Links a person id to a group id within a company; the company field is named company, not
 * company_id.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_groups_people
    {
        public int company { get; set; }
        public int group_id { get; set; }
        public int person_id { get; set; }
    }
}
