/*
 * Reads and writes scorecard configuration records (categories, period templates and their items,
 * KPI scale templates and items, ranking parameters, KPIs and KPI scale items), scoped to the
 * company of the logged-in user in CurrentProfile. Every AddUpdate method follows one flow: stamp
 * creation audit fields on a first save, look up matching rows by login company and id through a
 * PagingExtender filter, and upsert only when no row or exactly one row with the same id is found,
 * otherwise return null. Deletes are soft and set is_deleted, and most raw SQL reads leave flagged
 * rows out. Each database call opens and disposes its own SQLExecute connection, and errors are
 * logged through ErrorHandler and turned into null or false. Scorecard lists and details come from
 * a ScorecardManagementService built per call from configuration connection strings and the shared
 * context.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using System.Dynamic;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.ScorecardsNew;
using System.Linq;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using System.IO;
using C1.C1Excel;
using System.Drawing;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using System.Configuration;

namespace SELMELIN.Data
{
    /// <summary>
    /// Keeps no per-call state besides the injected context. Company scoping and audit stamps are
    /// read from CurrentProfile.LoginUser each time a method runs, so results depend on that
    /// ambient user rather than on arguments, except where a method takes the company explicitly.
    /// </summary>
    public class ScorecardNewManager
    {
        #region Variables
        /// <summary>
        /// The SQLExecute queries below do not use this context, since they open their own
        /// connections from ConnectionHelpers. It is only passed on to ScorecardManagementService
        /// and AuthorizationManager in the scorecard methods.
        /// </summary>
        private ApplicationDbContext db { get; set; }
        #endregion
        /// <summary>
        /// Stores the caller's context as given and never disposes it, so the caller keeps
        /// ownership and must keep it alive while the scorecard methods are in use.
        /// </summary>
        public ScorecardNewManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        #region CategoriesManagements

        /// <summary>
        /// Inserts or updates one category for the login company and returns the value produced by
        /// UpSert. It returns null when the lookup finds more than one match, or a single row with
        /// a different id, and when any step throws. The argument is modified in place, because its
        /// audit fields are written before the save.
        /// </summary>
        public CategoryManagement AddUpdateCategoriesManagement(CategoryManagement cdep)
        {
            try
            {
                // A create_user of zero or below marks a record that has never been saved, so the
                // creation date and creator are set once. Example: create_user 0 receives the
                // login person_id and the current time, while create_user 7 keeps its original
                // stamps on every later save.
                if (cdep.create_user <= 0)
                {
                    cdep.create_date = DateTime.Now;
                    cdep.create_user = CurrentProfile.LoginUser.person_id;
                }

                // The paging values only fill out the extender. The lookup itself is defined by
                // the two equality filters, which restrict the select to rows of the login company
                // whose id equals cdep.id.
                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            // The company comes from the login profile, not from cdep.company_id,
                            // so the existence check is scoped to the current user's company
                            // whatever the record carries.
                            key = "company_id",
                            mark = "equals",
                            value = CurrentProfile.LoginUser.company.ToString(),
                        },
                        new FilterNode
                        {
                            key = "id",
                            mark = "equals",
                            value = cdep.id.ToString(),
                        },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // The connection is disposed when the using block ends, including when an
                // exception leaves it for the catch below.
                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<CategoryManagement> rs = dbe.Select<CategoryManagement>(pe.GetExtender<CategoryManagement>(dbType.Postgres));

                    // The save goes ahead when no row matches, or when exactly one row matches and
                    // has the same id. With two or more matching rows the write is skipped and the
                    // method falls through to return null. Example: an empty rs leads to the
                    // upsert, and one row with id 5 against cdep.id 5 also leads to the upsert.
                    if (rs.Count == 0 || (rs.Count == 1 && cdep.id == rs[0].id))
                    {
                        // The last-change stamps are written on every save that reaches this
                        // point, inserts included, so a new record carries both creation and
                        // last-change values.
                        cdep.last_update = DateTime.Now;
                        cdep.last_user = CurrentProfile.LoginUser.person_id;

                        // The value returned by UpSert replaces cdep, and that value is what the
                        // caller receives.
                        cdep = dbe.UpSert<CategoryManagement>(cdep, null);
                        return cdep;
                    }
                }
                // Reached only when the lookup returned several rows, or one row whose id differs
                // from cdep.id.
                return null;
            }
            catch (Exception ex)
            {
                // The failure is logged with the method tag and an empty detail, then reported as
                // null. That is the same value used for the skipped-write case, so callers cannot
                // tell the two apart.
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateCategoriesManagement", "");
                return null;
            }
        }

        /// <summary>
        /// Saves each category in turn through AddUpdateCategoriesManagement, each with its own
        /// connection and no shared transaction, so earlier saves stay written if a later one
        /// fails. Entries that come back null are dropped, so the result can be shorter than the
        /// input and positions no longer line up with it.
        /// </summary>
        public List<CategoryManagement> AddUpdateCategoriesManagements(List<CategoryManagement> cdeps)
        {
            try
            {
                var newList = new List<CategoryManagement>();
                // A null list throws here and the catch returns null. An empty list gives an empty
                // result without touching the database.
                foreach(CategoryManagement cdep in cdeps)
                {
                    CategoryManagement cm = AddUpdateCategoriesManagement(cdep);
                    if (cm != null)
                    {
                        newList.Add(cm);
                    }
                }
                return newList;
            }
            catch (Exception ex)
            {
                // Reached only for errors outside the per-item call, because
                // AddUpdateCategoriesManagement catches every exception itself and returns null.
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateCategoriesManagements", "");
                return null;
            }
        }

        /// <summary>
        /// Soft-deletes by setting is_deleted on the row with cdep.id. Only the id is read from the
        /// argument, and the company comes from the login profile, so an id that belongs to another
        /// company changes no row.
        /// </summary>
        public bool DeleteCategoriesManagement(CategoryManagement cdep)
        {
            try
            {
                string query = String.Format(@"UPDATE scn_category_management
                                                    SET is_deleted = 'true'
                                                    where id = {0} AND company_id = {1}", cdep.id, CurrentProfile.LoginUser.company);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The update runs through Query and its result is discarded. The method
                    // therefore returns true whether or not a row was changed, and false means
                    // only that an exception was thrown.
                    dbe.Query<CategoryManagement>(query);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:DeleteCategoriesManagement", "");
                return false;
            }
        }

        /// <summary>
        /// Returns the login company's categories that are not soft-deleted, ordered by order_no,
        /// as the list from Query typed as dynamic. Returns null on error.
        /// </summary>
        public dynamic GetAllCategories()
        {
            try
            {
                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string query = @"SELECT * FROM scn_category_management "
                                  + "WHERE company_id = " + CurrentProfile.LoginUser.company.ToString()
                                  + " AND is_deleted = 'false' "
                                  + "ORDER BY order_no";

                    return dbe.Query<CategoryManagement>(query);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GetAllCategories", "");
                return null;
            }
        }

        #endregion // CategoriesManagements
        #region PeriodsQuartalsTemplates

        /// <summary>
        /// Returns true when another record of cdep.company_id already uses cdep.code. The row with
        /// cdep's own id is excluded, so a record never clashes with itself. Example: with a stored
        /// row {id 3, code Q1}, cdep {id 5, code Q1} gives true and cdep {id 3, code Q1} gives
        /// false.
        /// </summary>
        public bool GetUniqueCodeByID(PeriodsQuartalsTemplates cdep)
        {
            try
            {
                List<PeriodsQuartalsTemplates> rs = new List<PeriodsQuartalsTemplates>();

                // Reads every template of that company, soft-deleted rows included, and the
                // comparison is done in memory. This method uses cdep.company_id rather than the
                // login company.
                string query = String.Format(@"SELECT * FROM scn_periods_quartals_templates "
                                             + "WHERE company_id = {0}", cdep.company_id.ToString());

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    rs = dbe.Query<PeriodsQuartalsTemplates>(query);
                }

                // The company_id condition repeats the SQL filter. A clash needs an equal code and
                // a different id.
                return rs.Any(item => item.code == cdep.code && item.id != cdep.id && item.company_id == cdep.company_id);
            }
            catch (Exception ex)
            {
                // An error returns false, which is the same answer as "no other record uses this
                // code".
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GetUniqueCodeByID", "");
                return false;
            }
        }

        /// <summary>
        /// Uses the same lookup-then-upsert flow as AddUpdateCategoriesManagement, here for a
        /// period template. Audit stamps go onto the argument, existence is checked by login
        /// company and id, the save runs only on zero matches or one match with the same id, and
        /// otherwise the result is null.
        /// </summary>
        public PeriodsQuartalsTemplates AddUpdatePeriodsQuartalsTemplates(PeriodsQuartalsTemplates cdep)
        {
            try
            {
                if (cdep.create_user <= 0)
                {
                    cdep.create_date = DateTime.Now;
                    cdep.create_user = CurrentProfile.LoginUser.person_id;
                }

                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = CurrentProfile.LoginUser.company.ToString(),
                        },
                        new FilterNode
                        {
                            key = "id",
                            mark = "equals",
                            value = cdep.id.ToString(),
                        },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<PeriodsQuartalsTemplates> rs = dbe.Select<PeriodsQuartalsTemplates>(pe.GetExtender<PeriodsQuartalsTemplates>(dbType.Postgres));

                    if (rs.Count == 0 || (rs.Count == 1 && cdep.id == rs[0].id))
                    {
                        cdep.last_update = DateTime.Now;
                        cdep.last_user = CurrentProfile.LoginUser.person_id;

                        // The upserted template replaces the argument as the returned value, so a
                        // caller saving items afterwards should read the id from this result.
                        cdep = dbe.UpSert<PeriodsQuartalsTemplates>(cdep, null);
                        return cdep;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdatePeriodsQuartalsTemplates", "");
                return null;
            }
        }

        /// <summary>
        /// Saves period templates one by one through AddUpdatePeriodsQuartalsTemplates and keeps
        /// only the non-null results. Nothing is rolled back when a later item fails.
        /// </summary>
        public List<PeriodsQuartalsTemplates> AddUpdatePeriodsQuartalsTemplatess(List<PeriodsQuartalsTemplates> cdeps)
        {
            try
            {
                var newList = new List<PeriodsQuartalsTemplates>();
                foreach (PeriodsQuartalsTemplates cdep in cdeps)
                {
                    var pqt = AddUpdatePeriodsQuartalsTemplates(cdep);
                    if (pqt != null)
                    {
                        newList.Add(pqt);
                    }
                }
                return newList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdatePeriodsQuartalsTemplatess", "");
                return null;
            }
        }

        /// <summary>
        /// Soft-deletes a single period template in the login company. Item templates that
        /// reference it through periods_quartals_templates_id are not updated by this statement.
        /// </summary>
        public bool DeletePeriodsQuartalsTemplates(PeriodsQuartalsTemplates cdep)
        {
            try
            {
                string query = String.Format(@"UPDATE scn_periods_quartals_templates
                                                    SET is_deleted = 'true'
                                                    where id = {0} AND company_id = {1}", cdep.id, CurrentProfile.LoginUser.company);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbe.Query<PeriodsQuartalsTemplates>(query);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:DeletePeriodsQuartalsTemplates", "");
                return false;
            }
        }

        /// <summary>
        /// Loads one period template by id within the login company. No is_deleted condition is
        /// added here, so only the company and id filters decide the match.
        /// </summary>
        public PeriodsQuartalsTemplates getPeriodsQuartalsTemplateByID(int template_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = CurrentProfile.LoginUser.company.ToString(),
                        },
                        new FilterNode
                        {
                            key = "id",
                            mark = "equals",
                            value = template_id.ToString(),
                        },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<PeriodsQuartalsTemplates> rs = null;

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    rs = dbe.Select<PeriodsQuartalsTemplates>(pe.GetExtender<PeriodsQuartalsTemplates>(dbType.Postgres));
                }

                // When no row matches, indexing throws ArgumentOutOfRangeException, which the
                // catch logs together with the id and turns into null. When several rows come
                // back, the first one is used.
                return rs[0];
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:getPeriodsQuartalsTemplateByID", template_id.ToString());
                return null;
            }
        }

        #endregion
        #region PeriodItemTemplates

        /// <summary>
        /// Saves a period item template the same way as the other AddUpdate methods, but the lookup
        /// also filters by periods_quartals_templates_id. A matching row must therefore belong to
        /// the same parent template as well as the same company and id.
        /// </summary>
        public PeriodItemTemplates AddUpdatePeriodItemTemplates(PeriodItemTemplates cdep)
        {
            try
            {
                if (cdep.create_user <= 0)
                {
                    cdep.create_date = DateTime.Now;
                    cdep.create_user = CurrentProfile.LoginUser.person_id;
                }

                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = CurrentProfile.LoginUser.company.ToString(),
                        },
                        new FilterNode
                        {
                            key = "id",
                            mark = "equals",
                            value = cdep.id.ToString(),
                        },
                        new FilterNode
                        {
                            key = "periods_quartals_templates_id",
                            mark = "equals",
                            value = cdep.periods_quartals_templates_id.ToString(),
                        },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<PeriodItemTemplates> rs = dbe.Select<PeriodItemTemplates>(pe.GetExtender<PeriodItemTemplates>(dbType.Postgres));

                    // Because of the parent filter, a row with this id under a different parent is
                    // not found, and the record passes through the zero-match branch to the
                    // upsert.
                    if (rs.Count == 0 || (rs.Count == 1 && cdep.id == rs[0].id))
                    {
                        cdep.last_update = DateTime.Now;
                        cdep.last_user = CurrentProfile.LoginUser.person_id;

                        cdep = dbe.UpSert<PeriodItemTemplates>(cdep, null);
                        return cdep;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdatePeriodItemTemplates", "");
                return null;
            }
        }

        /// <summary>
        /// Saves each period item template independently through AddUpdatePeriodItemTemplates and
        /// drops the failures. The output order follows the input among the items that succeeded.
        /// </summary>
        public List<PeriodItemTemplates> AddUpdatePeriodItemTemplatess(List<PeriodItemTemplates> cdeps)
        {
            try
            {
                var newList = new List<PeriodItemTemplates>();
                foreach (PeriodItemTemplates cdep in cdeps)
                {
                    var pqt = AddUpdatePeriodItemTemplates(cdep);
                    if (pqt != null)
                    {
                        newList.Add(pqt);
                    }
                }
                return newList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdatePeriodItemTemplatess", "");
                return null;
            }
        }

        /// <summary>
        /// Flags one period item template as deleted in the login company and returns true unless
        /// the statement throws.
        /// </summary>
        public bool DeletePeriodItemTemplates(PeriodItemTemplates cdep)
        {
            try
            {
                string query = String.Format(@"UPDATE scn_period_item_templates
                                                    SET is_deleted = 'true'
                                                    where id = {0} AND company_id = {1}", cdep.id, CurrentProfile.LoginUser.company);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbe.Query<PeriodItemTemplates>(query);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:DeletePeriodItemTemplates", "");
                return false;
            }
        }

        #endregion // PeriodItemTemplates
        #region KpiScaleTemplates

        /// <summary>
        /// Saves a KPI scale template with the shared flow: creation stamps on the first save,
        /// lookup by login company and id, then an upsert on zero matches or one match with the
        /// same id, and null otherwise.
        /// </summary>
        public KpiScaleTemplates AddUpdateKpiScaleTemplates(KpiScaleTemplates cdep)
        {
            try
            {
                if (cdep.create_user <= 0)
                {
                    cdep.create_date = DateTime.Now;
                    cdep.create_user = CurrentProfile.LoginUser.person_id;
                }

                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = CurrentProfile.LoginUser.company.ToString(),
                        },
                        new FilterNode
                        {
                            key = "id",
                            mark = "equals",
                            value = cdep.id.ToString(),
                        },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<KpiScaleTemplates> rs = dbe.Select<KpiScaleTemplates>(pe.GetExtender<KpiScaleTemplates>(dbType.Postgres));

                    if (rs.Count == 0 || (rs.Count == 1 && cdep.id == rs[0].id))
                    {
                        cdep.last_update = DateTime.Now;
                        cdep.last_user = CurrentProfile.LoginUser.person_id;

                        cdep = dbe.UpSert<KpiScaleTemplates>(cdep, null);
                        return cdep;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateKpiScaleTemplates", "");
                return null;
            }
        }

        /// <summary>
        /// Saves a list of KPI scale templates one at a time. An item that fails or is skipped is
        /// simply missing from the returned list.
        /// </summary>
        public List<KpiScaleTemplates> AddUpdateKpiScaleTemplatess(List<KpiScaleTemplates> cdeps)
        {
            try
            {
                var newList = new List<KpiScaleTemplates>();
                foreach (KpiScaleTemplates cdep in cdeps)
                {
                    var pqt = AddUpdateKpiScaleTemplates(cdep);
                    if (pqt != null)
                    {
                        newList.Add(pqt);
                    }
                }
                return newList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateKpiScaleTemplatess", "");
                return null;
            }
        }

        /// <summary>
        /// Soft-deletes one KPI scale template. Its scale item templates, which are linked by
        /// kpi_scale_templates_id, keep their is_deleted value.
        /// </summary>
        public bool DeleteKpiScaleTemplates(KpiScaleTemplates cdep)
        {
            try
            {
                string query = String.Format(@"UPDATE scn_kpi_scale_templates
                                                    SET is_deleted = 'true'
                                                    where id = {0} AND company_id = {1}", cdep.id, CurrentProfile.LoginUser.company);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbe.Query<KpiScaleTemplates>(query);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:DeleteKpiScaleTemplates", "");
                return false;
            }
        }

        /// <summary>
        /// Loads one KPI scale template by id in the login company through the same two equality
        /// filters used by the save.
        /// </summary>
        public KpiScaleTemplates getKpiScaleTemplateByID(int template_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = CurrentProfile.LoginUser.company.ToString(),
                        },
                        new FilterNode
                        {
                            key = "id",
                            mark = "equals",
                            value = template_id.ToString(),
                        },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                List<KpiScaleTemplates> rs = null;

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    rs = dbe.Select<KpiScaleTemplates>(pe.GetExtender<KpiScaleTemplates>(dbType.Postgres));
                }

                // An empty result makes this index throw, and the catch logs the template id and
                // returns null. With several rows, the first one is returned.
                return rs[0];
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:getKpiScaleTemplateByID", template_id.ToString());
                return null;
            }
        }

        #endregion
        #region KpiScaleItemTemplates

        /// <summary>
        /// Saves a scale item template. The lookup adds kpi_scale_templates_id to the company and
        /// id filters, so only a row under the same scale template counts as a match.
        /// </summary>
        public KpiScaleItemTemplates AddUpdateKpiScaleItemTemplates(KpiScaleItemTemplates cdep)
        {
            try
            {
                if (cdep.create_user <= 0)
                {
                    cdep.create_date = DateTime.Now;
                    cdep.create_user = CurrentProfile.LoginUser.person_id;
                }

                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = CurrentProfile.LoginUser.company.ToString(),
                        },
                        new FilterNode
                        {
                            key = "id",
                            mark = "equals",
                            value = cdep.id.ToString(),
                        },
                        new FilterNode
                        {
                            key = "kpi_scale_templates_id",
                            mark = "equals",
                            value = cdep.kpi_scale_templates_id.ToString(),
                        },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<KpiScaleItemTemplates> rs = dbe.Select<KpiScaleItemTemplates>(pe.GetExtender<KpiScaleItemTemplates>(dbType.Postgres));

                    // An existing row with this id under another scale template is not returned by
                    // the three filters, so that case also takes the zero-match branch.
                    if (rs.Count == 0 || (rs.Count == 1 && cdep.id == rs[0].id))
                    {
                        cdep.last_update = DateTime.Now;
                        cdep.last_user = CurrentProfile.LoginUser.person_id;

                        cdep = dbe.UpSert<KpiScaleItemTemplates>(cdep, null);
                        return cdep;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateKpiScaleItemTemplates", "");
                return null;
            }
        }

        /// <summary>
        /// Batch form of AddUpdateKpiScaleItemTemplates, with one connection per item and null
        /// results left out of the returned list.
        /// </summary>
        public List<KpiScaleItemTemplates> AddUpdateKpiScaleItemTemplatess(List<KpiScaleItemTemplates> cdeps)
        {
            try
            {
                var newList = new List<KpiScaleItemTemplates>();
                foreach (KpiScaleItemTemplates cdep in cdeps)
                {
                    var pqt = AddUpdateKpiScaleItemTemplates(cdep);
                    if (pqt != null)
                    {
                        newList.Add(pqt);
                    }
                }
                return newList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateKpiScaleItemTemplatess", "");
                return null;
            }
        }

        /// <summary>
        /// Marks one scale item template as deleted for the login company, and returns true even
        /// when no row had that id.
        /// </summary>
        public bool DeleteKpiScaleItemTemplates(KpiScaleItemTemplates cdep)
        {
            try
            {
                string query = String.Format(@"UPDATE scn_kpi_scale_item_templates
                                                    SET is_deleted = 'true'
                                                    where id = {0} AND company_id = {1}", cdep.id, CurrentProfile.LoginUser.company);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbe.Query<KpiScaleItemTemplates>(query);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:DeleteKpiScaleItemTemplates", "");
                return false;
            }
        }

        /// <summary>
        /// Lists the non-deleted scale items of one scale template. The company is taken from the
        /// company_id argument as text rather than from the login profile.
        /// </summary>
        public dynamic SearchKpiScaleItemTemplate(int kpi_scale_templates_id, string company_id)
        {
            try
            {
                int companyId;
                // The parse runs before any connection is opened. Example: "12" becomes 12, while
                // "12a" or null returns null at once.
                if (!int.TryParse(company_id, out companyId))
                {
                    return null;
                }

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string query = "SELECT * FROM scn_kpi_scale_item_templates "
                                + "WHERE kpi_scale_templates_id = "
                                + kpi_scale_templates_id + " AND "
                                + "company_id = " + companyId + " AND "
                                + "is_deleted = 'false'";

                    return dbe.Query<KpiScaleItemTemplates>(query);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:SearchKpiScaleItemTemplate", "");
                return null;
            }
        }

        #endregion
        #region RankingParametersManagement

        /// <summary>
        /// Returns the login company's non-deleted ranking parameters in the order the database
        /// delivers them, with no sorting applied, or null on error.
        /// </summary>
        public List<RankingParametersManagement> GetAllRankingParameters()
        {
            try
            {
                List<RankingParametersManagement> rs = null;
                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string stm = String.Format(@"SELECT * FROM scn_ranking_parameters_management WHERE is_deleted = 'false' AND company_id = {0}",
                        CurrentProfile.LoginUser.company.ToString());

                    rs = dbe.Query<RankingParametersManagement>(stm);
                }
                return rs; 
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GetAllRankingParameters", CurrentProfile.LoginUser.company.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves a ranking parameter with the shared lookup-then-upsert flow, scoped to the login
        /// company and cdep.id, and returns null when more than one row or a mismatching row is
        /// found.
        /// </summary>
        public RankingParametersManagement AddUpdateRankingParametersManagement(RankingParametersManagement cdep)
        {
            try
            {
                if (cdep.create_user <= 0)
                {
                    cdep.create_date = DateTime.Now;
                    cdep.create_user = CurrentProfile.LoginUser.person_id;
                }

                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = CurrentProfile.LoginUser.company.ToString(),
                        },
                        new FilterNode
                        {
                            key = "id",
                            mark = "equals",
                            value = cdep.id.ToString(),
                        },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<RankingParametersManagement> rs = dbe.Select<RankingParametersManagement>(pe.GetExtender<RankingParametersManagement>(dbType.Postgres));

                    if (rs.Count == 0 || (rs.Count == 1 && cdep.id == rs[0].id))
                    {
                        cdep.last_update = DateTime.Now;
                        cdep.last_user = CurrentProfile.LoginUser.person_id;

                        cdep = dbe.UpSert<RankingParametersManagement>(cdep, null);
                        return cdep;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateRankingParametersManagement", "");
                return null;
            }
        }

        /// <summary>
        /// Saves several ranking parameters one after another and returns only those that were
        /// written.
        /// </summary>
        public List<RankingParametersManagement> AddUpdateRankingParametersManagements(List<RankingParametersManagement> cdeps)
        {
            try
            {
                var newList = new List<RankingParametersManagement>();
                foreach (RankingParametersManagement cdep in cdeps)
                {
                    var pqt = AddUpdateRankingParametersManagement(cdep);
                    if (pqt != null)
                    {
                        newList.Add(pqt);
                    }
                }
                return newList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateRankingParametersManagements", "");
                return null;
            }
        }

        /// <summary>
        /// Soft-deletes one ranking parameter. Links to it in scn_scorecard_ranking are not
        /// changed, but GetAllRankingParametersByScorecardId stops returning it because the outer
        /// query requires is_deleted false.
        /// </summary>
        public bool DeleteRankingParametersManagement(RankingParametersManagement cdep)
        {
            try
            {
                string query = String.Format(@"UPDATE scn_ranking_parameters_management
                                                    SET is_deleted = 'true'
                                                    where id = {0} AND company_id = {1}", cdep.id, CurrentProfile.LoginUser.company);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbe.Query<RankingParametersManagement>(query);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:DeleteRankingParametersManagement", "");
                return false;
            }
        }

        /// <summary>
        /// Returns the ranking parameters linked to one scorecard, sorted by mapping_name, or null
        /// on error.
        /// </summary>
        public List<RankingParametersManagement> GetAllRankingParametersByScorecardId(int scorecard_id)
        {
            try
            {
                List<RankingParametersManagement> rs = null;
                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The subquery takes ranking_parameter_id values from the non-deleted links of
                    // this scorecard, and the outer query keeps the non-deleted parameters among
                    // them. Placeholder {0} is used in both parts, so links and parameters must
                    // belong to the login company. Example: links to parameters 4 and 9, with 9
                    // deleted, return only parameter 4.
                    string stm = String.Format(@"SELECT * FROM scn_ranking_parameters_management WHERE company_id = {0} and is_deleted = false AND id IN (SELECT ranking_parameter_id FROM scn_scorecard_ranking WHERE company_id = {0} AND scorecard_id = {1} AND is_deleted = false) ORDER BY mapping_name", 
                        CurrentProfile.LoginUser.company.ToString(), scorecard_id);
                    
                    rs = dbe.Query<RankingParametersManagement>(stm);
                }
                return rs;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GetAllRankingParameters", CurrentProfile.LoginUser.company.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds a workbook from TemplateRankings.xlsx in templateFolderPath, with one header cell
        /// for each ranking parameter linked to the scorecard, and returns it in a new
        /// MemoryStream. Returns null when no columns remain or when any step throws.
        /// </summary>
        public MemoryStream GenerateTemplateRankingsXlsx(string templateFolderPath, int scorecard_id)
        {
            try
            {
                List<RankingParametersManagement> rankingColumns = this.GetAllRankingParametersByScorecardId(scorecard_id);
                // When the scorecard's ranking_calculation is true, parameters with calculation_id
                // 1 and 2 are left out of the columns. If the basic info comes back null, this
                // property access throws and the catch ends the method with null.
                if (this.GetScorecardBasicInfoById(scorecard_id).ranking_calculation == true)
                {
                   // FirstOrDefault picks only the first match, so one entry per calculation_id is
                   // removed. When there is no match, Remove receives null and leaves a list
                   // without null entries unchanged. Example: calculation_ids 1, 1, 2, 3 leave 1
                   // and 3.
                   rankingColumns.Remove(rankingColumns.Where(x => x.calculation_id == 1).FirstOrDefault());
                   rankingColumns.Remove(rankingColumns.Where(x => x.calculation_id == 2).FirstOrDefault());
                }
                // An empty list, whether from the query or after the removals, skips the workbook
                // and falls through to return null. A null list throws at its first use and also
                // ends in null through the catch.
                if (rankingColumns.Count > 0)
                {
                    // The file name is joined with a backslash, so templateFolderPath is expected
                    // without a trailing separator.
                    var fullPathOrigin = templateFolderPath + "\\TemplateRankings.xlsx";
                    var book = new C1XLBook();
                    book.Load(fullPathOrigin, FileFormat.OpenXml);

                    // The header style uses centered bold text in white on a grey 165, 165, 165
                    // background, with double borders on all four sides. The bold font keeps the
                    // family and size of the style's default font.
                    var headStyle = new XLStyle(book);
                    headStyle.AlignHorz = XLAlignHorzEnum.Center;
                    headStyle.AlignVert = XLAlignVertEnum.Center;
                    headStyle.Font = new Font(headStyle.Font.FontFamily, headStyle.Font.Size, FontStyle.Bold);
                    headStyle.BorderRight = XLLineStyleEnum.Double;
                    headStyle.BorderBottom = XLLineStyleEnum.Double;
                    headStyle.BorderLeft = XLLineStyleEnum.Double;
                    headStyle.BorderTop = XLLineStyleEnum.Double;
                    headStyle.BackColor = Color.FromArgb(165, 165, 165);
                    headStyle.ForeColor = Color.White;

                    // Only the first sheet is written, and everything else in the template stays
                    // as loaded.
                    var sheet = book.Sheets[0];

                    // Column 0 of row 0 is left as it is in the template, so headers start at
                    // column 1. Example: parameters A, B and C fill columns 1, 2 and 3 of the
                    // first row.
                    var rankingCol = 1;
                    foreach (var c in rankingColumns)
                    {
                        sheet[0, rankingCol].Value = c.mapping_name;
                        sheet[0, rankingCol].Style = headStyle;
                        // Each header column is set to 190 pixels, converted to twips for the
                        // sheet's width property.
                        sheet.Columns[rankingCol].Width = C1XLBook.PixelsToTwips(190);
                        rankingCol++;
                    }

                    // The stream is returned open and becomes the caller's to dispose.
                    MemoryStream stream = new MemoryStream();
                    book.Save(stream, FileFormat.OpenXml);
                    return stream;
                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GenerateTemplateRankingsXlsx", "");
            }
            // Reached for an empty column list and after a logged exception.
            return null;
        }

        #endregion
        #region KpiManagement

        /// <summary>
        /// Soft-deletes the scn_kpi rows with this id in the login company. getKpiManagementById
        /// reads several versions under one id, and this statement flags all of them at once.
        /// </summary>
        public bool DeleteKpiManagement(KpiManagement cdep)
        {
            try
            {
                string query = String.Format(@"UPDATE scn_kpi
                                                    SET is_deleted = 'true'
                                                    where id = {0} AND company_id = {1}", cdep.id, CurrentProfile.LoginUser.company);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbe.Query<KpiManagement>(query);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:DeleteKpiManagement", "");
                return false;
            }
        }

        /// <summary>
        /// Returns the newest live version of a KPI. The first query finds the highest version
        /// among the non-deleted rows with this id in the login company, and the second reads the
        /// rows of that version. Example: versions 1, 2 and 3, with 3 deleted, give version 2.
        /// </summary>
        public KpiManagement getKpiManagementById(int id)
        {
            try
            {
                List<KpiManagement> rs = null;
                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<KpiManagement> aux = dbe.Query<KpiManagement>("SELECT * FROM scn_kpi WHERE is_deleted = 'false' AND id = " + id + " AND company_id = " + CurrentProfile.LoginUser.company);
                    // With no live row, version stays 1. The second query, which also requires
                    // is_deleted false, then finds nothing, and FirstOrDefault returns null.
                    int version = 1;
                    if (aux.Count > 0)
                    {
                        version = aux.Max(x => x.version);
                    }
                    // COUNT(rec_no) OVER() adds the total row count of the result to every row as
                    // RowsCount. Example: if two rows share that version, both carry RowsCount 2.
                    string query = String.Format("SELECT COUNT(rec_no) OVER() AS \"RowsCount\", * FROM scn_kpi WHERE company_id = {0} AND id = {1} AND version = {2} AND is_deleted = false ", CurrentProfile.LoginUser.company.ToString(), id, version);

                    rs = dbe.Query<KpiManagement>(query);
                }
                return rs.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:getKpiManagementById", id.ToString());
                return null;
            }
        }

        #endregion
        #region KpiScaleItem

        /// <summary>
        /// Saves a KPI scale item. Besides company and id, the lookup requires the same kpi_id, so
        /// a match must belong to the same KPI.
        /// </summary>
        public KpiScaleItem AddUpdateKpiScaleItem(KpiScaleItem cdep)
        {
            try
            {
                if (cdep.create_user <= 0)
                {
                    cdep.create_date = DateTime.Now;
                    cdep.create_user = CurrentProfile.LoginUser.person_id;
                }

                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = CurrentProfile.LoginUser.company.ToString(),
                        },
                        new FilterNode
                        {
                            key = "id",
                            mark = "equals",
                            value = cdep.id.ToString(),
                        },
                        new FilterNode
                        {
                            key = "kpi_id",
                            mark = "equals",
                            value = cdep.kpi_id.ToString(),
                        },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<KpiScaleItem> rs = dbe.Select<KpiScaleItem>(pe.GetExtender<KpiScaleItem>(dbType.Postgres));

                    // An existing row with this id under a different kpi_id is not matched and
                    // goes through the zero-match branch to the upsert.
                    if (rs.Count == 0 || (rs.Count == 1 && cdep.id == rs[0].id))
                    {
                        cdep.last_update = DateTime.Now;
                        cdep.last_user = CurrentProfile.LoginUser.person_id;

                        cdep = dbe.UpSert<KpiScaleItem>(cdep, null);
                        return cdep;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateKpiScaleItem", "");
                return null;
            }
        }

        /// <summary>
        /// Saves KPI scale items one by one with independent connections and returns the successful
        /// results in input order.
        /// </summary>
        public List<KpiScaleItem> AddUpdateKpiScaleItems(List<KpiScaleItem> cdeps)
        {
            try
            {
                var newList = new List<KpiScaleItem>();
                foreach (KpiScaleItem cdep in cdeps)
                {
                    var pqt = AddUpdateKpiScaleItem(cdep);
                    if (pqt != null)
                    {
                        newList.Add(pqt);
                    }
                }
                return newList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:AddUpdateKpiScaleItems", "");
                return null;
            }
        }

        /// <summary>
        /// Flags one KPI scale item as deleted in the login company. The result is true unless an
        /// exception is thrown.
        /// </summary>
        public bool DeleteKpiScaleItem(KpiScaleItem cdep)
        {
            try
            {
                string query = String.Format(@"UPDATE scn_kpi_scale_item
                                                    SET is_deleted = 'true'
                                                    where id = {0} AND company_id = {1}", cdep.id, CurrentProfile.LoginUser.company);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dbe.Query<KpiScaleItem>(query);
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:DeleteKpiScaleItem", "");
                return false;
            }
        }

        /// <summary>
        /// Returns dropdown options for the login company's non-deleted scorecards whose status is
        /// 0 or 2, with id as the value and title as the text, sorted by title.
        /// </summary>
        public List<Generic_DropdownList> GetAllScorecardsForImportData()
        {
            try
            {
                List<Generic_DropdownList> rs = null;
                // The accepted statuses are format arguments {1} and {2}, so changing them means
                // editing the argument list rather than the SQL text.
                string query = String.Format("SELECT id AS value, title AS text FROM scn_scorecard WHERE company_id = {0} AND is_deleted = false " +
                                             "AND (status = {1} or status = {2}) ORDER BY title", CurrentProfile.LoginUser.company, 0,2);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    rs = dbe.Query<Generic_DropdownList>(query);
                }

                return rs;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GetAllScorecardsForImportData", CurrentProfile.LoginUser.company.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns the same kind of dropdown, further limited to scorecards whose target_type_id is
        /// not 2 and whose ranking_calculation is true.
        /// </summary>
        public List<Generic_DropdownList> GetAllScorecardsPersonalTeam()
        {
            try
            {
                List<Generic_DropdownList> rs = null;
                // The arguments fill {0} with the company, {1} with the excluded target type 2,
                // and {2} and {3} with the statuses 0 and 2.
                string query = String.Format("SELECT id AS value, title AS text FROM scn_scorecard WHERE company_id = {0} AND target_type_id != {1} AND ranking_calculation = true AND is_deleted = false " +
                                             "AND (status = {2} or status = {3}) ORDER BY title", CurrentProfile.LoginUser.company,2, 0,2);

                using (var dbe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    rs = dbe.Query<Generic_DropdownList>(query);
                }

                return rs;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GetAllScorecardsForImportData", CurrentProfile.LoginUser.company.ToString());
                return null;
            }
        }

        /// <summary>
        /// Delegates to a ScorecardManagementService built on each call from the PgSqlServices and
        /// FilesDb connection strings, the Npgsql provider name and the shared context, passing the
        /// login company.
        /// </summary>
        public ScorecardManagement GetScorecardBasicInfoById(int scorecard_id)
        {
            try
            {
                // If either connection string is missing from configuration, the indexer returns
                // null and ToString throws, which the catch turns into null.
                ScorecardManagementService scorecardManagementService = new ScorecardManagementService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql",
                                                                                    ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql", db);
                return scorecardManagementService.GetScorecardBasicInfoById(scorecard_id, CurrentProfile.LoginUser.company);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GetScorecardBasicInfoById", CurrentProfile.LoginUser.company.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the period items of a scorecard as a dynamic result. Note that the service takes
        /// the company first and the scorecard id second here, the reverse of
        /// GetScorecardBasicInfoById.
        /// </summary>
        public dynamic GetScorecardPeriodItemsByScorecardId(int scorecard_id)
        {
            try
            {
                ScorecardManagementService scorecardManagementService = new ScorecardManagementService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql",
                                                                                    ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql", db);
                return scorecardManagementService.GetScorecardPeriodItemsByScorecardId(CurrentProfile.LoginUser.company, scorecard_id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GetScorecardPeriodItemsByScorecardId", CurrentProfile.LoginUser.company.ToString());
                return null;
            }
        }

        /// <summary>
        /// Gathers the scorecards the login user can see and returns them de-duplicated. The
        /// sources are the owner lists, personal, store and area watcher lists, a manager list for
        /// role 15, and two lists gated by permissions.
        /// </summary>
        public dynamic GetScorecardListOwnerWatcher()
        {
            try
            {
                List<ScorecardListDTO> scorecardsList = new List<ScorecardListDTO>();
                ScorecardManagementService scorecardManagementService = new ScorecardManagementService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql",
                                                                                    ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql", db);
                // Starts empty so that, without role 15, the null check below passes and nothing
                // is added from it.
                List<ScorecardListDTO> managerScorecards = new List<ScorecardListDTO>();
                // The owner list is added without a null check, and AddRange rejects null, so a
                // null here ends the method through the catch with null. The same applies to the
                // two permission-gated lists.
                List<ScorecardListDTO> ownerScorecards = scorecardManagementService.GetScorecardListOwnerWatcher(CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.person_id,0,0);

                List<ScorecardListDTO> personalWatchersScorecards = scorecardManagementService.GetScorecardListForPersonalWatchers(CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.person_id);
                if(CurrentProfile.LoginUser.PersonCompanyRoles.Any(x => x.role_id == 15))
                {

                    // The manager list is queried by the user's store rather than by person, with
                    // 0 and 1 as the last two arguments.
                    managerScorecards = scorecardManagementService.GetScorecardListManager(CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.store,0,1);
                }
                List<ScorecardListDTO> storeWatchersScorecards = scorecardManagementService.GetScorecardListForStoreWatchers(CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.person_id);
                List<ScorecardListDTO> areaWatchersScorecards = scorecardManagementService.GetScorecardListForAreaWatchers(CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.person_id);

                // Lists are appended in the order owner, personal watchers, store watchers, area
                // watchers, manager, then the permission-gated lists.
                scorecardsList.AddRange(ownerScorecards);

                if (personalWatchersScorecards != null)
                {
                    scorecardsList.AddRange(personalWatchersScorecards);
                }
                if(storeWatchersScorecards != null)
                {
                    scorecardsList.AddRange(storeWatchersScorecards);
                }
                if(areaWatchersScorecards != null)
                {
                    scorecardsList.AddRange(areaWatchersScorecards);
                }

                if (managerScorecards != null)
                {
                    scorecardsList.AddRange(managerScorecards);
                }

                // The authorization check shares the same context. Each permission is checked
                // separately for the login person and company, with -1, true and false as the
                // remaining arguments.
                AuthorizationManager auth = new AuthorizationManager(db);
                if (auth.UserHasPermission(ModulePermission.SelmelinStore_ViewGroupScorecards, PermissionType.Enabled, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company, -1, true, false))
                {
                    List<ScorecardListDTO> storeRolesScorecards = scorecardManagementService.GetScorecardListForStoreRoles(CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.person_id);
                    scorecardsList.AddRange(storeRolesScorecards);
                }

                // This check on SelmelinStore_ViewStoreScorecards adds the area-roles list, while
                // the SelmelinStore_ViewGroupScorecards check above adds the store-roles list.
                if (auth.UserHasPermission(ModulePermission.SelmelinStore_ViewStoreScorecards, PermissionType.Enabled, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company, -1, true, false))
                {
                    List<ScorecardListDTO> storeRolesScorecards = scorecardManagementService.GetScorecardListForAreaRoles(CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.person_id);
                    scorecardsList.AddRange(storeRolesScorecards);
                }

                // Anonymous types compare by all their property values, so Distinct removes only
                // entries whose seven projected fields all match. Example: a scorecard reached
                // both as owner and as watcher with different target_watcher_type values stays
                // twice.
                return scorecardsList.Select(x => new { x.entity_id, x.entity_name, x.scorecard_id, x.scorecard_title, x.target_type_id, x.target_watcher_type, x.scorecard_template_id }).Distinct().ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardNewManager:GetScorecardPeriodItemsByScorecardId", CurrentProfile.LoginUser.company.ToString());
                return null;
            }
        }

        #endregion
    }
}
