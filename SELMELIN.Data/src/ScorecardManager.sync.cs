/*
 * Reads, saves and deletes scorecard records: KPIs, KPI constraints, KPI scales, KPI categories
 * with their messages, and periods. It also stops a scorecard and clears old person previews. Each
 * lookup puts equality filters on a PagingExtender and turns it into a Postgre query with
 * GetExtender. It then runs that query through a SQLExecute client that the method opens for
 * itself and disposes with using. Several methods build on one another: DeleteScorecardKPI calls
 * GetScorecardKPIConstraint and GetScorecardKPIScales, and the category reads call
 * GetScorecardKPICategoryMessages. Errors are never rethrown: each method logs through
 * ErrorHandler.ErrorLog and returns null, 0 or false.
 */
namespace SELMELIN.Data
{
    #region Using Directives

    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using log4net;
    using System.Data.SqlClient;
    using Microsoft.Win32.TaskScheduler;

    using Binarytree.Data;
    using Binarytree.Data.Configuration;
    using Binarytree.Data.Extenders;

    using SELMELIN.POCOs;
    using SELMELIN.Data.Data_Helpers;
    using Binarytree.Data.Enums;
    using Newtonsoft.Json;
    using SELMELIN.Utilities;
    using System.Net.Mail;

    #endregion

