/*
 * Reads and soft-deletes SPIF header rows, and loads the lookup lists a SPIF editor draws on:
 * product groups, categories, subcategories, brands, products and the active sys* reference types.
 * Most methods describe their query as a PagingExtender of filter and sort nodes. They turn it
 * into a Postgres query with GetExtender and run it through a SQLExecute opened from
 * ConnectionHelpers for that one call. The five search methods instead format raw SQL and call
 * Query. No state is shared between calls, so they can be made in any order. Every method catches
 * any exception, logs its message through ErrorHandler and returns null (false for DeleteSpif), so
 * callers must test the result instead of expecting an exception.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data
{
    public partial class SPIFundsManager
    {

        /// <summary>
        /// Lists headers that meet three conditions: status equals 30, end_date is on or before the
        /// start of yesterday, and finalize_date is after it. Returns null when the query fails.
        /// </summary>
        public List<SPIFHeader> GetSPIFsNeedingFinalizationStatus()
        {
            try
            {
                // Both date bounds are midnight at the start of the previous day, written in
                // round-trip "o" format, so the time of day does not matter. Run at 09:00 or at
                // 23:00 on the same day, the cut-off is the same 00:00 value. Sort and quickFilter
                // are left as empty lists.
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){
                        new FilterNode(){key = "status", mark = "equals", value = 30.ToString() },
                        new FilterNode(){key = "end_date", mark = "<=", value = DateTime.Now.AddDays(-1).Date.ToString("o") },
                        new FilterNode(){key = "finalize_date", mark = ">", value = DateTime.Now.AddDays(-1).Date.ToString("o") }
                                        },
                    sort = new List<SortNode>(){},
                    quickFilter = new List<FilterNode>() { }
                };


                // The using block disposes the SQLExecute whether the select returns or throws.
                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Every list-returning Select here passes false, while DeleteSpif passes true
                    // where a single header is assigned.
                    return exe.Select<SPIFHeader>(read.GetExtender<SPIFHeader>(dbType.postgres), false);
                }


            }
            catch (Exception ex2)
            {
                // Only the exception message is logged; the stack trace is dropped and the caller
                // sees null.
                ErrorHandler.ErrorLog(ex2.Message, "Data:SPIFundsManager:GetSPIFsClosingToday", "");
                return null;
            }
        }


        /// <summary>
        /// Lists headers in the given approval_phase, optionally narrowed to status 20; returns
        /// null on failure.
        /// </summary>
        public List<SPIFHeader> GetSPIFsByApprovalPhase(int approvalPhase, bool onlyPendingSPIFs)
        {
            try
            {
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){
                         new FilterNode(){key = "approval_phase", mark = "equals", value = approvalPhase.ToString() }
                                        },
                    sort = new List<SortNode>() { },
                    quickFilter = new List<FilterNode>() { }
                };

                if (onlyPendingSPIFs)
                {
                    // The extra node goes on the same filter list, so with the flag set the query
                    // carries both the approval_phase and the status condition. With it unset, no
                    // status filter is sent.
                    read.filter.Add(new FilterNode() { key = "status", mark = "equals", value = 20.ToString() });
                }


                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Select<SPIFHeader>(read.GetExtender<SPIFHeader>(dbType.postgres), false);
                }


            }
            catch (Exception ex2)
            {
                ErrorHandler.ErrorLog(ex2.Message, "Data:SPIFundsManager:GetSPIFsByApprovalStage", "Approval Stage: " + approvalPhase.ToString());
                return null;
            }
        }


        /// <summary>
        /// Lists headers with the given status, with no company filter unless a positive companyID
        /// is passed. Returns null on failure.
        /// </summary>
        public List<SPIFHeader> GetSPIFHeadersByStatus(int status, int companyID = 0)
        {
            try
            {
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){
                         new FilterNode(){key = "status", mark = "equals", value = status.ToString() }
                                        },
                    sort = new List<SortNode>() { },
                    quickFilter = new List<FilterNode>() { }
                };

                // Zero, the default, and any negative id leave out the company_id node, so headers
                // of every company with that status come back.
                if (companyID > 0)
                {
                    read.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = companyID.ToString() });
                }

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Select<SPIFHeader>(read.GetExtender<SPIFHeader>(dbType.postgres), false);
                }

            }
            catch (Exception ex2)
            {
                // The log line carries both arguments, so a failed lookup can be matched to its
                // inputs.
                ErrorHandler.ErrorLog(ex2.Message, "Data:SPIFundsManager:CloseSPIF", "Status: " + status + " |CompanyID: " + companyID);
                return null;
            }
        }


        /// <summary>
        /// Soft-deletes a header by flagging it deleted and stamping the user and time, instead of
        /// removing the row. Returns false only when an exception is caught.
        /// </summary>
        public bool DeleteSpif(int spif_id, int person_id)
        {
            try
            {
                SPIFHeader spif = new SPIFHeader();


                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // spif_id is an int, so the concatenation yields only an integer literal. Rows
                    // already flagged deleted are excluded, so a second call on the same id finds
                    // nothing and changes nothing.
                    QueryExtender read = new QueryExtender() { Where = " is_deleted = false and spif_id = " + spif_id };

                    spif = exe.Select<SPIFHeader>(read, true);

                    // When no live row matches, nothing is written, yet the method still returns
                    // true. True therefore means no live row with that id remains, not that a row
                    // was changed.
                    if (spif != null)
                    {
                        spif.last_update = DateTime.Now;
                        spif.last_user = person_id;
                        spif.is_deleted = true;

                        // Update runs on the same SQLExecute that read the row, inside the one
                        // using block.
                        exe.Update(spif);
                    }



                }


                return true;

            }
            catch (Exception ex2)
            {
                ErrorHandler.ErrorLog(ex2.Message, "Data:SPIFundsManager:DeleteSpif", "");
                return false;
            }
        }




        /// <summary>
        /// Delegates to SaveSPIF with its last argument set to true and returns whatever it
        /// returns. Any exception is logged with the header's spif_id and turned into null.
        /// </summary>
        public SPIFund SubmitSPIFund(SPIFund spif, int personID, int companyID)
        {
            try
            {
                return SaveSPIF(spif, personID, companyID, true);

            }
            catch (Exception ex2)
            {
                ErrorHandler.ErrorLog(ex2.Message, "Data:SPIFundsManager:SubmitSPIFund", "SpifID: " + spif.Header.spif_id.ToString());
                return null;
            }


        }


        /// <summary>
        /// Finds active product groups of one company whose code or description contains param,
        /// ignoring case, and returns them as id, code and description items.
        /// </summary>
        public List<Generic_ListItem> SearchSPIFGroups(string param, int companyID)
        {
            try
            {
                // Single quotes are stripped from param before it goes inside the quoted LIKE
                // pattern, so "o'neil" is searched as "oneil". An empty param gives '%%', which
                // matches every active group of the company with a non-null code or description. A
                // null param makes Replace throw, and the catch turns that into null. companyID is
                // an int and is formatted as digits.
                string command = string.Format(@"select group_id as id,code,description  from company_product_group where company_id={1} AND active=true AND (lower(code) like lower('%{0}%') OR lower(description) like lower('%{0}%'));", param.Replace("'", ""), companyID);


                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The column aliases set the names Query receives: group_id comes back under
                    // id, beside code and description.
                    return q.Query<Generic_ListItem>(command);
                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFGroups", "Search Parameter: " + param + " | CompanyID: " + companyID);
                return null;
            }

        }

        /// <summary>
        /// Same search as SearchSPIFGroups, run against company_product_category and returning
        /// category_id as id.
        /// </summary>
        public List<Generic_ListItem> SearchSPIFCategories(string param, int companyID)
        {
            try
            {
                // Quotes in param are removed the same way. Matching is case-insensitive on code
                // or description and limited to the company's active rows.
                string command = string.Format(@"select category_id as id,code,description from company_product_category where company_id={1} AND active=true AND (lower(code) like lower('%{0}%') OR lower(description) like lower('%{0}%'));", param.Replace("'", ""), companyID);


                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return q.Query<Generic_ListItem>(command);
                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFCategories", "Search Parameter: " + param + " | CompanyID: " + companyID);
                return null;
            }

        }

        /// <summary>
        /// Same search again over company_product_subcategory, returning subcategory_id as id.
        /// </summary>
        public List<Generic_ListItem> SearchSPIFSubcategories(string param, int companyID)
        {
            try
            {
                string command = string.Format(@"select subcategory_id as id,code,description  from company_product_subcategory where company_id={1} AND active=true AND (lower(code) like lower('%{0}%') OR lower(description) like lower('%{0}%'));", param.Replace("'", ""), companyID);


                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return q.Query<Generic_ListItem>(command);
                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFSubcategories", "Search Parameter: " + param + " | CompanyID: " + companyID);
                return null;
            }

        }

        /// <summary>
        /// Search for SPIF Brands
        /// </summary>
        public List<Generic_ListItem> SearchSPIFBrands(string param, int companyID)
        {
            try
            {
                // Unlike the other searches, this one returns brand_id as customid and the brand
                // code as description, and matches the text against code or title. Quotes are
                // removed from param before formatting.
                string command = string.Format(@"select brand_id as customid, code as description  from company_product_brand where company_id={1} AND active=true AND (lower(code) like lower('%{0}%') OR lower(title) like lower('%{0}%'));", param.Replace("'", ""), companyID);


                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return q.Query<Generic_ListItem>(command);
                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFBrands", "Search Parameter: " + param + " | CompanyID: " + companyID);
                return null;
            }

        }
        /// <summary>
        /// Searches a company's products by code or name. Returns product_id as id, the code as
        /// customid, and the brand title joined to the description with a comma as description.
        /// </summary>
        public List<Generic_ListItem> SearchSPIFProducts(string param, int companyID)
        {
            try
            {
                // There is no active filter here, so inactive products are returned as well. In
                // Postgres, || yields null if either side is null. Brand "North" with description
                // "Drill" gives "North,Drill", but a product with no brand title gets a null
                // description.
                string command = string.Format(@"select product_id as id,code as customid, (product_brand_title || ','|| description)as description from company_product where company_id={1} AND (lower(code) like lower('%{0}%') OR lower(name) like lower('%{0}%'));", param.Replace("'", ""), companyID);


                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return q.Query<Generic_ListItem>(command);
                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFProducts", "Search Parameter: " + param + " | CompanyID: " + companyID);
                return null;
            }

        }

        /// <summary>
        /// Loads the active condition criteria types, sorted by their order column ascending;
        /// returns null on failure.
        /// </summary>
        public List<sysSPIFConditionCriteria> GetConditionCriteriaTypes()
        {
            try
            {
                // true.ToString() is "True" with a capital T, and that string is the value the
                // filter node hands to GetExtender for the active column.
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){ new FilterNode(){key = "active", mark = "equals", value = true.ToString() }},
                    sort = new List<SortNode>() {new SortNode("order", dbSortDirection.Ascending) },
                    quickFilter = new List<FilterNode>() { }
                };


                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Select<sysSPIFConditionCriteria>(read.GetExtender<sysSPIFConditionCriteria>(dbType.postgres), false);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetConditionCriteriaTypes", "");
                return null;
            }
        }


        /// <summary>
        /// Loads the active condition scopes. The sort list is empty, so no ordering is requested.
        /// </summary>
        public List<sysSPIFConditionScope> GetSPIFConditionsScopes()
        {
            try
            {
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){ new FilterNode(){key = "active", mark = "equals", value = true.ToString() }},
                    sort = new List<SortNode>() { },
                    quickFilter = new List<FilterNode>() { }
                };


                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Select<sysSPIFConditionScope>(read.GetExtender<sysSPIFConditionScope>(dbType.postgres), false);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetSPIFConditionsScopes", "");
                return null;
            }
        }

        /// <summary>
        /// Loads the active condition types, sorted by condition_type_id ascending.
        /// </summary>
        public List<sysSPIFConditionType> GetSPIFConditionTypes()
        {
            try
            {
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){ new FilterNode(){key = "active", mark = "equals", value = true.ToString() }},
                    sort = new List<SortNode>() { new SortNode("condition_type_id", dbSortDirection.Ascending)  },
                    quickFilter = new List<FilterNode>() { }
                };


                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Select<sysSPIFConditionType>(read.GetExtender<sysSPIFConditionType>(dbType.postgres), false);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetSPIFConditionTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Loads the active reward types, with no requested order.
        /// </summary>
        public List<sysSPIFRewardType> GetSPIFRewardTypes()
        {
            try
            {
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){ new FilterNode(){key = "active", mark = "equals", value = true.ToString() }},
                    sort = new List<SortNode>() {  },
                    quickFilter = new List<FilterNode>() { }
                };


                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Select<sysSPIFRewardType>(read.GetExtender<sysSPIFRewardType>(dbType.postgres), false);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetSPIFRewardTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Loads the active transaction types, with no requested order.
        /// </summary>
        public List<sysSPIFTransactionType> GetSPIFTransactionTypes()
        {
            try
            {
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){ new FilterNode(){key = "active", mark = "equals", value = true.ToString() }},
                    sort = new List<SortNode>() {  },
                    quickFilter = new List<FilterNode>() { }
                };


                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Select<sysSPIFTransactionType>(read.GetExtender<sysSPIFTransactionType>(dbType.postgres), false);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetSPIFTransactionTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Loads the active SPIF types, with no requested order.
        /// </summary>
        public List<sysSPIFType> GetSPIFTypes()
        {
            try
            {
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){ new FilterNode(){key = "active", mark = "equals", value = true.ToString() }},
                    sort = new List<SortNode>() {  },
                    quickFilter = new List<FilterNode>() { }
                };


                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Select<sysSPIFType>(read.GetExtender<sysSPIFType>(dbType.postgres), false);
                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetSPIFTypes", "");
                return null;
            }
        }
        /// <summary>
        /// Loads the active reward calculation methods, with no requested order. Like the other
        /// lookups, it returns null when the query or connection fails.
        /// </summary>
        public List<sysSPIFRewardCalcMethod> GetSPIFRewardCalcMethods()
        {
            try
            {
                PagingExtender read = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){ new FilterNode(){key = "active", mark = "equals", value = true.ToString() }},
                    sort = new List<SortNode>() {  },
                    quickFilter = new List<FilterNode>() { }
                };


                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Select<sysSPIFRewardCalcMethod>(read.GetExtender<sysSPIFRewardCalcMethod>(dbType.postgres), false);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetSPIFRewardCalcMethods", "");
                return null;
            }
        }
    }
}
