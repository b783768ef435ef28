/*
 * Reads and edits the product selections tied to one SPIF condition. The read method unions group,
 * category, subcategory and brand codes from three families of condition tables (plain, _exclude,
 * _bundle) into tagged list items. The add and delete methods pick one of three item tables from
 * the DTO's type and match item codes without regard to case. Each method opens its own SQLExecute
 * from ConnectionHelpers, disposes it before returning, and shares no state with the others. On an
 * exception each logs through ErrorHandler and returns a failure value (null, -1 or false) instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public partial class SPIFundsManager
    {
        /// <summary>
        /// Returns every product group, category, subcategory and brand picked for the condition,
        /// with id and code read from the company product tables. The id and code come from rows
        /// whose code appears in the matching condition table. custom_int_id tells the caller where
        /// each row came from: 1–4 (group, category, subcategory, brand) from the plain tables, 5–8
        /// from the _exclude tables, 9–12 from the _bundle tables. It is negated when
        /// is_excluded=1. For example, a category listed in spif_condition_item_category_bundle
        /// with is_excluded=1 comes back as -10.
        /// </summary>
        public List<Generic_ListItem> GetSPIFConditionRelatedSelections(int condID, int spifID, int companyID)
        {
            try
            {
                // The placeholders are filled in this order: {0} is spifID, {1} is companyID and
                // {2} is condID, which differs from the parameter order. UNION drops identical
                // rows. A code that matches several product-table rows still yields one row per
                // matching id.
                string strSQL = string.Format(@"
            select id,description,custom_int_id
            from (
                    select group_id as id,code as description,1 as custom_int_id from company_product_group
                    where code in (select group_code from spif_condition_item_group where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2})
                    UNION
                    select category_id as id,code as description,2 as custom_int_id from company_product_category
                    where code in (select category_code from spif_condition_item_category where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select subcategory_id as id,code as description,3 as custom_int_id from company_product_subcategory
                    where code in (select subcategory_code from spif_condition_item_subcategory where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select brand_id as id, code as description,4 as custom_int_id from company_product_brand
                    where code in (select brand_code from spif_condition_item_brand where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select group_id as id,code as description,-1 as custom_int_id from company_product_group
                    where code in (select group_code from spif_condition_item_group where is_excluded=1 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2})
                    UNION
                    select category_id as id,code as description,-2 as custom_int_id from company_product_category
                    where code in (select category_code from spif_condition_item_category where is_excluded=1 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select subcategory_id as id,code as description,-3 as custom_int_id from company_product_subcategory
                    where code in (select subcategory_code from spif_condition_item_subcategory where is_excluded=1 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select brand_id as id,code as description,-4 as custom_int_id from company_product_brand
                    where code in (select brand_code from spif_condition_item_brand where is_excluded=1 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    		    ) as x
                    UNION
                    SELECT id,description,custom_int_id from (select group_id as id,code as description,5 as custom_int_id from company_product_group
                    where code in (select group_code from spif_condition_item_group_exclude where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2})
                    UNION
                    select category_id as id,code as description,6 as custom_int_id from company_product_category
                    where code in (select category_code from spif_condition_item_category_exclude where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select subcategory_id as id,code as description,7 as custom_int_id from company_product_subcategory
                    where code in (select subcategory_code from spif_condition_item_subcategory_exclude where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select brand_id as id,code as description,8 as custom_int_id from company_product_brand
                    where code in (select brand_code from spif_condition_item_brand_exclude where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select group_id as id,code as description,-5 as custom_int_id from company_product_group
                    where code in (select group_code from spif_condition_item_group_exclude where is_excluded=1 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select category_id as id,code as description,-6 as custom_int_id from company_product_category
                    where code in (select category_code from spif_condition_item_category_exclude where is_excluded=1 AND  spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select subcategory_id as id,code as description,-7 as custom_int_id from company_product_subcategory
                    where code in (select subcategory_code from spif_condition_item_subcategory_exclude where is_excluded=1 AND  spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select brand_id as id,code as description,-8 as custom_int_id from company_product_brand
                    where code in (select brand_code from spif_condition_item_brand_exclude where is_excluded=1 AND  spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    ) as y
                    UNION
                    SELECT id,description,custom_int_id
                    from (select group_id as id,code as description,9 as custom_int_id from company_product_group
                    where code in (select group_code from spif_condition_item_group_bundle where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2})
                    UNION
                    select category_id as id,code as description,10 as custom_int_id from company_product_category
                    where code in (select category_code from spif_condition_item_category_bundle where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select subcategory_id as id,code as description,11 as custom_int_id from company_product_subcategory
                    where code in (select subcategory_code from spif_condition_item_subcategory_bundle where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select brand_id as id,code as description,12 as custom_int_id from company_product_brand
                    where code in (select brand_code from spif_condition_item_brand_bundle where is_excluded=0 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select group_id as id,code as description,-9 as custom_int_id from company_product_group
                    where code in (select group_code from spif_condition_item_group_bundle where is_excluded=1 AND spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select category_id as id,code as description,-10 as custom_int_id from company_product_category
                    where code in (select category_code from spif_condition_item_category_bundle where is_excluded=1 AND  spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select subcategory_id as id,code as description,-11 as custom_int_id from company_product_subcategory
                    where code in (select subcategory_code from spif_condition_item_subcategory_bundle where is_excluded=1 AND  spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    UNION
                    select brand_id as id,code as description,-12 as custom_int_id from company_product_brand
                    where code in (select brand_code from spif_condition_item_brand_bundle where is_excluded=1 AND  spif_id = {0} AND company_id={1} AND spif_condition_id={2} )
                    ) as z;", spifID, companyID, condID);

                // The using block disposes the connection once the query returns or throws.
                using (Binarytree.Data.SQLExecute db = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return db.Query<Generic_ListItem>(strSQL);
                }
            }
            catch (Exception ex)
            {
                // Logs the message with the spif and company ids, then returns null. Callers must
                // treat null as failure, separate from a list with no items.
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetSPIFIncludedGroups", "SpifID: " + spifID + " | CompanyID:" + companyID);

                return null;
            }
        }

        /// <summary>
        /// Adds one item code to a condition and returns a status code. 0 means it was inserted and
        /// 1 means the code was already present, so nothing was written. -1 means an unknown type,
        /// an insert that returned null, or an exception.
        /// </summary>
        public int AddConditionItem(ConditionItemDTO item, int spifID, int personID)
        {
            try
            {
                // The variable is dynamic because each branch builds a different POCO type. Each
                // branch then passes it to the typed Insert for that class.
                dynamic conditionItem;
                using (Binarytree.Data.SQLExecute db = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // item.type decides the target table. Item goes to spif_condition_item,
                    // BundleItem to spif_condition_item_bundle and ExcludeItem to
                    // spif_condition_item_exclude.
                    if (item.type == (int)Enums.ConditionItemType.Item)
                    {
                        // The POCO is built from the DTO plus the acting person, the spif and the
                        // DTO's own is_excluded flag.
                        conditionItem = new POCOs.Spif.SPIFConditionItem(item, personID, spifID, item.is_excluded);

                        // Duplicate check scoped to spif and condition, comparing lower-cased
                        // codes, so "ABC" and "abc" count as the same item. Single quotes are
                        // doubled so the code stays inside the SQL literal: O'Neil becomes
                        // O''Neil. First() reads the one count row.
                        if (db.Query<int>(string.Format(@"select count(*) from spif_condition_item where spif_id={0} AND spif_condition_id={1} AND lower(item_code)=lower('{2}');", spifID, item.condition_id, item.code.Replace("'", "''"))).First() == 0)
                        {
                            // A non-null result from Insert counts as success (0). A null result
                            // maps to -1.
                            return (db.Insert<POCOs.Spif.SPIFConditionItem>(conditionItem) != null) ? 0 : -1;
                        }
                        else
                        {
                            // The code already exists for this spif and condition, so the method
                            // returns 1 without inserting.
                            return 1;
                        }
                    }
                    else if (item.type == (int)Enums.ConditionItemType.BundleItem)
                    {
                        // Bundle branch: same duplicate check and return codes as the plain
                        // branch, against spif_condition_item_bundle.
                        conditionItem = new POCOs.Spif.SPIFConditionItemBundle(item, personID, spifID, item.is_excluded);

                        if (db.Query<int>(string.Format(@"select count(*) from spif_condition_item_bundle where spif_id={0} AND spif_condition_id={1} AND lower(item_code)=lower('{2}');", spifID, item.condition_id, item.code.Replace("'", "''"))).First() == 0)
                        {
                            return (db.Insert<POCOs.Spif.SPIFConditionItemBundle>(conditionItem) != null) ? 0 : -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else if (item.type == (int)Enums.ConditionItemType.ExcludeItem)
                    {
                        // Exclude branch: same duplicate check and return codes, against
                        // spif_condition_item_exclude.
                        conditionItem = new POCOs.Spif.SPIFConditionItemExclude(item, personID, spifID, item.is_excluded);

                        if (db.Query<int>(string.Format(@"select count(*) from spif_condition_item_exclude where spif_id={0} AND spif_condition_id={1} AND lower(item_code)=lower('{2}');", spifID, item.condition_id, item.code.Replace("'", "''"))).First() == 0)
                        {
                            return (db.Insert<POCOs.Spif.SPIFConditionItemExclude>(conditionItem) != null) ? 0 : -1;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        // Any other type value returns -1 without running a query, so callers
                        // cannot tell it apart from a failed insert.
                        return -1;
                    }
                }

            }   
            catch (Exception ex)
            {
                // Logs the item code and type, then returns -1, the same value used for other
                // failures.
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:AddExcludedItem", "Item Code: " + item.code + " | intType: " + item.type.ToString());

                return -1;
            }
        }

        /// <summary>
        /// Removes an item code from a condition, using the same type-to-table routing as
        /// AddConditionItem. The code is matched case-insensitively within the spif and condition.
        /// It returns true when the query call returns a non-null result, and the number of rows
        /// deleted is not read.
        /// </summary>
        public bool DeleteConditionItem(ConditionItemDTO item, int spifID, int personID)
        {
            try
            {
                // One template serves all three tables. {0} takes the table name chosen below, {1}
                // the spif id, {2} the condition id and {3} the escaped item code.
                var strSQL = @"DELETE FROM {0} WHERE spif_id={1} AND spif_condition_id={2} AND lower(item_code)=lower('{3}');";
                // Quotes are doubled once here and the result is reused by whichever branch runs.
                var itemCode = item.code.Replace("'", "''");
                using (Binarytree.Data.SQLExecute db = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    if (item.type == (int)Enums.ConditionItemType.Item)
                    {
                        // Deletes from spif_condition_item, the table the add method uses for
                        // Item.
                        return (db.Query<int>(string.Format(strSQL, "spif_condition_item", spifID, item.condition_id, itemCode)) != null);
                    }
                    else if (item.type == (int)Enums.ConditionItemType.BundleItem)
                    {
                        // Deletes from spif_condition_item_bundle, matching the add method's
                        // BundleItem branch.
                        return (db.Query<int>(string.Format(strSQL, "spif_condition_item_bundle", spifID, item.condition_id, itemCode)) != null);
                    }
                    else if (item.type == (int)Enums.ConditionItemType.ExcludeItem)
                    {
                        // Deletes from spif_condition_item_exclude, matching the add method's
                        // ExcludeItem branch.
                        return (db.Query<int>(string.Format(strSQL, "spif_condition_item_exclude", spifID, item.condition_id, itemCode)) != null);
                    }
                    else
                    {
                        // An unrecognised type deletes nothing and reports false.
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // Logs the item code and type, then returns false, the same result as an unknown
                // type.
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:AddExcludedItem", "Item Code: " + item.code + " | intType: " + item.type.ToString());

                return false;
            }
        }
    }
}