    public partial class ScorecardManager
    {
        /// <summary>
        /// Deletes a KPI together with its constraint and scales, and returns 1 on success and 0
        /// when any step throws. A null obj also returns 1, with nothing deleted. The steps are
        /// separate Delete calls, so if a later one throws, the rows already deleted stay deleted
        /// and the caller still gets 0.
        /// </summary>
        public int DeleteScorecardKPI(ScorecardKPI obj)
        {
            try
            {
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (obj != null)
                    {
                        // The id is copied before the KPI row is deleted, because the constraint
                        // and scale lookups below need it.
                        int kpi_id = obj.kpi_id;

                        //  Delete the main KPI entry
                        dbclient.Delete(obj);

                        //  Delete the constraint and the scales that belong to the KPI
                        ScorecardKPIConstraint constraint = GetScorecardKPIConstraint(kpi_id);
                        // The constraint is null when no row matches or when
                        // GetScorecardKPIConstraint caught an error, and in both cases it is
                        // skipped without failing the delete.
                        if (constraint != null)
                        {
                            dbclient.Delete(constraint);
                        }

                        // GetScorecardKPIScales opens its own connection. It returns an empty list
                        // when the KPI has no scales and null when its query failed; only a
                        // non-null list is looped over.
                        List<ScorecardKPIScale> scales = GetScorecardKPIScales(kpi_id);
                        if (scales != null)
                        {
                            foreach (ScorecardKPIScale scale in scales)
                            {
                                dbclient.Delete(scale);
                            }
                        }

                    }
                }


                //  Set our return flag to success since we were able to get here safely
                return 1;
            }
            catch (Exception e)
            {
                // The log entry carries the method location but no id. Callers must check the
                // return value for 0, since the exception is not rethrown.
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:DeleteScorecardKPI", "");
                return 0;
            }
        }
        /// <summary>
        /// Returns the first constraint whose kpi_id equals the argument, or null. For kpi_id 42
        /// the single filter node is kpi_id equals "42"; a match gives the first row and no match
        /// gives null through FirstOrDefault.
        /// </summary>
        public ScorecardKPIConstraint GetScorecardKPIConstraint(int kpi_id)
        {
            try
            {
                //  Use an extended query to help us search our main table
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "kpi_id", mark = "equals", value = kpi_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                //  Get the return data 
                dynamic data = new System.Dynamic.ExpandoObject();
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = dbclient.Select<ScorecardKPIConstraint>(extender.GetExtender<ScorecardKPIConstraint>(dbType.Postgre), false);
                }
                // If Select hands back something that is not a List<ScorecardKPIConstraint>, the
                // as cast gives null and FirstOrDefault throws. The catch then turns this into a
                // logged null.
                return (data as List<ScorecardKPIConstraint>).FirstOrDefault();
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecardKPIConstraints", kpi_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns the constraints matching both scorecard_id and company_id, or null on error. An
        /// empty orderby adds no sort node. Otherwise orderby is used as the column key of one
        /// ascending sort.
        /// </summary>
        public List<KpiConstraint> GetKPIConstraintsByScorecardID(int scorecard_id, int company_id, string orderby = "")
        {
            try
            {
                //  Use an extended query to help us search our main table
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { 
                        new FilterNode() { key = "scorecard_id", mark = "equals", value = scorecard_id.ToString() },
                        new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() },
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                if (!String.IsNullOrEmpty(orderby))
                {
                    // orderby is passed straight through as the sort key, so callers must give a
                    // column name of the KpiConstraint table.
                    extender.sort.Add(new SortNode()
                    {
                        key = orderby,
                        order = dbSortDirection.ASC
                    });
                }

                //  Get the return data 
                dynamic data = new System.Dynamic.ExpandoObject();
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = dbclient.Select<KpiConstraint>(extender.GetExtender<KpiConstraint>(dbType.Postgre), false);
                }
                // ToList copies the result into a new list. A null result from the as cast throws
                // here and is caught, so the caller gets null.
                return (data as List<KpiConstraint>).ToList();
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecardKPIConstraintsByScorecardID", scorecard_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Looks up one scale by its scale_id and returns the first match, or null when there is no
        /// match or an error.
        /// </summary>
        public ScorecardKPIScale GetScorecardKPIScale(int scale_id)
        {
            try
            {
                //  Use an extended query to help us search our main table
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "scale_id", mark = "equals", value = scale_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                //  Get the return data 
                dynamic data = new System.Dynamic.ExpandoObject();
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = dbclient.Select<ScorecardKPIScale>(extender.GetExtender<ScorecardKPIScale>(dbType.Postgre), false);
                }
                return (data as List<ScorecardKPIScale>).FirstOrDefault();
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecardKPIScale", scale_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns every scale whose kpi_id matches, which is an empty list when there are none and
        /// null on error. DeleteScorecardKPI relies on it to find the scales it removes.
        /// </summary>
        public List<ScorecardKPIScale> GetScorecardKPIScales(int kpi_id)
        {
            try
            {
                //  Use an extended query to help us search our main table
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "kpi_id", mark = "equals", value = kpi_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                //  Get the return data 
                dynamic data = new System.Dynamic.ExpandoObject();
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = dbclient.Select<ScorecardKPIScale>(extender.GetExtender<ScorecardKPIScale>(dbType.Postgre), false);
                }
                return (data as List<ScorecardKPIScale>).ToList();
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecardKPIScales", kpi_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Inserts or updates a scale through SelmelinBaseEntity.UpSert, with person_id and
        /// company_id passed along. It returns the stored entity, or null when UpSert returns null
        /// or throws.
        /// </summary>
        public ScorecardKPIScale SaveScorecardKPIScale(ScorecardKPIScale scale, int company_id, int person_id)
        {
            try
            {
                //  Update or Insert the KPIScale a single time while getting the return value
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    ScorecardKPIScale ret = SelmelinBaseEntity.UpSert<ScorecardKPIScale>(dbclient, person_id, company_id, scale);
                    if (ret == null)
                    {
                        return null;
                    }
                    else
                    {
                        // Writes the key from the stored row back into the caller's object. For
                        // example, a scale sent with scale_id 0 that UpSert stores as 17 leaves
                        // the caller holding scale_id 17.
                        scale.scale_id = ret.scale_id;
                        return ret;
                    }
                }
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:SaveScorecardKPIScale", "");
                return null;
            }
        }
        /// <summary>
        /// Returns one category with its Messages list filled in. If no category matches, ret is
        /// null and reading ret.category_id throws. The catch logs it and returns null.
        /// </summary>
        public ScorecardKPICategory GetScorecardKPICategory(int category_id)
        {
            try
            {
                //  Use an extended query to help us search our main table
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "category_id", mark = "equals", value = category_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                //  Get the return data 
                dynamic data = new System.Dynamic.ExpandoObject();
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = dbclient.Select<ScorecardKPICategory>(extender.GetExtender<ScorecardKPICategory>(dbType.Postgre), false);
                }
                ScorecardKPICategory ret = (data as List<ScorecardKPICategory>).FirstOrDefault();

                //  Append our messages and return the object
                List<ScorecardKPICategoryMessage> msgs = GetScorecardKPICategoryMessages(ret.category_id);
                // A null from the message lookup becomes an empty list, so callers can always
                // iterate Messages on a returned category.
                ret.Messages = msgs != null ? msgs : new List<ScorecardKPICategoryMessage>();
                return ret;
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecardKPICategory", category_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns a scorecard's categories sorted by order_number, each with its messages. The
        /// default company_id of -1 adds no company filter, and any value of 0 or more adds one.
        /// </summary>
        public List<ScorecardKPICategory> GetScorecardKPICategories(int scorecard_id, int company_id = -1, string orderby = "")
        {
            try
            {
                //  Use an extended query to help us search our main table
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "scorecard_id", mark = "equals", value = scorecard_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // Only negative company_id values skip the filter, so 0 is treated as a real
                // company id.
                if (company_id > -1)
                {
                    extender.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() });
                }
                if (!String.IsNullOrEmpty(orderby))
                {
                    // This database sort is applied before the in-memory sort below. Since LINQ
                    // OrderBy is stable, it only decides the order among categories that share an
                    // order_number.
                    extender.sort.Add(new SortNode()
                    {
                        key = orderby,
                        order = dbSortDirection.ASC
                    });
                }

                //  Get the return data 
                dynamic data = new System.Dynamic.ExpandoObject();
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = dbclient.Select<ScorecardKPICategory>(extender.GetExtender<ScorecardKPICategory>(dbType.Postgre), false);
                }

                // Re-order to get logical output
                List<ScorecardKPICategory> ret = (data as List<ScorecardKPICategory>).OrderBy(s => s.order_number).ToList();

                //  Append our messages and return the object
                foreach (ScorecardKPICategory cat in ret)
                {
                    // Each category gets one more messages lookup, so n categories cost n extra
                    // queries after the first.
                    List<ScorecardKPICategoryMessage> msgs = GetScorecardKPICategoryMessages(cat.category_id);
                    cat.Messages = msgs != null ? msgs : new List<ScorecardKPICategoryMessage>();
                }
                return ret;
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecardKPICategories", scorecard_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Looks up one period by period_id and returns the first match, or null when there is no
        /// match or an error.
        /// </summary>
        public ScorecardPeriod GetScorecardPeriod(int period_id)
        {
            try
            {
                //  Use an extended query to help us search our main table
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "period_id", mark = "equals", value = period_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                //  Get the return data 
                dynamic data = new System.Dynamic.ExpandoObject();
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = dbclient.Select<ScorecardPeriod>(extender.GetExtender<ScorecardPeriod>(dbType.Postgre), false);
                }
                return (data as List<ScorecardPeriod>).FirstOrDefault();
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecardPeriod", period_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns all periods whose scorecard_id matches, in the order the query gives them. This
        /// is an empty list when there are none and null on error.
        /// </summary>
        public List<ScorecardPeriod> GetScorecardPeriods(int scorecard_id)
        {
            try
            {
                //  Use an extended query to help us search our main table
                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "scorecard_id", mark = "equals", value = scorecard_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                //  Get the return data 
                dynamic data = new System.Dynamic.ExpandoObject();
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = dbclient.Select<ScorecardPeriod>(extender.GetExtender<ScorecardPeriod>(dbType.Postgre), false);
                }
                return (data as List<ScorecardPeriod>).ToList();
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecardPeriods", scorecard_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the scorecard header reloaded after the save, or null if the save returned null
        /// or anything threw. It needs CurrentProfile.LoginUser to be set, because the reload uses
        /// that user's language.
        /// </summary>
        public Scorecard StopScorecard(Scorecard scorecard, int person_id, int company_id)
        {
            //This function marks a scorecard as stopped (status = 30). 
            //Preserves everything else. Current data and values can still be recovered and 'started' again, and
            //old 'current' data can still be viewed in history.
            try
            {
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The status is set on the caller's object before saving. The caller's copy
                    // therefore holds 30 even when the UpSert fails or throws.
                    scorecard.status = 30;

                    //update our scorecard's status to reflect the new status
                    dynamic ret = SelmelinBaseEntity.UpSert<Scorecard>(dbclient, person_id, company_id, scorecard);

                    // UpSert returns null when the save did not happen, and that null is passed
                    // back without a header reload.
                    if (ret != null)//if our scorecard was updated 
                    {
                        //get translation for status from resource manager
                        ret = this.GetScorecardHeader(ret.scorecard_id, CurrentProfile.LoginUser.language);
                    }
                    

                    // ret is dynamic, so it is converted to Scorecard at run time on return. That
                    // works for the header from GetScorecardHeader and for null.
                    return ret;

                }
            }
            catch (Exception e)
            {
                //return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:StopScorecard", "");
                return null;
            }
        }

        //begin scorecardpreview delete functions
        public bool CleanScorecardPersonPreview()        
        {
            // Deletes every ScorecardPersonPreviewtoDelete row whose create_date is on or before
            // the cutoff day. It returns true even when no rows match, and false when the query or
            // any delete throws.
            try
            {
                //pulls out any garbage preview files that are lingering from bypassed autoDels (like when we get kicked out of browser unexpectedly)
                string lastweek = "";
                // The cutoff is two days before today's local date, taken at midnight. If today is
                // day D, the filter value is the date string for D minus two.
                DateTime dt_lastweek = DateTime.Now.Date.AddDays(-2);
                // The yyyy-MM-dd text form is used because FilterNode values are strings.
                lastweek = dt_lastweek.ToString("yyyy-MM-dd");

                PagingExtender extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "create_date", mark = "<=", value = lastweek } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                //  Get the return data 
                dynamic data = new System.Dynamic.ExpandoObject();
                using (var dbclient = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    data = dbclient.Select<ScorecardPersonPreviewtoDelete>(extender.GetExtender<ScorecardPersonPreviewtoDelete>(dbType.Postgre), false);
                    // The rows are deleted one at a time on the same client used for the select.
                    // If one delete throws, the rest are not attempted and the method returns
                    // false.
                    foreach (ScorecardPersonPreviewtoDelete item in data)
                    {
                        dbclient.Delete(item);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                //  Return an error
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardStorePreview:ScorecardPersonPreviewGarbageCollect", "woops");
                // The log entry uses its own location label, separate from this method's name.
                return false;
            }
        }

    }
}
