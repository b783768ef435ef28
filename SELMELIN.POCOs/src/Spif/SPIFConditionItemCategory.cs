using Binarytree.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// SPIF Condition Item Category POCO/DTO 
    /// </summary>
    /// <remarks>
    /// Created on March 14 2017 11:55:00 AM
    /// </remarks>
    public class SPIFConditionItemCategory
    {
        /// <summary>
        /// Gets or sets Table Id.
        /// </summary>
        [PrimaryKey]
        public int table_id { get; set; }
        /// <summary>
        /// Gets or sets Spif Id.
        /// </summary>
        public int spif_id { get; set; }
        /// <summary>
        /// Gets or sets Spif Condition Id.
        /// </summary>
        public int spif_condition_id { get; set; }
        /// <summary>
        /// Gets or sets Category Id.
        /// </summary>
        public int category_id { get; set; }
        /// <summary>
        /// Gets or sets Category Code.
        /// </summary>
        public string category_code { get; set; }
        /// <summary>
        /// Gets or sets Is Excluded.
        /// </summary>
        public int is_excluded { get; set; }
        /// <summary>
        /// Gets or sets Create Date.
        /// </summary>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Gets or sets Create User.
        /// </summary>
        public int create_user { get; set; }
        /// <summary>
        /// Gets or sets Last Update.
        /// </summary>
        public DateTime last_update { get; set; }
        /// <summary>
        /// Gets or sets Last User.
        /// </summary>
        public int last_user { get; set; }

        /// <summary>
        /// Parameterless constructor so the mapper can build the object when it loads rows.
        /// </summary>
        public SPIFConditionItemCategory()
        {
        }

        /// <summary>
        /// Builds an unsaved row: table_id and the dates are left at their defaults, and personID
        /// defaults to 0 when no user is given.
        /// </summary>
        public SPIFConditionItemCategory(int spifID, int condID, int catID, string catCode,  int isExcluded, int personID = 0)
        {
            spif_id = spifID;
            spif_condition_id = condID;
            category_id = catID;
            category_code = catCode;
            is_excluded = isExcluded;

            // The same person is recorded as both creator and last editor of a new row.
            create_user = last_user = personID;
        }
    }

    /// <summary>
    /// SPIF Condition Item Category Mapper 
    /// </summary>
    /// <remarks>
    /// Created on March 14 2017 11:55:00 AM
    /// </remarks>
    public class SPIFConditionItemCategoryMap : EntityMap<SPIFConditionItemCategory>
    {
        /// <summary>
        /// This table has no company_id column, unlike most other SPIF tables.
        /// </summary>
        public SPIFConditionItemCategoryMap()
        {
            // Holds both included and excluded categories for a condition; is_excluded tells them
            // apart.
            EntityName = "spif_condition_item_category";

            // table_id is read-only and is never written on save.
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.category_id).Column("category_id");
            Map(f => f.category_code).Column("category_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            
            AutoMap();
        }
    }
}
