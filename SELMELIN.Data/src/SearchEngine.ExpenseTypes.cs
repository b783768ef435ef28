/*
 * Builds paged searches over expense item types linked to a role and over expense payment types,
 * both tied to the logged-in user's company. Each method adds a company_id equals node to the
 * caller's paging filters, then builds an IQueryable and narrows it by an optional search term.
 * The query goes to Search with "code" as its field argument. A leading '*' on the term switches
 * from prefix matching to substring matching on code or description. Any exception is logged and
 * the method returns null.
 */
using System;
using System.Linq;
using System.Linq.Dynamic;
using System.Data.Entity;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using System.Linq.Expressions;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Item types are joined to role links on both company and type id, so a type is returned
        /// only when it is linked to roleID within the same company.
        /// </summary>
        public object ExpenseRoleItemTypes(int roleID, LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                IQueryable<expense_item_type> query;

                //Default Filter
                FilterNode defaultFilter = new FilterNode();
                defaultFilter.value = LoginUser.company.ToString();
                defaultFilter.mark = "equals";
                defaultFilter.key = "company_id";
                // This changes the caller's PagingQuery, and the node is added before the query is
                // built, so it stays there even if a later step throws.
                Paging.filter.Add(defaultFilter);

                query = db.expense_item_type.Join(db.expense_role_item_type, p => new { company = p.company_id, type = p.type_id }, c => new { company = c.company_id, type = c.type_id }, (p, c) => new { p, c }).Where(h => h.c.role_id == roleID && h.p.company_id == LoginUser.company).Select(p => p.p);

                //Search Term
                if (searchterm != null && searchterm != "")
                {
                    // Example: "*fuel" becomes "fuel" and matches "Diesel fuel", while "fuel"
                    // matches only a code or description that starts with "fuel". ToLower on both
                    // sides makes the match ignore case.
                    if (searchterm[0] == '*')
                    {
                        searchterm = searchterm.Substring(1, searchterm.Length - 1);
                        // The query is rebuilt from the tables rather than narrowing the one built
                        // just above, so the role and company conditions are repeated here.
                        query = db.expense_item_type.Join(db.expense_role_item_type, p => new { company = p.company_id, type = p.type_id }, c => new { company = c.company_id, type = c.type_id }, (p, c) => new { p, c }).Where(h => h.c.role_id == roleID && h.p.company_id == LoginUser.company && (h.p.code.ToLower().Contains(searchterm.ToLower()) || h.p.description.ToLower().Contains(searchterm.ToLower()))).Select(p => p.p);
                    }
                    else
                    {
                        query = db.expense_item_type.Join(db.expense_role_item_type, p => new { company = p.company_id, type = p.type_id }, c => new { company = c.company_id, type = c.type_id }, (p, c) => new { p, c }).Where(h => h.c.role_id == roleID &&  h.p.company_id == LoginUser.company && (h.p.code.ToLower().StartsWith(searchterm.ToLower()) || h.p.description.ToLower().StartsWith(searchterm.ToLower()))).Select(p => p.p);
                    }
                }

                return Search(Paging, query, "code");
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the filter list is joined onto "Filters" as
                // text.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:ExpenseItemTypes", "Filters" + Paging.filter);
                return (null);
            }
        }
        public object ExpensePaymentTypes(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                //Default Filter
                FilterNode defaultFilter = new FilterNode();
                defaultFilter.value = LoginUser.company.ToString();
                defaultFilter.mark = "equals";
                defaultFilter.key = "company_id";
                Paging.filter.Add(defaultFilter);

                IQueryable<expense_payment_type> query;
                // With no search term, this query has no company condition of its own. The
                // company_id node added to Paging.filter is the only thing that limits it to the
                // user's company.
                query = db.expense_payment_type;

                //Search Term
                if (searchterm != null && searchterm != "")
                {
                    if (searchterm[0] == '*')
                    {
                        searchterm = searchterm.Substring(1, searchterm.Length - 1);
                        query = db.expense_payment_type.Where(p => p.company_id == LoginUser.company && (p.code.ToLower().Contains(searchterm.ToLower()) || p.description.ToLower().Contains(searchterm.ToLower())));
                    }
                    else
                    {
                        query = db.expense_payment_type.Where(p => p.company_id == LoginUser.company && (p.code.ToLower().StartsWith(searchterm.ToLower()) || p.description.ToLower().StartsWith(searchterm.ToLower())));
                    }
                }

                return Search(Paging, query, "code");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:ExpensePaymentTypes", "Filters" + Paging.filter);
                return (null);
            }
        }

    }
}
