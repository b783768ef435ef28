using Binarytree.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// SPIF Condition Item Subcategory POCO/DTO 
    /// </summary>
    /// <remarks>
    /// Created on March 14 2017 11:55:00 AM
    /// </remarks>
    public class SPIFConditionItemSubcategory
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
        /// Gets or sets Subcategory Id.
        /// </summary>
        public int subcategory_id { get; set; }
        /// <summary>
        /// Gets or sets Subcategory Code.
        /// </summary>
        public string subcategory_code { get; set; }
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
        /// Parameterless constructor for loading.
        /// </summary>
        public SPIFConditionItemSubcategory()
        {
        }

        /// <summary>
        /// Builds an unsaved subcategory row; the id and code hold a subcategory, not a category,
        /// and table_id and the dates stay at their defaults.
        /// </summary>
        public SPIFConditionItemSubcategory(int spifID, int condID, int subcatID, string subcatCode, int isExcluded,int personID = 0)
        {
            spif_id = spifID;
            spif_condition_id = condID;
            subcategory_id = subcatID;
            subcategory_code = subcatCode;
            is_excluded = isExcluded;

            // New rows get the same creator and last editor, 0 by default.
            create_user = last_user = personID;
        }
    }
}
