/*
 * Row classes and table mappings for what a SPIF condition is tied to: single items,
 * subcategories, groups and brands, each in a plain, bundle and exclude form. Every row class has
 * the same shape: a spif id, a condition id, a target id and code, an integer is_excluded flag,
 * and create and update audit stamps. Each map class names one table and binds every property to a
 * column of the same name, then calls AutoMap. The constructors fill the foreign keys and the
 * audit user ids but never table_id, which each map marks as key and read-only. Only the two
 * single-item classes build from a ConditionItemDTO and stamp times.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// Binds SPIFConditionItemSubcategory to spif_condition_item_subcategory. The column list
    /// repeats the ones in the bundle and exclude maps below, and each map keeps its own copy, so a
    /// column change has to be made in every one of them.
    /// </summary>
    public class SPIFConditionItemSubcategoryMap : EntityMap<SPIFConditionItemSubcategory>
    {
        public SPIFConditionItemSubcategoryMap()
        {
            EntityName = "spif_condition_item_subcategory";
            // table_id is bound as the key and flagged read-only. No constructor in this file
            // assigns it, so a newly built object holds 0 here.
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.subcategory_id).Column("subcategory_id");
            Map(f => f.subcategory_code).Column("subcategory_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            // AutoMap is the last call in every map here, after all the explicit column bindings.
            AutoMap();
        }
    }
    
    /// <summary>
    /// Subcategory link row stored in the bundle table. It has the same fields as
    /// SPIFConditionItemSubcategoryExclude, and the two differ only in the table their maps name.
    /// </summary>
    public class SPIFConditionItemSubcategoryBundle
    {
        [PrimaryKey]
        public Int32 table_id { get; set; }
        public Int32 spif_id { get; set; }
        public Int32 spif_condition_id { get; set; }
        public Int32 subcategory_id { get; set; }
        public String subcategory_code { get; set; }
        /// <summary>
        /// is_excluded is an Int32, not a bool, and the constructors copy whatever integer they are
        /// given without any range check.
        /// </summary>
        public Int32 is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public SPIFConditionItemSubcategoryBundle() { }
        /// <summary>
        /// Sets the link keys, the code, the flag and both user ids. Nothing here assigns table_id,
        /// create_date or last_update, so they stay at 0 and default(DateTime).
        /// </summary>
        public SPIFConditionItemSubcategoryBundle(Int32 spifID, Int32 condID, Int32 subcatID, String subcatCode, Int32 isExcluded
            , Int32 personID = 0
        ) {
            spif_id = spifID;
            spif_condition_id = condID;
            subcategory_id = subcatID;
            subcategory_code = subcatCode;
            is_excluded = isExcluded;
            // One person id fills both audit columns, so a new row reads as created and last
            // changed by the same user. If personID is omitted, both columns are 0.
            create_user = last_user = personID;
        }

    }
    
    /// <summary>
    /// Binds the subcategory bundle row to spif_condition_item_subcategory_bundle, giving each
    /// property a column with its own name.
    /// </summary>
    public class SPIFConditionItemSubcategoryBundleMap : EntityMap<SPIFConditionItemSubcategoryBundle>

    {
        public SPIFConditionItemSubcategoryBundleMap()

        {
            EntityName = "spif_condition_item_subcategory_bundle";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.subcategory_id).Column("subcategory_id");
            Map(f => f.subcategory_code).Column("subcategory_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }
    
    /// <summary>
    /// Exclude form of the subcategory link. It still has its own is_excluded field, which is set
    /// from the constructor argument rather than fixed by the class.
    /// </summary>
    public class SPIFConditionItemSubcategoryExclude
    {
        [PrimaryKey]
        public Int32 table_id { get; set; }
        public Int32 spif_id { get; set; }
        public Int32 spif_condition_id { get; set; }
        public Int32 subcategory_id { get; set; }
        public String subcategory_code { get; set; }
        public Int32 is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public SPIFConditionItemSubcategoryExclude() { }
        /// <summary>
        /// Fills the same fields as the bundle constructor. For example, (5, 12, 40, "SC40", 1, 7)
        /// gives spif_id 5, spif_condition_id 12, subcategory_id 40, subcategory_code "SC40",
        /// is_excluded 1, create_user and last_user 7, and table_id 0.
        /// </summary>
        public SPIFConditionItemSubcategoryExclude(Int32 spifID, Int32 condID, Int32 subcatID, String subcatCode, Int32 isExcluded
            , Int32 personID = 0
        ) {
            spif_id = spifID;
            spif_condition_id = condID;
            subcategory_id = subcatID;
            subcategory_code = subcatCode;
            is_excluded = isExcluded;
            create_user = last_user = personID;
        }
    }
    
    /// <summary>
    /// Points the subcategory exclude row at spif_condition_item_subcategory_exclude, using the
    /// same column set as the other two subcategory maps.
    /// </summary>
    public class SPIFConditionItemSubcategoryExcludeMap : EntityMap<SPIFConditionItemSubcategoryExclude>

    {
        public SPIFConditionItemSubcategoryExcludeMap() {

            EntityName = "spif_condition_item_subcategory_exclude";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.subcategory_id).Column("subcategory_id");
            Map(f => f.subcategory_code).Column("subcategory_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }
    
    /// <summary>
    /// Group link row, laid out like the subcategory rows but with group_id and group_code in place
    /// of the subcategory id and code.
    /// </summary>
    public class SPIFConditionItemGroup
    {
        [PrimaryKey]
        public Int32 table_id { get; set; }
        public Int32 spif_id { get; set; }
        public Int32 spif_condition_id { get; set; }
        public Int32 group_id { get; set; }
        public String group_code { get; set; }
        public Int32 is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public SPIFConditionItemGroup() { }
        /// <summary>
        /// The arguments are spif id, condition id, group id, group code, flag, and then the
        /// optional person id. As in the subcategory constructors, both date stamps are left unset.
        /// </summary>
        public SPIFConditionItemGroup(Int32 spifID, Int32 condID, Int32 groupID, String groupCode, Int32 isExcluded
            , Int32 personID = 0
        ) {
            spif_id = spifID;
            spif_condition_id = condID;
            group_id = groupID;
            group_code = groupCode;
            is_excluded = isExcluded;
            create_user = last_user = personID;
        }
    }
    
    /// <summary>
    /// Binds the plain group row to spif_condition_item_group.
    /// </summary>
    public class SPIFConditionItemGroupMap : EntityMap<SPIFConditionItemGroup>

    {
        public SPIFConditionItemGroupMap() {

            EntityName = "spif_condition_item_group";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.group_id).Column("group_id");
            Map(f => f.group_code).Column("group_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }
    
    /// <summary>
    /// Group bundle row, with the same fields as SPIFConditionItemGroup. Only its map differs,
    /// sending it to the bundle table.
    /// </summary>
    public class SPIFConditionItemGroupBundle
    {
        [PrimaryKey]
        public Int32 table_id { get; set; }
        public Int32 spif_id { get; set; }
        public Int32 spif_condition_id { get; set; }
        public Int32 group_id { get; set; }
        public String group_code { get; set; }
        public Int32 is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public SPIFConditionItemGroupBundle() { }
        /// <summary>
        /// Same assignments as the plain group constructor. With personID left out, both
        /// create_user and last_user end up 0.
        /// </summary>
        public SPIFConditionItemGroupBundle(Int32 spifID, Int32 condID, Int32 groupID, String groupCode, Int32 isExcluded
            , Int32 personID = 0
        ) {
            spif_id = spifID;
            spif_condition_id = condID;
            group_id = groupID;
            group_code = groupCode;
            is_excluded = isExcluded;
            create_user = last_user = personID;
        }
    }
    
    /// <summary>
    /// Binds the group bundle row to spif_condition_item_group_bundle, using the same column names
    /// as the plain group map.
    /// </summary>
    public class SPIFConditionItemGroupBundleMap : EntityMap<SPIFConditionItemGroupBundle>

    {
        public SPIFConditionItemGroupBundleMap() {

            EntityName = "spif_condition_item_group_bundle";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.group_id).Column("group_id");
            Map(f => f.group_code).Column("group_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }
    
    /// <summary>
    /// Group exclude row. Its is_excluded value comes from the caller like the other group forms;
    /// the class does not force it.
    /// </summary>
    public class SPIFConditionItemGroupExclude
    {
        [PrimaryKey]
        public Int32 table_id { get; set; }
        public Int32 spif_id { get; set; }
        public Int32 spif_condition_id { get; set; }
        public Int32 group_id { get; set; }
        public String group_code { get; set; }
        public Int32 is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public SPIFConditionItemGroupExclude() { }
        /// <summary>
        /// Copies the five link arguments and the person id. table_id and both date stamps are left
        /// for the caller to set.
        /// </summary>
        public SPIFConditionItemGroupExclude(Int32 spifID, Int32 condID, Int32 groupID, String groupCode, Int32 isExcluded
            , Int32 personID = 0
        ) {
            spif_id = spifID;
            spif_condition_id = condID;
            group_id = groupID;
            group_code = groupCode;
            is_excluded = isExcluded;
            create_user = last_user = personID;
        }
    }
    
    /// <summary>
    /// Binds the group exclude row to spif_condition_item_group_exclude.
    /// </summary>
    public class SPIFConditionItemGroupExcludeMap : EntityMap<SPIFConditionItemGroupExclude>

    {
        public SPIFConditionItemGroupExcludeMap() {

            EntityName = "spif_condition_item_group_exclude";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.group_id).Column("group_id");
            Map(f => f.group_code).Column("group_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }
    
    /// <summary>
    /// Brand link row, carrying brand_id and brand_code alongside the shared spif, condition, flag
    /// and audit fields.
    /// </summary>
    public class SPIFConditionItemBrand
    {
        [PrimaryKey]
        public Int32 table_id { get; set; }
        public Int32 spif_id { get; set; }
        public Int32 spif_condition_id { get; set; }
        public Int32 brand_id { get; set; }
        public String brand_code { get; set; }
        public Int32 is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public SPIFConditionItemBrand() { }
        /// <summary>
        /// Same pattern as the group and subcategory constructors: brand id and code sit in the
        /// third and fourth positions, and personID defaults to 0 and fills both user columns.
        /// </summary>
        public SPIFConditionItemBrand(Int32 spifID, Int32 condID, Int32 brandID, String brandCode, Int32 isExcluded
            , Int32 personID = 0
        ) {
            spif_id = spifID;
            spif_condition_id = condID;
            brand_id = brandID;
            brand_code = brandCode;
            is_excluded = isExcluded;
            create_user = last_user = personID;
        }
    }
    
    /// <summary>
    /// Binds the plain brand row to spif_condition_item_brand.
    /// </summary>
    public class SPIFConditionItemBrandMap : EntityMap<SPIFConditionItemBrand>

    {
        public SPIFConditionItemBrandMap() {

            EntityName = "spif_condition_item_brand";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.brand_id).Column("brand_id");
            Map(f => f.brand_code).Column("brand_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }
    
    /// <summary>
    /// Brand bundle row, with the same fields as SPIFConditionItemBrand. Its map stores it in the
    /// bundle table.
    /// </summary>
    public class SPIFConditionItemBrandBundle
    {
        [PrimaryKey]
        public Int32 table_id { get; set; }
        public Int32 spif_id { get; set; }
        public Int32 spif_condition_id { get; set; }
        public Int32 brand_id { get; set; }
        public String brand_code { get; set; }
        public Int32 is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public SPIFConditionItemBrandBundle() { }
        /// <summary>
        /// Sets the keys, the code, the flag and the users. Like every link-row constructor in this
        /// file, it leaves the dates at default(DateTime).
        /// </summary>
        public SPIFConditionItemBrandBundle(Int32 spifID, Int32 condID, Int32 brandID, String brandCode, Int32 isExcluded
            , Int32 personID = 0
        ) {
            spif_id = spifID;
            spif_condition_id = condID;
            brand_id = brandID;
            brand_code = brandCode;
            is_excluded = isExcluded;
            create_user = last_user = personID;
        }
    }
    
    /// <summary>
    /// Binds the brand bundle row to spif_condition_item_brand_bundle.
    /// </summary>
    public class SPIFConditionItemBrandBundleMap : EntityMap<SPIFConditionItemBrandBundle>

    {
        public SPIFConditionItemBrandBundleMap() {

            EntityName = "spif_condition_item_brand_bundle";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.brand_id).Column("brand_id");
            Map(f => f.brand_code).Column("brand_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }
    
    /// <summary>
    /// Brand exclude row. It keeps a settable is_excluded field like the plain and bundle brand
    /// forms.
    /// </summary>
    public class SPIFConditionItemBrandExclude
    {
        [PrimaryKey]
        public Int32 table_id { get; set; }
        public Int32 spif_id { get; set; }
        public Int32 spif_condition_id { get; set; }
        public Int32 brand_id { get; set; }
        public String brand_code { get; set; }
        public Int32 is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public SPIFConditionItemBrandExclude() { }
        /// <summary>
        /// Fills the same fields as the other brand constructors. For example, (5, 12, 9, "B9", 0)
        /// gives brand_id 9, brand_code "B9", is_excluded 0, and 0 for both user ids.
        /// </summary>
        public SPIFConditionItemBrandExclude(Int32 spifID, Int32 condID, Int32 brandID, String brandCode, Int32 isExcluded
            , Int32 personID = 0
        ) {
            spif_id = spifID;
            spif_condition_id = condID;
            brand_id = brandID;
            brand_code = brandCode;
            is_excluded = isExcluded;
            create_user = last_user = personID;
        }
    }
    
    /// <summary>
    /// Binds the brand exclude row to spif_condition_item_brand_exclude, the last of the nine
    /// link-table maps.
    /// </summary>
    public class SPIFConditionItemBrandExcludeMap : EntityMap<SPIFConditionItemBrandExclude>

    {
        public SPIFConditionItemBrandExcludeMap() {

            EntityName = "spif_condition_item_brand_exclude";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.brand_id).Column("brand_id");
            Map(f => f.brand_code).Column("brand_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");

            AutoMap();
        }
    }

    /// <summary>
    /// Single-item link row, and the only class here with Excel reporting attributes. item_code is
    /// the one ExcelReportColumn, headed "Item Code" at position 0, and every other property is
    /// tagged ExcelReportIgnore.
    /// </summary>
    public class SPIFConditionItem
    {
        [PrimaryKey]
        [SELMELIN.Utilities.Reporting.ExcelReportIgnore]
        public Int32 table_id { get; set; }
        [SELMELIN.Utilities.Reporting.ExcelReportIgnore]
        public Int32 spif_id { get; set; }
        [SELMELIN.Utilities.Reporting.ExcelReportIgnore]
        public Int32 spif_condition_id { get; set; }
        [SELMELIN.Utilities.Reporting.ExcelReportIgnore]
        public Int32 item_id { get; set; }
        [SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName = "Item Code", position = 0)]
        public String item_code { get; set; }
        [SELMELIN.Utilities.Reporting.ExcelReportIgnore]
        public Int32 is_excluded { get; set; }
        [SELMELIN.Utilities.Reporting.ExcelReportIgnore]
        public DateTime create_date { get; set; }
        [SELMELIN.Utilities.Reporting.ExcelReportIgnore]
        public Int32 create_user { get; set; }
        [SELMELIN.Utilities.Reporting.ExcelReportIgnore]
        public DateTime last_update { get; set; }
        [SELMELIN.Utilities.Reporting.ExcelReportIgnore]
        public Int32 last_user { get; set; }
        public SPIFConditionItem() { }

        /// <summary>
        /// Builds a row from a ConditionItemDTO: the condition id, item id and code come from the
        /// DTO, while the spif id, flag and person are separate arguments. The argument order
        /// differs from the link-row constructors above, and personID is required here. A null item
        /// throws NullReferenceException at the first read of the DTO.
        /// </summary>
        public SPIFConditionItem(ConditionItemDTO item, Int32 personID, Int32 spifID, Int32 isExcluded)
        {
            spif_id = spifID;
            // The condition id is taken from the DTO rather than passed in, so a row always points
            // at the condition its DTO names.
            spif_condition_id = item.condition_id;
            item_id = item.id;
            item_code = item.code;
            is_excluded = isExcluded;
            // DateTime.Now is read once for each stamp, so create_date and last_update are both
            // local time and can differ by a few ticks.
            create_date = DateTime.Now;
            last_update = DateTime.Now;
            // The same person is recorded as creator and last updater, just as in the link-row
            // constructors.
            create_user = personID;
            last_user = personID;

        }
    }
    
    /// <summary>
    /// Data mapping class from SPIFConditionItem to spif_condition_item table.
    /// </summary>
    public class SPIFConditionItemMap : EntityMap<SPIFConditionItem>
    {
        /// <summary>
        /// Data mapping class from SPIFConditionItem to spif_condition_item table.
        /// </summary>
        public SPIFConditionItemMap()
        {
            // Binds SPIFConditionItem to spif_condition_item. The Excel attributes on the row
            // class play no part in these column bindings.
            EntityName = "spif_condition_item";
            Map(f => f.table_id).Column("table_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.spif_condition_id).Column("spif_condition_id");
            Map(f => f.item_id).Column("item_id");
            Map(f => f.item_code).Column("item_code");
            Map(f => f.is_excluded).Column("is_excluded");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            // As in the other maps, AutoMap follows the explicit bindings.
            AutoMap();
        }
    }
    
    /// <summary>
    /// Bundle form of the single-item row. It has the same fields as SPIFConditionItem but carries
    /// none of its Excel attributes.
    /// </summary>
    public class SPIFConditionItemBundle
    {
        [PrimaryKey]
        public Int32 table_id { get; set; }
        public Int32 spif_id { get; set; }
        public Int32 spif_condition_id { get; set; }
        public Int32 item_id { get; set; }
        public String item_code { get; set; }
        public Int32 is_excluded { get; set; }
        public DateTime create_date { get; set; }
        public Int32 create_user { get; set; }
        public DateTime last_update { get; set; }
        public Int32 last_user { get; set; }
        public SPIFConditionItemBundle() { }

        /// <summary>
        /// Fills the fields the same way as the SPIFConditionItem DTO constructor, including taking
        /// the condition id from the DTO and reading DateTime.Now separately for each stamp.
        /// </summary>
        public SPIFConditionItemBundle(ConditionItemDTO item, Int32 personID, Int32 spifID, Int32 isExcluded)
        {
            spif_id = spifID;
            // A null item throws NullReferenceException here, before any DTO field has been
            // copied.
            spif_condition_id = item.condition_id;
            item_id = item.id;
            item_code = item.code;
            is_excluded = isExcluded;
            create_date = DateTime.Now;
            last_update = DateTime.Now;
            create_user = personID;
            last_user = personID;

        }
    }
}
