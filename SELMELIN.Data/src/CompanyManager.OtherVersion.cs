/*
 * Reads and writes PostgreSQL data for one company: store groups, store areas, store listings,
 * operating hours, period templates, store and person profiles, store users, roles, general
 * settings, registered mobile devices and import batches. Each method opens its own SQLExecute
 * connection in a using block and builds a filter, either a QueryExtender (a dictionary of column
 * and value) or a PagingExtender (a list of FilterNode). The generated extender is then passed to
 * Select, UpSert, Upsert, New or Delete. Many methods catch exceptions, log them through
 * ErrorHandler.ErrorLog with a method tag and an id, and return null or 0; the role,
 * general-setting and device-lookup methods have no catch, so their exceptions reach the caller.
 * Device registration runs in a fixed order: AddOrUpdateMobileDevice fills missing identifiers,
 * AddOrUpdateDevice finds or creates the mobile_devices row, then the company-user link is
 * upserted and read back by its id.
 */
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Dapper;
using System;
using System.IO.Compression;
using System.Web;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Mobile;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        #region Private Variables
        /// <summary>
        /// Selects the CompanyRole rows of one company, filtered by company_id alone and with no
        /// join to default_company_roles. GetCompanyRoles calls it when no admin role id is given.
        /// It has no catch, so a database error reaches the caller.
        /// </summary>
        private static List<CompanyRole> GetAllCompanyRolesWithoutOwner(int companyID)
        {
            // Starts as an empty list, so the caller gets an empty list rather than null when
            // Select does not return a List<CompanyRole>.
            List<CompanyRole> retval = new List<CompanyRole>();
            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                var queryExt = new QueryExtender()
                {
                    filter = new Dictionary<string, object>()
                    {
                        ["company_id"] = companyID,
                    }
                };
                var dra = conn.Select<CompanyRole>(queryExt.GetExtender<CompanyRole>(dbType.Postgre));
                // A null result fails the type test and leaves the empty list in place.
                if (dra is List<CompanyRole>)
                    retval = (List<CompanyRole>)dra;
            }

            return retval;
        }

        #endregion

        #region CompanyStore Group

        /// <summary>
        /// Builds a request for page 0 with page size 10. A company_id equals filter is added only
        /// when company_id is positive, so the default -1, or 0, adds no filter node. The result is
        /// cast with "as", so a result that is not a list comes back as null. An exception also
        /// yields null, after it is logged.
        /// </summary>
        public List<CompanyStoreGroup> GetCompanyStoreGroups(int company_id = -1)
        {
            try
            {
                var req = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // Example: company_id 5 adds key "company_id", mark "equals", value "5"; the id
                // travels as text, not as a number.
                if (company_id > 0)
                {
                    req.filter.Add(new FilterNode
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    });
                }

                // The ExpandoObject is only a placeholder that Select's result replaces; it is
                // never returned as is, because the "as" cast below turns any non-list value into
                // null.
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    val = conn.Select<CompanyStoreGroup>(req.GetExtender<CompanyStoreGroup>(dbType.Postgre));
                }

                return val as List<CompanyStoreGroup>;
            }
            catch (Exception ex)
            {
                // This tag is the same one that GetCompanyStoreGroup logs, so the id argument is
                // what tells their entries apart.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreGroup", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Finds one group by group_id with an equals FilterNode. It returns the first row, or null
        /// when no row matches, when the result is not a list, or when an exception has been
        /// logged.
        /// </summary>
        public CompanyStoreGroup GetCompanyStoreGroup(int group_id)
        {
            try
            {
                var req = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "group_id",
                            mark = "equals",
                            value = group_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    val = conn.Select<CompanyStoreGroup>(req.GetExtender<CompanyStoreGroup>(dbType.Postgre));
                }

                // The "?." covers a failed "as" cast, and FirstOrDefault covers an empty list;
                // both end in null.
                return (val as List<CompanyStoreGroup>)?.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreGroup", group_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Hands person_id, company_id and the entity to UpSert and returns what UpSert yields,
        /// cast to CompanyStoreGroup. If that result has another type, the cast throws, and the
        /// exception is logged and turned into null like any database error.
        /// </summary>
        public CompanyStoreGroup SaveCompanyStoreGroup(CompanyStoreGroup store_group, int company_id, int person_id)
        {
            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return (CompanyStoreGroup)conn.UpSert<CompanyStoreGroup>(person_id, company_id, store_group);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:SaveCompanyStoreGroup", store_group.group_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Deletes by passing the whole object to conn.Delete.
        /// </summary>
        public int DeleteCompanyStoreGroup(CompanyStoreGroup obj)
        {
            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    int id = obj.group_id;
                    conn.Delete(obj);
                }
                // 1 only means Delete raised no exception; it does not report how many rows were
                // removed. A failure logs an empty id and returns 0.
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeleteCompanyStoreGroup", "");
                return 0;
            }
        }
        #endregion

        #region CompanyStore Area
        /// <summary>
        /// Follows the same steps as GetCompanyStoreGroups for CompanyStoreArea rows: a company_id
        /// filter only when the id is positive, page 0 of size 10, and null on a non-list result or
        /// an error.
        /// </summary>
        public List<CompanyStoreArea> GetCompanyStoreAreas(int company_id = -1)
        {
            try
            {
                var req = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // Example: company_id 0 falls through with no filter node, the same as the default
                // -1.
                if (company_id > 0)
                {
                    req.filter.Add(new FilterNode
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    });
                }

                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    val = conn.Select<CompanyStoreArea>(req.GetExtender<CompanyStoreArea>(dbType.Postgre));
                }

                return val as List<CompanyStoreArea>;
            }
            catch (Exception ex)
            {
                // This is the tag used by GetCompanyStoreArea and by
                // GetCompanyStoreAreaStoreWithCompany, so the logged id is what tells the entries
                // apart.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreArea", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Looks up one area by area_id and returns the first matching row. It returns null when
        /// nothing matches, when the result is not a list, or after a logged error.
        /// </summary>
        public CompanyStoreArea GetCompanyStoreArea(int area_id)
        {
            try
            {
                var req = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "area_id",
                            mark = "equals",
                            value = area_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    val = conn.Select<CompanyStoreArea>(req.GetExtender<CompanyStoreArea>(dbType.Postgre));
                }

                // The "?." guards a failed "as" cast, and FirstOrDefault gives null for an empty
                // list.
                return (val as List<CompanyStoreArea>)?.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreArea", area_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Passes person_id and company_id to UpSert with the area and casts the result to
        /// CompanyStoreArea; a cast failure is caught and logged like a database error.
        /// </summary>
        public CompanyStoreArea SaveCompanyStoreArea(CompanyStoreArea area, int company_id, int person_id)
        {
            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return (CompanyStoreArea)conn.UpSert<CompanyStoreArea>(person_id, company_id, area);
                }
            }
            catch (Exception ex)
            {
                // Logs the area_id of the argument, so the entry shows which area was being saved.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:SaveCompanyStoreArea", area.area_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns 1 when conn.Delete raises no exception and 0 after logging an error. The count
        /// of deleted rows is not checked.
        /// </summary>
        public int DeleteCompanyStoreArea(CompanyStoreArea obj)
        {
            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    conn.Delete(obj);
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeleteCompanyStoreArea", "");
                return 0;
            }
        }
        #endregion

        #region "CompanyStore"
        /// <summary>
        /// Runs the query built by GetCompanyStoreAreaStoresQuery for this company_id, with the
        /// extender typed for CompanyStoreAreaStores. It passes the same two extra arguments, false
        /// and true, that GetCompanyStoreAreaStoreWithCompany and GetCompanyStoreUser give Select.
        /// </summary>
        public List<CompanyStoreAreaStores> GetCompanyStoreAreaStores(int company_id)
        {
            try
            {
                var req = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            key="company_id",
                            mark="equals",
                            value=company_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    val = conn.Select(GetCompanyStoreAreaStoresQuery(company_id).GetExtender<CompanyStoreAreaStores>(dbType.Postgre), false, true);
                }

                // A result that is not a List<CompanyStoreAreaStores> becomes null, just as an
                // error does.
                return val as List<CompanyStoreAreaStores>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreAreaStores", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Lists the stores of one area, with company data, through
        /// GetCompanyStoreAreaStoresWithCompanyQuery(area_id). Select takes the same false and true
        /// arguments as the company-level listing.
        /// </summary>
        public List<CompanyStoreAreaStoresWithCompany> GetCompanyStoreAreaStoreWithCompany(int area_id)
        {
            try
            {
                var req = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            key="a.area_id",
                            mark="equals",
                            value=area_id.ToString(),
                            type="int",
                            table="a"
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    val = conn.Select(GetCompanyStoreAreaStoresWithCompanyQuery(area_id).GetExtender<CompanyStoreAreaStoresWithCompany>(dbType.Postgre), false, true);
                }

                // Returns null when the Select result is not a
                // List<CompanyStoreAreaStoresWithCompany>.
                return val as List<CompanyStoreAreaStoresWithCompany>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreArea", area_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns every DbStoreOperatingHours row whose store_id equals the argument. Unlike the
        /// other paged requests here, this one sets only the filter, with no sort or quickFilter
        /// lists.
        /// </summary>
        public List<DbStoreOperatingHours> GetStoreOperatingHour(int store_id)
        {
            try
            {
                var req = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            key="store_id",
                            mark="equals",
                            value=store_id.ToString()
                        }
                    }
                };

                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The cast and the return happen inside the using block, so the connection is
                    // disposed only after the result has been turned into a list.
                    dynamic val = conn.Select<DbStoreOperatingHours>(req.GetExtender<DbStoreOperatingHours>(dbType.Postgre));
                    return val as List<DbStoreOperatingHours>;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetStoreOperatingHour", store_id.ToString());
                return null;
            }
        }
        #endregion

        #region Period Template

        /// <summary>
        /// Lists PeriodTemplate rows with the same optional company_id filter, added only when the
        /// id is positive, and with page 0 of size 10.
        /// </summary>
        public List<PeriodTemplate> GetPeriodTemplates(int company_id = -1)
        {
            try
            {
                var req = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // With the default -1, no filter node is added.
                if (company_id > 0)
                {
                    req.filter.Add(new FilterNode()
                    {
                        key = "company_id",
                        mark = "equals",
                        value = company_id.ToString()
                    });
                }

                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    val = conn.Select<PeriodTemplate>(req.GetExtender<PeriodTemplate>(dbType.Postgre));
                }

                return val as List<PeriodTemplate>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPeriodTemplates", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns a list, not a single template: every PeriodTemplatePeriods row whose
        /// overall_pt_id equals period_template_id. It is null on a non-list result or after a
        /// logged error.
        /// </summary>
        public List<PeriodTemplatePeriods> GetPeriodTemplate(int period_template_id)
        {
            try
            {
                var req = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode
                        {
                            key = "overall_pt_id",
                            mark = "equals",
                            value = period_template_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    val = conn.Select<PeriodTemplatePeriods>(req.GetExtender<PeriodTemplatePeriods>(dbType.Postgre));
                }

                return val as List<PeriodTemplatePeriods>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPeriodTemplate", period_template_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Upserts one PeriodTemplatePeriods row, not a PeriodTemplate. The result is cast back to
        /// PeriodTemplatePeriods, and any failure is logged with the row's overall_pt_id and
        /// returns null.
        /// </summary>
        public PeriodTemplatePeriods UpsertPeriodTemplate(PeriodTemplatePeriods period_template, int company_id, int person_id)
        {
            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return (PeriodTemplatePeriods)conn.UpSert<PeriodTemplatePeriods>(person_id, company_id, period_template);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:UpsertPeriodTemplate", period_template.overall_pt_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Deletes through the typed Delete&lt;PeriodTemplate&gt; overload. It returns 1 when no
        /// exception is raised and 0 after logging one.
        /// </summary>
        public int DeletePeriodTemplate(PeriodTemplate obj)
        {
            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    conn.Delete<PeriodTemplate>(obj);
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeletePeriodTemplate", "");
                return 0;
            }
        }

        #endregion

        #region Company Profile

        /// <summary>
        /// Works in two steps. It first selects PersonCompanyStoreAttribute rows from
        /// company_store_profile for company_id. Only if that result is a list does it call
        /// fnGetCompanyStoreProfile with the three ids through Dapper; the rows from the first
        /// query are not used further. It returns null when the first result is not a list, or when
        /// the function returns no row.
        /// </summary>
        public CompanyStore GetCompanyProfile(int company_id, int store_id, int person_id)
        {
            try
            {
                CompanyStore retval = null;
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var query = new QueryExtender()
                    {
                        table = "company_store_profile",
                        filter = new Dictionary<string, object>()
                        {
                            ["company_id"] = company_id,
                        }
                    };

                    // This select only decides whether the function call below runs.
                    var ret = conn.Select<PersonCompanyStoreAttribute>(query.GetExtender<PersonCompanyStoreAttribute>(dbType.Postgre));
                    if (ret is List<PersonCompanyStoreAttribute>)
                    {
                        // GetOpenConnection gives a second connection for the Dapper call; its
                        // using block closes it before the outer SQLExecute is disposed.
                        using (var profileDyconn = conn.GetOpenConnection())
                        {
                            DynamicParameters dyParams = new DynamicParameters();
                            dyParams.Add("company_id", company_id);
                            dyParams.Add("store_id", store_id);
                            dyParams.Add("person_id", person_id);

                            // QuerySingleOrDefault throws if the function returns more than one
                            // row. That exception is caught below, logged, and turned into null.
                            retval = profileDyconn.QuerySingleOrDefault<CompanyStore>(@"SELECT * FROM fnGetCompanyStoreProfile(@company_id,@store_id,@person_id);", dyParams);
                        }
                    }
                }

                return retval;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyProfile", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// First upserts a fresh CompanyStore that carries only company_id. If company_store is not
        /// null, it then replaces that result with the one from SaveCompanyStoreDescription.
        /// Example: company_store null and company_id 7 upserts only the bare profile for company 7
        /// and returns it.
        /// </summary>
        public CompanyStore SaveCompanyProfile(CompanyStore company_store, int company_id, int person_id)
        {
            try
            {
                CompanyStore retval = null;
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    CompanyStore profile = new POCOs.Company.CompanyStore();
                    profile.company_id = company_id;
                    // This call uses the Upsert method, spelled with a lowercase s, and casts its
                    // result to CompanyStore.
                    retval = (CompanyStore)conn.Upsert(person_id, company_id, profile);
                    if (company_store != null)
                    {
                        // The helper is static and takes the ids directly, not conn. The outer
                        // connection stays open while it runs.
                        retval = SELMELIN.Data.Helpers.Utilities_Data.SaveCompanyStoreDescription(company_store, person_id, company_id);
                    }
                }
                return retval;
            }
            catch (Exception ex)
            {
                // The "?." lets the log run when company_store is null. It records the company_id
                // held in company_store, not the company_id parameter.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:SaveCompanyProfile", company_store?.company_id.ToString());
                return null;
            }
        }

        #endregion

        #region Person Company Store Profile

        /// <summary>
        /// Follows the same two steps as GetCompanyProfile. A select on
        /// person_company_store_attribute_records acts as a gate, and only when it returns a list
        /// is fnGetPersonCompanyStoreAttributeRecords(company_id) queried and turned into a list.
        /// </summary>
        public List<CompanyStoreProfile> GetPersonCompanyStoreProfile(int company_id)
        {
            try
            {
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var query = new QueryExtender()
                    {
                        table = "person_company_store_attribute_records",
                        filter = new Dictionary<string, object>()
                        {
                            ["company_id"] = company_id,
                        }
                    };

                    var ret = conn.Select<CompanyStoreProfile>(query.GetExtender<CompanyStoreProfile>(dbType.Postgre));
                    // If the gate result is not a list, val stays the ExpandoObject, and the "as"
                    // cast at the return gives null.
                    if(ret is List<CompanyStoreProfile>)
                    {
                        using (var profileDyconn = conn.GetOpenConnection())
                        {
                            DynamicParameters dyParams = new DynamicParameters();
                            dyParams.Add("company_id", company_id);

                            // Dapper's Query is materialised with ToList, so the cast at the
                            // return succeeds and the connection can be closed safely afterwards.
                            val = profileDyconn.Query<CompanyStoreProfile>(@"SELECT * FROM fnGetPersonCompanyStoreAttributeRecords(@company_id);", dyParams).ToList();
                        }
                    }
                }

                return val as List<CompanyStoreProfile>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonCompanyStoreProfile", company_id.ToString());
                return null;
            }
        }

        #endregion

        #region Person Company Store

        /// <summary>
        /// Returns the person_company_store_attribute rows for the company directly, with no
        /// function call. It is null when the result is not a list or after a logged error.
        /// </summary>
        public List<PersonCompanyStoreAttribute> GetCompanyStoreProfile(int company_id)
        {
            try
            {
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var query = new QueryExtender()
                    {
                        table = "person_company_store_attribute",
                        filter = new Dictionary<string, object>()
                        {
                            ["company_id"] = company_id,
                        }
                    };

                    val = conn.Select<PersonCompanyStoreAttribute>(query.GetExtender<PersonCompanyStoreAttribute>(dbType.Postgre));
                }

                return val as List<PersonCompanyStoreAttribute>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreProfile", company_id.ToString());
                return null;
            }
        }

        #endregion

        #region Person Company Profile

        /// <summary>
        /// Filters person_company_attribute_records on both person_id and company_id. The error log
        /// records only person_id.
        /// </summary>
        public List<PersonCompanyAttribute> GetPersonCompanyProfile(int person_id, int company_id)
        {
            try
            {
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var query = new QueryExtender()
                    {
                        table = "person_company_attribute_records",
                        filter = new Dictionary<string, object>()
                        {
                            ["person_id"] = person_id,
                            ["company_id"] = company_id,
                        }
                    };

                    val = conn.Select<PersonCompanyAttribute>(query.GetExtender<PersonCompanyAttribute>(dbType.Postgre));
                }

                return val as List<PersonCompanyAttribute>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonCompanyProfile", person_id.ToString());
                return null;
            }
        }

        #endregion

        #region Company Store User
        /// <summary>
        /// Lists store users through the query built by GetCompanyStoreUserQuery(company_id,
        /// person_id, store_id). store_id defaults to 0 and is passed on to that query builder as
        /// given. GetExtender takes the extra arguments false, true, null and true, and Select
        /// takes false and true.
        /// </summary>
        public List<CompanyStoreUsers> GetCompanyStoreUser(int company_id, int person_id, int store_id = 0)
        {
            try
            {
                var extender = new QueryExtender
                {
                    filter = new Dictionary<string, object>()
                    {
                        ["person_company.company_id"] = company_id,
                        ["person_company.person_id"] = person_id,
                        ["person_company.is_deleted"] = false,
                    }
                };
                if (store_id > 0)
                {
                    extender.filter.Add("person_company.store_id", store_id);
                }

                dynamic ret = null;
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    ret = conn.Select(GetCompanyStoreUserQuery(company_id, person_id, store_id).GetExtender<CompanyStoreUsers>(dbType.Postgre, false, true, null, true), false, true);
                }

                // A result that is not a List<CompanyStoreUsers> comes back as null.
                return ret as List<CompanyStoreUsers>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreUser", person_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the first PersonCompany row for the person and company pair. It is null when
        /// none exists, when the result is not a list, or after a logged error.
        /// </summary>
        public PersonCompany GetPersonCompanyAssociation(int personID, int companyID)
        {
            PersonCompany retVal = null;
            try
            {
                using (var conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var query = new QueryExtender
                    {
                        filter = new Dictionary<string, object>()
                        {
                            ["person_id"] = personID,
                            ["company_id"] = companyID,
                        },
                    };

                    var ret = conn.Select<PersonCompany>(query.GetExtender<PersonCompany>(dbType.Postgre));
                    if (ret is List<PersonCompany> d)
                        retVal = d.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // The log records both ids in "name=value" form, so the failing pair can be read
                // from one entry.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetPersonCompanyAssociation", $"personID={personID}, companyID={companyID}");
                return null;
            }

            return retVal;

        }

        /// <summary>
        /// Looks up settings rows for companyID with option_id 25. If that gives a null or empty
        /// result, the same query runs again with company_id 99 and that result is returned, empty
        /// or not. Each stage has its own catch, and a failure in the first stage returns null
        /// without running the second.
        /// </summary>
        public List<CompanyStoreSettingList> GetCompanyStoreSettingsList(int companyID)
        {
            List<CompanyStoreSettingList> retVal = null;
            try
            {
                using (var conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var query = new QueryExtender()
                    {
                        filter = new Dictionary<string, object>()
                        {
                            ["company_id"] = companyID,
                            ["option_id"] = 25,
                        },
                    };

                    retVal = conn.Select<CompanyStoreSettingList>(query.GetExtender<CompanyStoreSettingList>(dbType.Postgre));

                }
            }
            catch(Exception ex)
            {
                // The "/1" suffix marks the first stage in the log; the second stage uses "/2".
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreSettingsList/1", $"companyID={companyID}");
                return null;
            }

            // Null and an empty list both go on to the second query. Example: companyID 12 with no
            // rows returns the rows for company_id 99.
            if (retVal != null && retVal.Count > 0)
                return retVal;

            try
            {
                using (var conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var query = new QueryExtender()
                    {
                        filter = new Dictionary<string, object>()
                        {
                            ["company_id"] = 99,
                            ["option_id"] = 25,
                        },
                    };

                    retVal = conn.Select<CompanyStoreSettingList>(query.GetExtender<CompanyStoreSettingList>(dbType.Postgre));

                }
            }
            catch (Exception ex)
            {
                // The log still records the caller's companyID, not 99.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStoreSettingsList/2", $"companyID={companyID}");
                return null;
            }

            return retVal;
        }

        //attributeType: 1 = Store Group
        public List<CompanyStore> GetCompanyStore(int companyID, int personID, int accessLevel, bool activeOnly = true, int attributeType = 0)
        {
            List<CompanyStore> retVal = null;
            try
            {
                using (var conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var query = new QueryExtender()
                    {
                        filter = new Dictionary<string, object>()
                        {
                            ["company_id"] = companyID,
                            ["person_id"] = personID,
                        },
                    };

                    // Example: with activeOnly false, the gate filter has only the two id keys.
                    if(activeOnly)
                        query.filter.Add("store_id_active", true);

                    var ret = conn.Select<CompanyStore>(query.GetExtender<CompanyStore>(dbType.Postgre));
                    if (ret is List<CompanyStore>)
                    {
                        using (var storeDyconn = conn.GetOpenConnection())
                        {
                            DynamicParameters dyParams = new DynamicParameters();
                            dyParams.Add("company_id", companyID);
                            dyParams.Add("person_id", personID);
                            // The parameter names must match the @ placeholders in the SQL text;
                            // attributeType keeps its camel-case name on both sides.
                            dyParams.Add("access_level", accessLevel);
                            dyParams.Add("attributeType", attributeType);

                            retVal = storeDyconn.Query<CompanyStore>(@"SELECT * FROM fg_get_company_store_dev(@company_id,@person_id,@access_level,@attributeType);", dyParams)?.ToList();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:GetCompanyStore", $"companyID={companyID}");
                return null;
            }

            // retVal stays null when the gate result is not a list.
            return retVal;
        }

        #endregion

        #region Company Setting

        /// <summary>
        /// Has no catch, so UpSert errors reach the caller. UpSert's return value is not used; the
        /// method returns the same settings instance it was given.
        /// </summary>
        public GeneralSettings UpdateCompanyGeneralSetting(GeneralSettings settings, int company_id, int person_id)
        {
            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                conn.UpSert(person_id, company_id, settings);
            }

            return settings;
        }


        /// <summary>
        /// Passes a company_id filter into CompanyHelpers.GetCompanyGeneralSettingsQuery. Select
        /// returns a dictionary of result lists keyed by name, and the method takes the first row
        /// under "fn_get_general_settings_base". It returns null when the result is not that
        /// dictionary type or is empty. Nothing is caught here.
        /// </summary>
        public GeneralSettings GetCompanyGeneralSetting(int person_id, int company_id)
        {
            GeneralSettings retval = null;
            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                QueryExtender queryExt = new QueryExtender()
                {
                    filter = new Dictionary<string, object>()
                    {
                        ["company_id"] = company_id
                    }
                };

                var ret = conn.Select(SELMELIN.Data.Data_Helpers.CompanyHelpers.GetCompanyGeneralSettingsQuery(person_id, company_id, queryExt));
                // Once the dictionary is not empty, the indexer needs
                // "fn_get_general_settings_base" to be one of its keys; otherwise it throws
                // KeyNotFoundException.
                if (ret is Dictionary<string, List<GeneralSettings>> && ((Dictionary<string, List<GeneralSettings>>)ret).Count > 0)
                    retval = ((Dictionary<string, List<GeneralSettings>>)ret)["fn_get_general_settings_base"].FirstOrDefault();
            }

            return retval;
        }

        /// <summary>
        /// The per-store overload: it adds store_id to the filter, builds the query with
        /// GetCompanyStoreGeneralSettingsQuery, and reads the
        /// "fn_get_general_settings_base_for_store" entry. It has the same null and empty rules as
        /// the overload above and no catch.
        /// </summary>
        public GeneralSettings GetCompanyGeneralSetting(int person_id, int company_id, int store_id)
        {
            GeneralSettings retval = null;
            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                QueryExtender queryExt = new QueryExtender()
                {
                    filter = new Dictionary<string, object>()
                    {
                        ["company_id"] = company_id,
                        ["store_id"] = store_id
                    }
                };

                var ret = conn.Select(SELMELIN.Data.Data_Helpers.CompanyHelpers.GetCompanyStoreGeneralSettingsQuery(person_id, company_id, queryExt));
                if (ret is Dictionary<string, List<GeneralSettings>> && ((Dictionary<string, List<GeneralSettings>>)ret).Count > 0)
                 retval = ((Dictionary<string, List<GeneralSettings>>)ret)["fn_get_general_settings_base_for_store"].FirstOrDefault();
            }
            return retval;
        }
        #endregion

        #region Mobile Device


        /// <summary>
        /// Registers a device for a person in a company in order. It fills missing identifiers on
        /// info from the payload, then resolves or creates the device row through
        /// AddOrUpdateDevice. Next it upserts a CompanyUsersMobileDevices link holding device_id,
        /// password, pin and deleted = false, and finally reads the link back by its id. It returns
        /// null if device resolution throws or yields 0.
        /// </summary>
        public CompanyUsersMobileDevices AddOrUpdateMobileDevice(int companyId, int personId, NotificationPayload payload, DeviceInfo info)
        {
            //First, Try to get/add the mobile_device
            int deviceId = 0;
            int mobileDeviceId = 0;
            // Identifiers already on info win; the payload fills only empty ones. Example:
            // info.uuid "" and payload.uuid "u1" set info.uuid to "u1", while a non-empty
            // info.player_id is kept.
            if ((info != null) && (!string.IsNullOrEmpty(payload.uuid) || !string.IsNullOrEmpty(payload.player_id)))
            {
                info.uuid = string.IsNullOrEmpty(info.uuid) ? payload.uuid : info.uuid;
                info.player_id = string.IsNullOrEmpty(info.player_id) ? payload.player_id : info.player_id;
            }

            try
            {
                // Only this step is inside a try. Its failure is logged with the uuid, or with the
                // player_id when the uuid is empty.
                deviceId = this.AddOrUpdateDevice(info);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddOrUpdateMobileDevice(info)", string.IsNullOrEmpty(info.uuid) ? info.player_id : info.uuid);
                return null;
            }

            // A device id of 0 stops the process before any link row is written.
            if (deviceId == 0)
                return null;

            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // The upsert has no catch, so its errors reach the caller. Its result is taken as
                // the link's mobile_device_id for the lookup that follows.
                mobileDeviceId = conn.Upsert(personId, companyId,
                new CompanyUsersMobileDevices()
                {
                    person_id = personId,
                    company_id = companyId,
                    device_id = deviceId,
                    password = payload.password,
                    pin = payload.pin,
                    deleted = false,
                });
            }

            return this.GetMobileDevicesById(mobileDeviceId);
        }

        //device_id currently is never passed from a Mobile device
        public int AddOrUpdateDevice(DeviceInfo info)
        {
            int device_id = info.device_id;

            //Have an UUID or player_id
            if ((device_id == 0) && (!string.IsNullOrEmpty(info.uuid) || !string.IsNullOrEmpty(info.player_id)))
            {
                DeviceInfo dbEntity = null;

                if (!string.IsNullOrEmpty(info.uuid))
                {
                    dbEntity = this.GetDeviceInfoByUUID(info.uuid);
                    //Matching UUID Found
                    if (dbEntity != null)
                        device_id = dbEntity.device_id; //Use this device with UUID (and maybe player_id)
                }
                // The "device_id == 0" check keeps a uuid match from being replaced by a player_id
                // match.
                if (!string.IsNullOrEmpty(info.player_id) && device_id == 0)
                {
                    dbEntity = this.GetDeviceInfoByPlayerID(info.player_id);
                    //Matching player_id Found
                    if (dbEntity != null)
                        device_id = dbEntity.device_id;  //Use this device with player_id (and maybe uuid)
                }
            } //if ((device_id == 0) && (!string.IsNullOrEmpty(info.uuid) || !string.IsNullOrEmpty(info.player_id)))
            else if (device_id > 0) //Have a device_id
            {
                //Get the Device by device_id...may determine that the device is changing (after DeViCe reset)
                DeviceInfo dbEntity = this.GetDeviceInfoById(device_id);
            
                //If we lookup by this device_id and no matching record is found, then ignore the device_id
                if (dbEntity == null)
                    device_id = 0;  // Set to 0 so a new record will be created
                else
                {
                    //Update the uuid or the player_id of the existing device...this device was likely reset
                    if (!string.IsNullOrEmpty(info.uuid))
                    {
                        dbEntity.uuid = info.uuid;                        
                    }
                    if (!string.IsNullOrEmpty(info.player_id))
                    {
                        dbEntity.player_id = info.player_id;
                    }
                    //Proceed to Insert/Update to the mobile_device table
                }
            }          

            StringBuilder sbInsert = new StringBuilder();
            StringBuilder sbUpdate = new StringBuilder();
            StringBuilder sbColumns = new StringBuilder();
            StringBuilder sbValues = new StringBuilder();
            DynamicParameters dyParams = new DynamicParameters();

            // The same device_id that chooses the statement here also chooses, further down, which
            // statement is executed.
            if (device_id == 0)
            {
                if (!string.IsNullOrEmpty(info.uuid))
                {
                    // Every field adds its column and its parameter name together, so the two
                    // lists stay in the same order. Each ends with a comma because the date
                    // columns always follow.
                    sbColumns.Append("uuid,");
                    sbValues.Append("@uuid,");
                    dyParams.Add("uuid", info.uuid);
                }
                if (!string.IsNullOrEmpty(info.device_screen))
                {
                    sbColumns.Append("device_screen,");
                    sbValues.Append("@device_screen,");
                    dyParams.Add("device_screen", info.device_screen);
                }
                if (!string.IsNullOrEmpty(info.os))			
                {
                    sbColumns.Append("os,");
                    sbValues.Append("@os,");
                    dyParams.Add("os", info.os);
                }
                if (!string.IsNullOrEmpty(info.device_type))		
                {
                    sbColumns.Append("device_type,");
                    sbValues.Append("@device_type,");
                    dyParams.Add("device_type", info.device_type);
                }
                if (!string.IsNullOrEmpty(info.device_model))		
                {
                    sbColumns.Append("device_model,");
                    sbValues.Append("@device_model,");
                    dyParams.Add("device_model", info.device_model);
                }	
                if (!string.IsNullOrEmpty(info.build_version))
                {
                    sbColumns.Append("build_version,");
                    sbValues.Append("@build_version,");
                    dyParams.Add("build_version", info.build_version);
                }
                if (!string.IsNullOrEmpty(info.player_id))	
                {
                    sbColumns.Append("player_id,");
                    sbValues.Append("@player_id,");
                    dyParams.Add("player_id", info.player_id);
                }
                if (!string.IsNullOrEmpty(info.current_location))
                {
                    sbColumns.Append("current_location,");
                    sbValues.Append("@current_location,");
                    dyParams.Add("current_location", info.current_location);
                }
                if (!string.IsNullOrEmpty(info.device_category))
                {
                    sbColumns.Append("device_category,");
                    sbValues.Append("@device_category,");
                    dyParams.Add("device_category", info.device_category);
                }
                if (!string.IsNullOrEmpty(info.app_version))	
                {
                    sbColumns.Append("app_version,");
                    sbValues.Append("@app_version,");
                    dyParams.Add("app_version", info.app_version);
                }

                // Example: uuid "u1" and os "ios" with the other fields empty give "INSERT INTO
                // mobile_devices (uuid,os,date_added,date_modified) VALUES(@uuid,@os,NOW(),NOW()".
                // The closing parenthesis is added when the statement runs.
                sbInsert.Append("INSERT INTO mobile_devices (")
                        .Append(sbColumns).Append("date_added,date_modified) ")
                        .Append("VALUES(")
                        .Append(sbValues).Append("NOW(),NOW()");
            } //if (device_id == 0)
            else
            {
                // Each SET item ends with ", " because date_modified=NOW() always comes last, so
                // no trailing comma has to be trimmed.
                if (!string.IsNullOrEmpty(info.uuid))
                {
                    sbColumns.Append("uuid = @uuid, ");
                    dyParams.Add("uuid", info.uuid);
                }
                if (!string.IsNullOrEmpty(info.device_screen))
                {
                    sbColumns.Append("device_screen = @device_screen, ");
                    dyParams.Add("device_screen", info.device_screen);
                }
                if (!string.IsNullOrEmpty(info.os))
                {
                    sbColumns.Append("os = @os, ");
                    dyParams.Add("os", info.os);
                }
                if (!string.IsNullOrEmpty(info.device_type))
                {
                    sbColumns.Append("device_type = @device_type, ");
                    dyParams.Add("device_type", info.device_type);
                }
                if (!string.IsNullOrEmpty(info.device_model))
                {
                    sbColumns.Append("device_model = @device_model, ");
                    dyParams.Add("device_model", info.device_model);
                }
                if (!string.IsNullOrEmpty(info.build_version))
                {
                        sbColumns.Append("build_version = @build_version, ");
                        dyParams.Add("build_version", info.build_version);
                }
                if (!string.IsNullOrEmpty(info.player_id))
                {
                        sbColumns.Append("player_id = @player_id, ");
                        dyParams.Add("player_id", info.player_id);
                }
                if (!string.IsNullOrEmpty(info.current_location))
                {
                        sbColumns.Append("current_location = @current_location, ");
                        dyParams.Add("current_location", info.current_location);
                }
                if (!string.IsNullOrEmpty(info.device_category))
                {
                        sbColumns.Append("device_category = @device_category, ");
                        dyParams.Add("device_category", info.device_category);
                }
                if (!string.IsNullOrEmpty(info.app_version))
                {
                        sbColumns.Append("app_version = @app_version, ");
                        dyParams.Add("app_version", info.app_version);
                }

                // Example: device_id 4 with only uuid set gives "UPDATE mobile_devices SET uuid =
                // @uuid, date_modified=NOW() WHERE device_id=@device_id RETURNING device_id;".
                sbUpdate.Append("UPDATE mobile_devices SET ")
                        .Append(sbColumns).Append("date_modified=NOW() ")
                        .Append("WHERE device_id=@device_id ").Append("RETURNING device_id;");

                dyParams.Add("device_id", device_id);
	        }

            int retVal = 0;
            // The write goes through the mobile database connection, the same database the three
            // DeviceInfo lookups read.
            using (var conn = ConnectionHelpers.GetMobileDBConnection())
            {
                if (device_id == 0)
                {
                    //Insert
                    sbInsert.Append(")RETURNING device_id AS device_id;");
                    // The closing parenthesis of VALUES is added only here, and the (int) cast
                    // needs the statement to return a row.
                    retVal = (int)conn.ExecuteScalar(sbInsert.ToString(), dyParams);

                }
                else
                { 
                    //Update
                    retVal = (int)conn.ExecuteScalar(sbUpdate.ToString(), dyParams);
                }
            }
            
            return retVal;
        }

        /// <summary>
        /// Returns the first device with this player_id. A null or empty id returns null without
        /// querying, although the connection is still opened. Nothing is caught.
        /// </summary>
        public DeviceInfo GetDeviceInfoByPlayerID(string playerId)
        {
            DeviceInfo retVal = null;
            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetMobileDBConnectionInfo()))
            {
                QueryExtender queryExt = new QueryExtender()
                {
                    filter = new Dictionary<string, object>()
                    {
                        ["player_id"] = playerId
                    }
                };


                if (!string.IsNullOrEmpty(playerId))
                {
                    var ret = conn.Select<DeviceInfo>(queryExt.GetExtender<DeviceInfo>(dbType.Postgre));
                    if (ret is List<DeviceInfo> d)
                        retVal = d.FirstOrDefault();
                }
            
            }
            return retVal;
        }

        /// <summary>
        /// Unlike the uuid and player_id lookups, this has no guard on the argument, so any id,
        /// including 0, is queried. It returns the first match or null.
        /// </summary>
        public DeviceInfo GetDeviceInfoById(int deviceId)
        {
            DeviceInfo retVal = null;
            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetMobileDBConnectionInfo()))
            {
                QueryExtender queryExt = new QueryExtender()
                {
                    filter = new Dictionary<string, object>()
                    {
                        ["device_id"] = deviceId
                    }
                };


                    var ret = conn.Select<DeviceInfo>(queryExt.GetExtender<DeviceInfo>(dbType.Postgre));
                    if (ret is List<DeviceInfo> d)
                        retVal = d.FirstOrDefault();
         
            }

            return retVal;
        }


        /// <summary>
        /// Returns the first device with this uuid; a null or empty uuid skips the query and
        /// returns null.
        /// </summary>
        public DeviceInfo GetDeviceInfoByUUID(string uuid)
        {
            DeviceInfo retVal = null;
            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetMobileDBConnectionInfo()))
            {
                QueryExtender queryExt = new QueryExtender()
                {
                    filter = new Dictionary<string, object>()
                    {
                        ["uuid"] = uuid
                    }
                };


                if (!string.IsNullOrEmpty(uuid))
                {
                    var ret = conn.Select<DeviceInfo>(queryExt.GetExtender<DeviceInfo>(dbType.Postgre));
                    if (ret is List<DeviceInfo> d)
                        retVal = d.FirstOrDefault();
                }

            }
            return retVal;
        }

        /// <summary>
        /// Reads one company-user device link by mobile_device_id from the mobile database.
        /// </summary>
        public CompanyUsersMobileDevices GetMobileDevicesById(int mobile_device_id)
        {
            // The empty instance is returned only when Select's result is not a list. A list with
            // no rows yields null through FirstOrDefault.
            CompanyUsersMobileDevices retval = new CompanyUsersMobileDevices();
            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetMobileDBConnectionInfo()))
            {
                QueryExtender queryExt = new QueryExtender()
                {
                    filter = new Dictionary<string, object>()
                    {
                        ["mobile_device_id"] = mobile_device_id
                    }
                };
                var ret = conn.Select<CompanyUsersMobileDevices>(queryExt.GetExtender<CompanyUsersMobileDevices>(dbType.Postgre));

                if (ret is List<CompanyUsersMobileDevices>)
                    retval = (CompanyUsersMobileDevices)(ret as List<CompanyUsersMobileDevices>).FirstOrDefault();
            }

            return retval;
        }


        /// <summary>
        /// Example: with adminRoleId 3, only role 3 is returned, its flag coming from the
        /// default_company_roles join and defaulting to false when no default row matches. With
        /// adminRoleId 0 or lower, GetAllCompanyRolesWithoutOwner returns every role of the
        /// company. There is no catch, so errors reach the caller.
        /// </summary>
        public List<CompanyRole> GetCompanyRoles(int companyId, int adminRoleId)
        {
            List<CompanyRole> retval = new List<CompanyRole>();
            using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                //If asking for the company's Owner Role...return only with default_role set to OWNER_ROLE when asked for
                //The companies' other roles...they are returned without the owner flag set...
                if (adminRoleId >= 1)
                {
                    //Since an admin 'role' is needed to delegate the Owner role to another person, only return Owner 
                    //role when adding a user to the Admin role...
                
                    var queryExt = new QueryExtender()
                    {
                        filter = new Dictionary<string, object>()
                        {
                            ["company_id"] = companyId,
                            ["cr.role_id"] = adminRoleId,
                        },
                        table = @"company_roles cr 
                                    left join default_company_roles dcr on cr.role_id = dcr.role_id and dcr.is_default = true",
                        fields = "cr.role_id,cr.role_name,cr.description,cr.attribute_1,cr.attribute_2,cr.attribute_3,cr.attribute_4,cr.date_time_created,cr.date_time_modified,cr.created_by_person_id,cr.modified_by_person_id,cr.is_deleted,coalesce(dcr.is_default,false)",

                    };
           
                    var dra = conn.Select<CompanyRole>(queryExt.GetExtender<CompanyRole>(dbType.Postgre));
                    if (dra is List<CompanyRole>)
                        retval = (List<CompanyRole>)dra;
                }
                else
                {
                    // The helper opens its own connection.
                    retval = CompanyManager.GetAllCompanyRolesWithoutOwner(companyId);
                }


            }

            return retval;
        }

        /// <summary>
        /// Marks a user's mobile device association as deleted...
        /// </summary>
        /// <param name="message">The mobile device association to delete...minimum is mobile_device_id and company_id</param>
        /// <param name="person_id">The person making the deletion</param>
        /// <returns></returns>
        public int DeleteMobileDeviceCompany(CompanyUsersMobileDevices message, int person_id)
        {
            // A null message returns 0 without touching the database.
            int retval = 0;
            if (message == null)
                return retval;

            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // This soft delete sets deleted on the caller's own object before the upsert,
                    // so the caller sees the change even if the upsert fails.
                    message.deleted = true;
                    conn.Upsert(person_id, message.company_id, message);
                    retval = 1;
                }
            }
            catch (Exception ex)
            {
                // Entries for this method are logged under the tag DeleteCompanyAnnouncement, with
                // the company id and mobile_device_id.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeleteCompanyAnnouncement", $"(message.company)id={message.company_id?.ToString()}, (message.message_to_id)={message.mobile_device_id.ToString()},");
                return 0;
            }


            return retval;


        }
    #endregion

        #region PYA Import


        /// <summary>
        /// Runs the caller's QueryExtender for PYABatchImport and returns the first row, or null
        /// when nothing matches or an error has been logged.
        /// </summary>
        public PYABatchImport GetPYABatch(QueryExtender query)
        {
            PYABatchImport retVal = null;

            try
            {
                using (var conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var ret = conn.Select<PYABatchImport>(query.GetExtender<PYABatchImport>(dbType.Postgre));
                    
                    if (ret is List<PYABatchImport>)
                    {
                        retVal = ((List<PYABatchImport>)ret).FirstOrDefault();
                    }
                }
            }
            catch (Exception e)
            {
                // The log id is the text of the first filter value, or an empty string when that
                // value is null.
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:GetPYABatch", query.filter.Values.FirstOrDefault()!=null ? query.filter.Values.FirstOrDefault().ToString() : "");
                return null;
            }

            return retVal;

        }


        /// <summary>
        /// Creates the batch through conn.New and returns the created entity. On an exception it
        /// logs and returns the batch it was given, so a failure cannot be told from success by a
        /// null result.
        /// </summary>
        public PYABatchImport NewPYABatch(PYABatchImport batch, int companyId, int personId)
        {

            try
            {
                using (var conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    batch = (PYABatchImport)conn.New<PYABatchImport>(personId, companyId, batch);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:NewPYABatch", batch.pya_batch_id.ToString());
            }

            return batch;

        }
        /// <summary>
        /// Upserts the batch. As in NewPYABatch, a failure is logged and the batch that was passed
        /// in is returned instead of null.
        /// </summary>
        public PYABatchImport SavePYABatch(PYABatchImport batch, int companyId, int personId)
        {

            try
            {
                using (var conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    batch = (PYABatchImport)conn.UpSert<PYABatchImport>(personId, companyId, batch);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:SavePYABatch", batch.pya_batch_id.ToString());
            }

            return batch;

        }

        /// <summary>
        /// Returns 1 from inside the using block once Delete raises no exception, and 0 after
        /// logging one.
        /// </summary>
        public int DeletePYABatch(PYABatchImport batch)
        {
            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    conn.Delete<PYABatchImport>(batch);
                    return 1;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:DeletePYABatch", batch.pya_batch_id.ToString());
                return 0;
            }

        }
        #endregion
    }
}
