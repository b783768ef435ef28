/*
 * Reads, saves and deletes CompanySchedule rows in PostgreSQL, each call on its own SQLExecute
 * connection. Reads use a PagingExtender for page 0 with page size 10, filtered by company_id or
 * schedule_id, and pass false as Select's second argument. Every method catches exceptions, logs
 * them through ErrorHandler.ErrorLog, and returns null or 0. The class has no fields, so calls do
 * not depend on each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data.Configuration;

namespace SELMELIN.Data
{
    public class CompanyScheduleManager
    {
        /// <summary>
        /// Adds a company_id equals filter only for a positive id; the default -1, and 0, add none.
        /// It returns null when the result is not a List&lt;CompanySchedule&gt; or after a logged
        /// error.
        /// </summary>
        public List<CompanySchedule> GetCompanySchedules(int company_id = -1)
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
                    val = conn.Select<CompanySchedule>(req.GetExtender<CompanySchedule>(dbType.Postgre), false);
                }

                return val as List<CompanySchedule>;
            }
            catch (Exception ex)
            {
                // This tag is shared with the single-schedule lookup; the logged id tells the two
                // apart.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyScheduleManager:GetCompanySchedule", company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Filters on schedule_id and returns the first row, or null when none matches or after an
        /// error.
        /// </summary>
        public CompanySchedule GetCompanySchedule(int schedule_id)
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
                            key = "schedule_id",
                            mark = "equals",
                            value = schedule_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                dynamic val = new System.Dynamic.ExpandoObject();
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    val = conn.Select<CompanySchedule>(req.GetExtender<CompanySchedule>(dbType.Postgre), false);
                }

                return (val as List<CompanySchedule>)?.FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyScheduleManager:GetCompanySchedule", schedule_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Saves through SelmelinBaseEntity.UpSert, with the open connection passed in explicitly. A
        /// failure is logged without any id context and returns null.
        /// </summary>
        public CompanySchedule SaveCompanySchedule(CompanySchedule schedule, int company_id, int person_id)
        {
            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The final null argument goes to SelmelinBaseEntity.UpSert, and the result is
                    // cast to CompanySchedule.
                    return (CompanySchedule)SelmelinBaseEntity.UpSert<CompanySchedule>(conn, person_id, company_id, schedule,null);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyScheduleManager:SaveCompanySchedule", "");
                return null;
            }
        }

        /// <summary>
        /// Returns 1 when conn.Delete raises no exception and 0 after logging one. It does not
        /// report whether a row was removed.
        /// </summary>
        public int DeleteCompanySchedule(CompanySchedule obj)
        {
            try
            {
                using (SQLExecute conn = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    int id = obj.schedule_id;
                    conn.Delete(obj);
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyScheduleManager:DeleteCompanySchedule", "");
                return 0;
            }
        }
    }
}
