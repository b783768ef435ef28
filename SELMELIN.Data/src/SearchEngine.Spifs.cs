/*
 * Runs the searches for SPIF records and their lookup lists: paged grid queries, type-ahead
 * searches over people, stores, vendors and master lists, and turning a SPIF's stored target
 * strings into display items. The paged methods add company and deletion filters to the caller's
 * PagingQuery and parse its string paging fields as ints. They then pass filters and sorts either
 * to a repository or to a PagingExtender that SQLExecute.Select runs for PostgreSQL. The lookup
 * methods build SQL text with string.Format, run it through a SQLExecute opened per call, and map
 * the rows to POCOs. Every method except GetEligibleTranscationTypeBySpifID catches all
 * exceptions, logs the message with ErrorHandler.ErrorLog and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Spif;
using System.Dynamic;
using System.Configuration;
using System.Data;
using Dapper;
using Binarytree.Data.Extenders;
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data.Enums;


namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns an anonymous object { totalpages, totalrows, datas } for one page of bridge-map
        /// rows, scoped to the login user's company and to rows not marked deleted. Returns null on
        /// any failure, including a non-numeric pageIndex or pageSize.
        /// </summary>
        public object SearchUsersBridgeMap(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                string where = string.Empty;

                object datas;
                int totalrows;
                dynamic filters = new ExpandoObject();
                // The repository reads the "PgSqlServices" connection string, so that entry must
                // exist in configuration or the lookup throws and the method returns null.
                var repUsersBridgeMap = new UsersBridgeMapRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                    "Npgsql", "reminder_id");
                // These filters are added to the caller's own Paging.filter list, so the
                // PagingQuery object is changed by this call.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                // orderByDesc is always true here, whatever Paging.sortOrder says.
                var pagingParams = new BTInfra.Data.PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string> { Paging.SortFieldOr("category_id") },
                    orderByDesc = true
                };

                if (Paging.filter.Count > 0)
                {
                    // FiltersAndWhere fills both filters and where by reference. GetData and
                    // GetTotalCount are then given the same pair, so the page and the count use
                    // the same conditions.
                    FiltersAndWhere(ref filters, ref where, Paging);
                    datas = repUsersBridgeMap.GetData(filters, where, pagingParams: pagingParams);
                    totalrows = repUsersBridgeMap.GetTotalCount(filters, where, pagingParams: pagingParams);
                }
                else
                {
                    totalrows = repUsersBridgeMap.GetTotalCount(null, pagingParams: pagingParams);
                    datas = repUsersBridgeMap.GetData(null, pagingParams: pagingParams).ToList();
                }

                // Ceiling division. For example, 45 rows with pageSize 20 gives (45 + 19) / 20 = 3
                // pages, and 0 rows gives 0 pages. A pageSize of 0 throws DivideByZeroException,
                // which the catch turns into null.
                int totalpages = (totalrows + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);

                var results = new { totalpages, totalrows, datas };
                return (results);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchUsersBridgeMap", String.Empty);
                return null;
            }
        }

        /// <summary>
        /// Searches the people linked to companyID through company_people. The match is a
        /// case-insensitive substring match on username, first name, last name or employee code.
        /// </summary>
        public List<SELMELIN.POCOs.Profile.PersonSearchResults> SearchUser(string param, Int32 companyID)
        {
            try
            {
                // Single quotes in param are doubled before it is placed inside the quoted LIKE
                // literals. A null or empty param becomes '%%', which returns every person in the
                // company.
                var query = string.Format(@"SELECT p.person_id as id , p.username, p.first_name, p.last_name, p.employee_code FROM person p
                                                INNER JOIN company_people cp ON cp.company_id = {1} AND cp.person_id = p.person_id
                                                WHERE (lower(p.username) like lower('%{0}%') OR lower(first_name) like lower('%{0}%') OR lower(last_name) like lower('%{0}%') OR lower(p.employee_code) like lower('%{0}%') )", (param ?? string.Empty).Replace("'", "''"), companyID);

                List<SELMELIN.POCOs.Profile.PersonSearchResults> retVal = new List<SELMELIN.POCOs.Profile.PersonSearchResults>();
                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    retVal = exec.Query<SELMELIN.POCOs.Profile.PersonSearchResults>(query);
                }
                return retVal;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchUsers", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Searches a company's stores with a case-insensitive substring match on store_code or
        /// description. Single quotes are doubled, and a null param matches all stores of the
        /// company.
        /// </summary>
        public List<POCOs.Company.CompanyStore> SearchStores(string param, Int32 companyID)
        {
            try
            {
                var query = string.Format(@"select * from company_stores where company_id = {1} AND ( lower(store_code) like lower('%{0}%') OR lower(description) like lower('%{0}%') );", (param ?? string.Empty).Replace("'", "''"), companyID);
                List<POCOs.Company.CompanyStore> retVal = new List<POCOs.Company.CompanyStore>();
                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    retVal = exec.Query<POCOs.Company.CompanyStore>(query);
                }
                return retVal;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchStores", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Runs the paged SPIF grid search. The caller must send a "folder" filter; if it is
        /// missing, FirstOrDefault returns null and the resulting exception makes the method return
        /// null.
        /// </summary>
        public object SearchSPIFunds(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // The folder value is kept as an int so it can be returned later as datas.Folder.
                // The same filter node is then renamed to "status", so its value filters the
                // status column.
                int SpifCategoryID = Convert.ToInt32(Paging.filter.FirstOrDefault(f => f.key == "folder").value);
                Paging.filter.FirstOrDefault(f => f.key == "folder").key = "status";

                // When the folder value equals Approved, the status filter becomes an "in" over
                // Approved, Draft and AdoptedTemplate, so all three show up together. Any other
                // value stays a single equals match.
                if (Paging.filter.Find(f => f.key.Equals("status")).value == ((int)Enums.SPIFStatusDescr.Approved).ToString())
                {
                    Paging.filter.Find(f => f.key.Equals("status")).value = string.Format("{0},{1},{2}", ((int)Enums.SPIFStatusDescr.Approved), ((int)Enums.SPIFStatusDescr.Draft), ((int)Enums.SPIFStatusDescr.AdoptedTemplate));
                    Paging.filter.Find(f => f.key.Equals("status")).mark = "in";
                }

                if (Paging.filter.Any(f => f.key == "country"))
                {
                    // Clears the type of the country filter node. The type is not copied into the
                    // extender filters built below.
                    Paging.filter.FirstOrDefault(f => f.key == "country").type = "";
                }

                // The company comes from CurrentProfile.LoginUser, not from the LoginUser
                // parameter.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });

                List<SortNode> sorts = new List<SortNode>()
                {
                    new SortNode(""){ key = "spif_id", order = dbSortDirection.DESC }
                };

                // A non-blank sortField replaces the default spif_id DESC sort. The order is DESC
                // only when sortOrder is "DESC" in any letter case, and ASC otherwise. A null
                // sortField throws at ToString and the method returns null.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorts = new List<SortNode>()
                    {
                        new SortNode(""){ key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "DESC") ?  dbSortDirection.DESC : dbSortDirection.ASC }
                    };
                }

                // totalPages is forced to at least 1. All four counters must be numeric strings or
                // int.Parse throws.
                var paging = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sorts,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic datas = new ExpandoObject();
                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The result is dynamic, so the Folder property set below is added to whatever
                    // object Select returns.
                    datas = exec.Select<POCOs.SPIFundSearch>(paging.GetExtender<POCOs.SPIFundSearch>(Binarytree.Data.Enums.dbType.PostgreSQL), false);
                }
                datas.Folder = SpifCategoryID;
                return datas;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFunds", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the spif_header row with the given id. First throws when there is no such row,
        /// so a missing SPIF and a database error both come back as null.
        /// </summary>
        public SELMELIN.POCOs.SPIFundSearch SearchSPIFundByID(int spif_id)
        {
            try
            {
                string query = string.Format(@"SELECT * FROM spif_header WHERE spif_id = {0};", spif_id);

                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return exec.Query<SELMELIN.POCOs.SPIFundSearch>(query).First();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFBySPIFID", "SPIF ID: " + spif_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns every transaction type defined for the company. The list is empty when the
        /// company has none, and null on error.
        /// </summary>
        public List<SELMELIN.POCOs.Spif.SpifTransactionType> GetSPIFEligibleTransactionTypes(int companyID)
        {
            try
            {
                string query = string.Format(@"SELECT * FROM spif_transaction_type WHERE company_id = {0};", companyID);

                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return exec.Query<SELMELIN.POCOs.Spif.SpifTransactionType>(query);
                }
            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:GetSPIFEligibleTransactionTypes:SearchSPIFBySPIFID", "companyID ID: " + companyID.ToString());
                return null;
            }


        }


       /// <summary>
       /// Resolves the transaction types linked to one SPIF in two queries on one connection. The
       /// first reads the SpifTransactionTypeLog rows for the SPIF, and the second loads the
       /// matching SpifTransactionType rows. There is no try/catch, so database errors reach the
       /// caller.
       /// </summary>
       public  List<SELMELIN.POCOs.Generic_ListItem> GetEligibleTranscationTypeBySpifID(int spifID, int companyID)
        {


            List<SpifTransactionTypeLog> lstElTransactionLog = new List<SpifTransactionTypeLog>();
            List<SpifTransactionType> lsElTransactionType = new List<SpifTransactionType>();
            List<Generic_ListItem> listAllEligib = new List<Generic_ListItem>();
            using (var exec = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                lstElTransactionLog = exec.Select<SpifTransactionTypeLog>(
                                 new QueryExtender() { Where = " company_id = " + companyID + " and spif_id = " + spifID });


                // Builds a comma list of ids. For example, log rows with ids 3 and 7 give "3,7,"
                // and then "3,7" after TrimEnd, which feeds in(3,7 ).
                var transactionTypeIds = "";

                foreach (var item in lstElTransactionLog)
                {
                    transactionTypeIds = transactionTypeIds + item.transaction_type_id.ToString() + ",";
                }

                // With no log rows the string stays empty and the second query is skipped, because
                // an empty in() list would not be valid SQL. The method then returns an empty
                // list.
                if (!string.IsNullOrEmpty(transactionTypeIds))
                {
                    transactionTypeIds = transactionTypeIds.TrimEnd(',');

                    lsElTransactionType = exec.Select<SpifTransactionType>(
                        new QueryExtender() { Where = " company_id = " + companyID + " and spif_transaction_type_id in(" + transactionTypeIds + " )" });


                    lsElTransactionType.ForEach(t =>
                    {
                        // Each type becomes a list item whose customid is the type id as text and
                        // whose description is the type's description. The id field is left unset.
                        listAllEligib.Add(new POCOs.Generic_ListItem
                        {
                            customid = t.spif_transaction_type_id.ToString(),
                            description = t.description
                        });
                    });
                }

              

                return listAllEligib;
            }
        }

        /// <summary>
        /// Expands the SPIF's user_targets column, a comma-separated string of prefixed ids such as
        /// "u_5,r_2,t_9", into display items for people (u_), roles (r_) and tags (t_). The UNION
        /// removes duplicate rows.
        /// </summary>
        public List<SELMELIN.POCOs.Generic_ListItem> SearchSPIFUsersTargetBySPIFID(int spifID,int companyID)
        {
            try
            {
                // Each branch matches an entity whose prefixed id either ends the string (first
                // LIKE) or is followed by a comma (second LIKE). With "u_5,r_2", person 5 matches
                // '%u_5,%' and role 2 matches '%r_2'. The header subquery is repeated in each
                // condition with limit 1, so only one header row is used.
                string query = string.Format(@"select 'u_'||p.person_id customid,p.last_name||' '||p.first_name description
                                                from person p
                                                where (select user_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%u_'||p.person_id::character varying
                                                    OR (select user_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%u_'||p.person_id::character varying||',%'
                                            UNION
                                                select 'r_'||r.role_id customid,r.description
                                                from company_role r
                                                where (select user_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%r_'||r.role_id::character varying
                                                    OR (select user_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%r_'||r.role_id::character varying||',%'
                                            UNION
		                                        SELECT 't_'||t.tag_id,t.description
		                                        FROM company_tag t
				                                WHERE (select user_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%t_'||t.tag_id::character varying
				                                    OR (select user_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%t_'||t.tag_id::character varying||',%'", spifID, companyID);
                List<SELMELIN.POCOs.Generic_ListItem> retVal = null;

                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    retVal = exec.Query<SELMELIN.POCOs.Generic_ListItem>(query);
                }

                // Numbers the items 0, 1, 2 in the order the rows came back. The id is only a
                // position and not a database key.
                for (int i = 0; i < retVal.Count; i++)
                {
                    retVal[i].id = i;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFUsersTargetBySPIFID", "SPIF ID: " + spifID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Works like SearchSPIFUsersTargetBySPIFID, but matches against a targets string from the
        /// caller instead of the stored column. It covers only people, who must be linked to the
        /// company, and roles of the company; tags are not included.
        /// </summary>
        public List<SELMELIN.POCOs.Generic_ListItem> SearchUserTargets(string targetsString, int companyID)
        {
            try
            {
                // Single quotes in targetsString are doubled because the string is placed inside
                // quoted literals in four places.
                string query = string.Format(@"select 'u_'||p.person_id customid,p.last_name||' '||p.first_name description
                                                from person p
                                                join company_people cp on cp.person_id = p.person_id
                                                where cp.company_id={1} AND ( ('{0}') like '%u_'||p.person_id::character varying
                                                    OR ('{0}') like '%u_'||p.person_id::character varying||',%')
                                            UNION
                                                select 'r_'||r.role_id customid,r.description
                                                from company_role r
                                                where company_id={1} AND ( ('{0}') like '%r_'||r.role_id::character varying
                                                    OR ('{0}') like '%r_'||r.role_id::character varying||',%' );", (targetsString ?? string.Empty).Replace("'", "''"), companyID);
                List<SELMELIN.POCOs.Generic_ListItem> retVal = null;
                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    retVal = exec.Query<SELMELIN.POCOs.Generic_ListItem>(query);
                }

                for (int i = 0; i < retVal.Count; i++)
                {
                    retVal[i].id = i;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchUserTargets", "Targets String: " + targetsString + " | CompanyID:" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Expands the SPIF's store_targets string into stores (s_ prefix) and store groups (d_
        /// prefix). It uses the same end-of-string or followed-by-comma LIKE matching, and items
        /// are numbered by position afterwards.
        /// </summary>
        public List<SELMELIN.POCOs.Generic_ListItem> SearchSPIFStoresTargetBySPIFID(int spifID, int companyID)
        {
            try
            {
                string query = string.Format(@"select 's_'||cs.store_id customid,cs.description
                                               from company_stores cs
                                                    where (select store_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%s_'||cs.store_id::character varying
                                                        OR (select store_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%s_'||cs.store_id::character varying||',%'
                                            UNION
                                                select 'd_'||csg.store_group_id customid,csg.description
                                                from company_store_group csg
                                                    where (select store_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%d_'||csg.store_group_id::character varying
                                                    OR (select store_targets from spif_header where spif_id = {0} AND company_id = {1} limit 1) like '%d_'||csg.store_group_id::character varying||',%'", spifID, companyID);
                List<SELMELIN.POCOs.Generic_ListItem> retVal = new List<SELMELIN.POCOs.Generic_ListItem>();
                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    retVal = exec.Query<SELMELIN.POCOs.Generic_ListItem>(query);
                }

                for (int i = 0; i < retVal.Count; i++)
                {
                    retVal[i].id = i;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFStoresTargetBySPIFID", "SPIF ID: " + spifID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Type-ahead search over the company's active product brands. It maps brand_id to id, code
        /// to customid and title to description.
        /// </summary>
        public List<SELMELIN.POCOs.Generic_ListItem> SearchSPIFsVendors(string param, int companyID)
        {
            try
            {
                if (param == null)
                {
                    param = "";
                }

                // Unlike the other searches, the pattern '{0}%' matches only values that start
                // with param. Single quotes are removed from param rather than doubled, and an
                // empty param returns all active brands.
                string query = string.Format(@"select brand_id as id,code as customid,title as description from company_product_brand where company_id = {1} AND active=true AND ( lower(code) like lower('{0}%') OR lower(title) like lower('{0}%'));", param.Replace("'", ""),companyID);
                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return exec.Query<SELMELIN.POCOs.Generic_ListItem>(query); ;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFsVendors", "Param: " + param + " | CompanyID: " + companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Case-insensitive substring search on the code or title of master list headers that are
        /// not deleted. A null code matches all of them.
        /// </summary>
        public List<SELMELIN.POCOs.Generic_ListItem> SearchMasterListByCode(string code, int companyID)
        {
            try
            {
                if (code == null)
                {
                    code = "";
                }

                string query = string.Format(@"select id,code,title as description from master_list_header where is_deleted=false AND company_id = {1} AND ( lower(code) like lower('%{0}%') OR lower(title) like lower('%{0}%'));", code.Replace("'", "''"), companyID);

                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return exec.Query<SELMELIN.POCOs.Generic_ListItem>(query); ;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFsVendors", "Code: " + code + " | CompanyID: " + companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the brand stored in the SPIF's funded_by_vendor column, with brand_id placed in
        /// code. FirstOrDefault gives null when the SPIF has no matching brand row.
        /// </summary>
        public SELMELIN.POCOs.Generic_ListItem SearchSPIFCoFundingVendor(int spifID, int companyID)
        {
            try
            {
                // The WHERE conditions on s mean only brands joined to the requested SPIF of the
                // company are returned.
                string query = string.Format(@"select cpb.brand_id as code,cpb.code as customid,cpb.title as description
                                        from company_product_brand cpb
                                        left join spif_header s on cpb.brand_id = s.funded_by_vendor
                                        where s.company_id = {1}
                                        AND s.spif_id = {0}", spifID, companyID);
                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return exec.Query<SELMELIN.POCOs.Generic_ListItem>(query).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFCoFundingVendor", "Spif ID: " + spifID + " | CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Runs the paged condition-item search for the current company, always sorted by code
        /// ascending. Any sort sent in Paging is ignored.
        /// </summary>
        public object SearchSPIFConditionItems(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // The company filter is added to the caller's Paging.filter list, and the company
                // comes from CurrentProfile.LoginUser.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });               

                var paging = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = new List<SortNode>()
                    {
                        new SortNode(""){ key = "code", order = dbSortDirection.ASC }
                    },
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic datas = new ExpandoObject();
                using (var exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {                    
                    // Select runs the extender's filters, sort and paging. Its result is returned
                    // as is, with no extra properties.
                    datas = exec.Select<POCOs.ConditionItemDTO>(paging.GetExtender<POCOs.ConditionItemDTO>(Binarytree.Data.Enums.dbType.PostgreSQL), false);
                }
                return datas;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFConditionItems", "");
                return null;
            }
        }

    }
}
