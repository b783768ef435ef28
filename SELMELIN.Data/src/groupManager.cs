/*
 * Searches product categories by a case-insensitive prefix match on description or code, with an
 * optional paged form, and lists entity categories whose parent id is 2, either as anonymous
 * objects or as list items. Every public method catches any exception, logs its message with a
 * context label and caller details, and returns null instead of throwing. All queries go through
 * the single context given to the constructor.
 */
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public class groupManager
    {
        private ApplicationDbContext db { get; set; }

        private PersonManager ProfileManager { get; set; }

        public groupManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            // Built over the same context instance as the queries in this class.
            ProfileManager = new PersonManager(db);
        }

        public IEnumerable<object> groupSearch(string username,string searchTerm)
        {
            try
            {
                // Both sides are lower-cased, so the term "ab" matches the code "ABC1"; a row
                // matches if either its description or its code starts with the term.
                return db.company_product_category.Where(o => o.description.ToLower().StartsWith(searchTerm.ToLower()) | o.code.ToLower().StartsWith(searchTerm.ToLower()) ).Select(o => new { description = o.description,category_id = o.category_id, code = o.code }).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ItemsManager:ItemSearch", username + " Search:" + searchTerm);
                return null;
            }
        }

        public object groupPagedSearch(string username, string searchTerm,PagingQuery Paging)
        {
            try
            {
                var data = db.company_product_category.Where(o => o.description.ToLower().StartsWith(searchTerm.ToLower()) | o.code.ToLower().StartsWith(searchTerm.ToLower())).Select(o => new { description = o.description, category_id = o.category_id, code = o.code }).ToList();
                int total_pages = 0;
                if (data != null)
                {
                    // Page count is a ceiling division: 23 matches with pageSize 10 gives 23/10 =
                    // 2, remainder 3, so 3 pages. A pageSize of 0 throws, which is caught and
                    // returns null.
                    total_pages = data.Count() / Convert.ToInt32(Paging.pageSize) ;
                    int remainder = 0;
                    Math.DivRem(data.Count(), Convert.ToInt32(Paging.pageSize), out remainder);
                    if (remainder > 0)
                        total_pages++;
                    // pageIndex is 1-based: index 2 with size 10 skips 10 rows and takes 10.
                    // Paging runs in memory after all matches are loaded.
                    data = data.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
                }

                // totalItems carries the page count, not the number of matching rows.
                return new { totalItems = total_pages, data = data.ToList() };
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:groupManager:groupPagedSearch", username + " Search:" + searchTerm);
                return null;
            }
        }
        public IEnumerable<object> getAllGroups()
        {
            try
            {
                return db.sys_entity_category.Where(o=>o.parent_category_id ==2).Select(o => new { description = o.description, category_id = o.category_id }).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ItemsManager:getAllGroups", "");
                return null;
            }
        }
        public List<Generic_ListItem> getAllGroupsList(string language)
        {
            try
            {
                // Same filter as getAllGroups, with category_id mapped to the list item's id.
                return db.sys_entity_category.Where(o=>o.parent_category_id ==2).Select(o => new { description = o.description, category_id = o.category_id })
                                             .Select(x => new Generic_ListItem {
                                                 description = x.description,
                                                 id = x.category_id
                                             }).ToList().ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ItemsManager:getAllGroups", "");
                return null;
            }
        }
    }
}
