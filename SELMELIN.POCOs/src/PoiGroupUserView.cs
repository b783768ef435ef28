/*
 * Carries one row linking a person to a POI group with that person's username, names, email,
 * phone, company and deleted flag; PoiGroupUserViewMap fills person_id from the user_id column.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System.Data.Common;
using System.Linq.Expressions;

namespace SELMELIN.POCOs
{
    public class PoiGroupUserView
    {
		public int company_group_poi_user { get; set; }
		public int person_id { get; set; }
		public int company_group_poi { get; set; }
		public string username { get; set; }
		public string first_name { get; set; }
		public string last_name { get; set; }
		public string email { get; set; }
		public string phone { get; set; }
		public int company_id { get; set; }
        public bool is_deleted { get; set; }
    }
}
