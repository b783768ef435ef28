using Binarytree.Data.Mapping;
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// Scorecard Sales Condition Details POCO/DTO
    /// </summary>
    /// <remarks>
    /// Created on March 23 2017 09:54:00 AM
    /// </remarks>
    [Serializable]
    public class SalesConditionDetails
    {
        /// <summary>
        /// Gets or sets Spif Id.
        /// </summary>
        public int spif_id { get; set; }
        /// <summary>
        /// Gets or sets Spif Condition Id.
        /// </summary>
        public int spif_condition_id { get; set; }
        /// <summary>
        /// Gets or sets Condition Validation Type.
        /// </summary>
        public int condition_validation_type { get; set; }
        /// <summary>
        /// Gets or sets Quantity Limit From.
        /// </summary>
        public decimal quantity_limit_from { get; set; }
        /// <summary>
        /// Gets or sets Quantity Limit To.
        /// </summary>
        public decimal quantity_limit_to { get; set; }
        /// <summary>
        /// Gets or sets Unit Type.
        /// </summary>
        public int unit_type { get; set; }
        /// <summary>
        /// Gets or sets Exclusion Type.
        /// </summary>
        public int exclusion_type { get; set; }
        /// <summary>
        /// Gets or sets the bundling type.
        /// </summary>
        public int bundling_type { get; set; }
        // ~~~ SPIF CONDITION INCLUDED ITEMS DETAILS ~~~ //
        /// <summary>
        /// Gets or sets Included Items.
        /// </summary>
        public List<ConditionItemDTO> includedItems { get; set; }
        /// <summary>
        /// Gets or sets Excluded Items.
        /// </summary>
        public List<ConditionItemDTO> excludedItems { get; set; }
        /// <summary>
        /// Gets or sets Items To Include.
        /// </summary>
        public List<ConditionItemDTO> itemsToInclude { get; set; }
        /// <summary>
        /// Gets or sets Items To Exclude.
        /// </summary>
        public List<ConditionItemDTO> itemsToExclude { get; set; }

        // ~~~ SPIF EXCLUDE SALES TABLES ~~~ //
        /// <summary>
        /// Gets or sets the values for the include box for exclude sales
        /// </summary>
        public List<ConditionItemDTO> exclude_sales_includedItems { get; set; }
        /// <summary>
        /// Gets or sets the values for the exclude box for exclude sales
        /// </summary>
        public List<ConditionItemDTO> exclude_sales_excludedItems { get; set; }
        /// <summary>
        /// Gets or sets the values for the include items for exclude sales
        /// </summary>
        public List<ConditionItemDTO> exclude_sales_itemsToInclude { get; set; }
        /// <summary>
        /// Gets or sets the values for the exclude items for exclude sales
        /// </summary>
        public List<ConditionItemDTO> exclude_sales_itemsToExclude { get; set; }

        // ~~~ SPIF BUNDLING SALES TABLES ~~~ //
        /// <summary>
        /// Gets or sets the values for the include box for bundling sales
        /// </summary>
        public List<ConditionItemDTO> bundle_includedItems { get; set; }
        /// <summary>
        /// Gets or sets the values for the exclude box for bundling sales
        /// </summary>
        public List<ConditionItemDTO> bundle_excludedItems { get; set; }
        /// <summary>
        /// Gets or sets the values for the include items for bundling sales
        /// </summary>
        public List<ConditionItemDTO> bundle_itemsToInclude { get; set; }
        /// <summary>
        /// Gets or sets the values for the exclude items for bundling sales
        /// </summary>
        public List<ConditionItemDTO> bundle_itemsToExclude { get; set; }

        /// <summary>
        /// Gets or sets the values to remove from included box for bundles
        /// </summary>
        public List<ConditionItemDTO> includedToRemove { get; set; }
        /// <summary>
        /// Gets or sets the values to remove from the excluded box for bundles
        /// </summary>
        public List<ConditionItemDTO> excludedToRemove { get; set; }

        /// <summary>
        /// Selections made by the user
        /// </summary>
        public List<ConditionItemDTO> basicSalesSelections { get; set; }



        /// <summary>
        /// Gets or sets the exclusion level, shows where the excluded table is going to look for excluded sales
        /// </summary>
        public int excludedExclusionLevel { get; set; }
        /// <summary>
        /// Gets or sets the percent of sales that are exempt but do not void the reward
        /// </summary>
        public decimal excludedAllowedPct { get; set; }
    }

    /// <summary>
    /// Scorecard Sales Condition Details Mapper
    /// </summary>
    /// <remarks>
    /// Created on March 23 2017 09:54:00 AM
    /// </remarks>
    public class SalesConditionDetailsMap : EntityMap<SalesConditionDetails>
    {
        /// <summary>
        /// Only the scalar condition fields are stored here; every item list and the exclusion
        /// settings are ignored, so they must be loaded and saved by separate code.
        /// </summary>
        public SalesConditionDetailsMap()
        {
            // This table is keyed by spif_condition_id, not spif_id, so one SPIF can own several
            // condition rows.
            EntityName = "spif_condition";

            // Read-only key, so saving never writes spif_condition_id.
            Map(f => f.spif_condition_id).Column("spif_condition_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.condition_validation_type).Column("condition_validation_type");
            Map(f => f.quantity_limit_from).Column("quantity_limit_from");
            Map(f => f.quantity_limit_to).Column("quantity_limit_to");
            Map(f => f.unit_type).Column("unit_type");
            Map(f => f.exclusion_type).Column("exclusion_type");
            Map(f => f.bundling_type).Column("bundling_type");
            // The included and excluded item lists for the plain condition are not columns and are
            // dropped on save.
            Map(f => f.includedItems).Ignore();
            Map(f => f.excludedItems).Ignore();
            Map(f => f.itemsToInclude).Ignore();
            Map(f => f.itemsToExclude).Ignore();

            // ~~~ SPIF CONDITION EXCLUDED SALES ~~~ //
            Map(f => f.exclude_sales_includedItems).Ignore();
            // The exclude-sales boxes are held in memory only; the mapper never persists them.
            Map(f => f.exclude_sales_excludedItems).Ignore();
            Map(f => f.exclude_sales_itemsToInclude).Ignore();
            Map(f => f.exclude_sales_itemsToExclude).Ignore();

            // ~~~ SPIF CONDITION BUNDLED SALES ~~~ //
            Map(f => f.bundle_includedItems).Ignore();
            // The bundle boxes are also in-memory only, just like the exclude-sales ones.
            Map(f => f.bundle_excludedItems).Ignore();
            Map(f => f.bundle_itemsToInclude).Ignore();
            Map(f => f.bundle_itemsToExclude).Ignore();

            Map(f => f.basicSalesSelections).Ignore();

            // Removal lists only carry pending deletions and are never columns.
            Map(f => f.includedToRemove).Ignore();
            Map(f => f.excludedToRemove).Ignore();

            // The allowed percent and the exclusion level are ignored here, so a save through this
            // map loses any change made to them.
            Map(f => f.excludedAllowedPct).Ignore();
            // This map has no AutoMap call, unlike the other maps, so only the properties named
            // above are mapped.
            Map(f => f.excludedExclusionLevel).Ignore();
        }
    }
}
