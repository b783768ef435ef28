/*
 * Defines a scorecard category record and, in the same file, its map to scn_category_management.
 * The record holds title, description, color, order_no, comment, audit fields, company_id and
 * is_deleted. Unlike the SPIF entities, it does not implement IObjectWithState and has no State
 * property.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json.Schema;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;





namespace SELMELIN.POCOs.ScorecardsNew
{
   public class CategoryManagement
    {
        [PrimaryKey]
        public int id { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        /// <summary>
        /// color is free text; nothing here restricts its format.
        /// </summary>
        public string color { get; set; }

        public int order_no { get; set; }

        public string comment { get; set; }
        public int create_user { get; set; }

        public int last_user { get; set; }

        public DateTime create_date { get; set; }

        public DateTime last_update { get; set; }

        public int company_id { get; set; }


        public bool is_deleted { get; set; }
    }
    public class CategoryManagementMap : EntityMap<CategoryManagement>
    {
        public CategoryManagementMap()
        {
            EntityName = "scn_category_management";

            Map(f => f.id).Column("id").Key().ReadOnly().OrderBy(0);
            // Each property is bound to a column spelled the same way, and these names are literal
            // strings. Renaming a property therefore leaves its column binding as written here.
            Map(f => f.title).Column("title");
            Map(f => f.description).Column("description");
            Map(f => f.color).Column("color");
            Map(f => f.order_no).Column("order_no");
            Map(f => f.comment).Column("comment");           
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_deleted).Column("is_deleted");


            AutoMap();
        }
    }
}
