/*
 * Builds autocomplete suggestion lists from the database context. Each public method filters one
 * table by a case-insensitive prefix match on the search term, turns the rows into
 * label/description/id objects, removes duplicates and sorts them by description. ProductHistory
 * and ProductCategories also limit rows to the logged-in user's company. ProductHistory tries
 * quote request items first and queries the company product table only when that finds nothing.
 * Any exception is logged with a method tag and gives a null result, so callers must handle null
 * as well as an empty list.
 */
using Binarytree.Data.Extenders;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data
{
    public class Autocomplete
    {
        /// <summary>
        /// Supplied by the constructor and shared by every query; the class neither creates nor
        /// disposes it.
        /// </summary>
        ApplicationDbContext db { get; set; }

        public Autocomplete(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        /// <summary>
        /// Returns the values for the autocomplete depending on the search term.Query over the product history, falling back to the product catalogue.
        /// </summary>        
        public IEnumerable<object> ProductHistory(string searchTerm, LoginInfo LoginUser)
        {
            try
            {
                // Joins each item to its quote so the company filter can read the quote's
                // company_id. A null searchTerm makes the query fail when it runs, and the catch
                // then returns null.
                var Derived = from o in db.quote_request_item
                              join q in db.quote_request on o.quote_id equals q.quote_id
                              where q.company_id == LoginUser.company && o.product_descr.ToLower().StartsWith(searchTerm.ToLower())
                              select new
                              {
                                  o,
                                  q
                              };

                // Distinct compares the whole label/description/id triple. For example, "Bolt"
                // quoted three times as product 7 gives one entry, but "Bolt" under products 7 and
                // 9 gives two.
                var db_models = (from hq in Derived
                               select new
                               {
                                   label = hq.o.product_descr,
                                   description = hq.o.product_descr,
                                   id = hq.o.product_id                                   
                               }).Distinct().OrderBy(o => o.description);
                // Count runs the query once and ToList runs it again; an empty history falls
                // through to the catalogue query.
                if (db_models.Count() > 0)
                {
                    return db_models.ToList<object>();
                }

                // Fallback used only when no quoted item matches, with the same prefix and company
                // rules applied to catalogue names.
                var db_products = from o in db.company_product
                                  where o.name.ToLower().StartsWith(searchTerm.ToLower()) && o.company_id == LoginUser.company
                                  select new
                                  {
                                      label = o.name,
                                      description = o.name,
                                      id = o.product_id
                                  };
                return db_products.Distinct().OrderBy(o => o.description).ToList<object>();
            }
            catch(Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:Autocomplete:ProductHistory", "");
                // Null, not an empty list, tells the caller that the lookup failed.
                return null;
            }
        }

        /// <summary>
        /// Returns the values for the autocomplete depending on the search term.Query over the product categories.
        /// </summary>        
        public IEnumerable<object> ProductCategories(string searchTerm, LoginInfo LoginUser)
        {
            try
            {
                var db_models = from o in db.company_product_category
                                where o.company_id == LoginUser.company && o.description.ToLower().StartsWith(searchTerm.ToLower())
                                select new
                                {
                                    label = o.description,
                                    description = o.description,
                                    id = o.category_id
                                };
                // Category descriptions are matched only within the user's company.
                return db_models.Distinct().OrderBy(o => o.description).ToList<object>();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:Autocomplete:ProductCategories", "");
                return null;
            }
        }


        /// <summary>
        /// Returns the values for the autocomplete depending on the search term.Query over the industries.
        /// </summary>        
        public IEnumerable<object> IndustryCategories(string searchTerm)
        {
            try
            {
                // No company or language filter applies, so each matching translation row appears,
                // made distinct by name and industry id.
                var db_models = from q in db.sys_industry_translation
                                where q.industry_name.ToLower().StartsWith(searchTerm.ToLower())
                                select new
                                {
                                    label = q.industry_name,
                                    description = q.industry_name,
                                    id = q.industry_id                          
                                };
                return db_models.Distinct().OrderBy(o => o.description).ToList<object>();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:Autocomplete:IndustryCategories", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the values for the autocomplete depending on the search term.Query over the searched terms.
        /// </summary>        
        public IEnumerable<object> SearchedTerms(string searchTerm)
        {
            try
            {
                var db_models = from q in db.log_search
                                where q.search_term.ToLower().StartsWith(searchTerm.ToLower())
                                select new
                                {
                                    label = q.search_term,
                                    description = q.search_term,
                                    id = 0
                                };
                return db_models.Distinct().OrderBy(o => o.description).ToList<object>();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:Autocomplete:SearchedTerms", "");
                return null;
            }
        }
    }
}
