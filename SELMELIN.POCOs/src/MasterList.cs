/*
 * Holds one master-list entry: a code and title with comments, creation and last-update stamps
 * each paired with a user id, and the owning company_id, with no [PrimaryKey] attribute.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.Data.Common;
using System.Linq.Expressions;

namespace SELMELIN.POCOs
{
    public class MasterList
    {
        public int id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string comments { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
    }
}
