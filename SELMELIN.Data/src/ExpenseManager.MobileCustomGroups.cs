/*
 * Merges the active entries of three separate custom group tables for one company into a single
 * CustomGroupItem list for mobile. Each table is queried and materialized on its own and tagged
 * with groupStr, so the client can tell which table an entry came from. The three lists are
 * appended in A, B, C order. A failure in any of the three queries discards all of them and
 * returns null.
 */
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Mobile.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        public List<CustomGroupItem> Mobile_GetCustomGroupItems(int company_id)
        {
            try
            {
                List<CustomGroupItem> list = new List<CustomGroupItem>();
                // groupStr "groupa" marks rows from expense_item_group_a. The three projections
                // differ only in their source table and tag, so a field added to one must be added
                // to all three.
                List<CustomGroupItem> groupAItems = db.expense_item_group_a
                        .Where(c => c.company_id == company_id && c.active == true)
                        .Select(c => new CustomGroupItem
                        {
                            ID = 0,
                            code = c.code,
                            description = c.description,
                            comments = c.comments,
                            company_id = c.company_id,
                            active = c.active,

                            group_id = c.group_id,
                            groupStr = "groupa"
                        }).ToList();

                List<CustomGroupItem> groupBItems = db.expense_item_group_b
                        .Where(c => c.company_id == company_id && c.active == true)
                        .Select(c => new CustomGroupItem
                        {
                            ID = 0,
                            code = c.code,
                            description = c.description,
                            comments = c.comments,
                            company_id = c.company_id,
                            active = c.active,
 
                            group_id = c.group_id,
                            groupStr = "groupb"
                        }).ToList();

                List<CustomGroupItem> groupCItems = db.expense_item_group_c
                        .Where(c => c.company_id == company_id && c.active == true)
                        .Select(c => new CustomGroupItem
                        {
                            ID = 0,
                            code = c.code,
                            description = c.description,
                            comments = c.comments,
                            company_id = c.company_id,
                            active = c.active,

                            group_id = c.group_id,
                            groupStr = "groupc"
                        }).ToList();
                
                // The output holds every group A row, then B, then C; no sorting is applied within
                // a group.
                list.AddRange(groupAItems);
                list.AddRange(groupBItems);
                list.AddRange(groupCItems);

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:Mobile_GetCustomGroupItems", "");
                // The log entry carries no context value, so it does not show which company or
                // table failed.
                return null;
            }
        }
    }
}
