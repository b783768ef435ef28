/*
 * Builds dashboard data for the logged-in user, scoped by CurrentProfile.LoginUser's company and,
 * for pinned items, person. The weekly count asks the database for per-day totals from last week,
 * then walks Monday to Sunday in C# to fill gaps with zeros. Pinned items are soft-deleted through
 * an is_deleted flag, which the read method filters out. Each method opens and disposes its own
 * SQLExecute connection.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Management
{
    public class DashboardManager
    {
        /// <summary>
        /// Returns last week's total in id and seven comma-separated daily counts, Monday first, in
        /// description.
        /// </summary>
        public static POCOs.Generic_ListItem GetQuestionnairesStartedLast7Days()
        {
            List<POCOs.Questionnaire> data = null;
            using (var SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // date_trunc('week', ...) starts weeks on Monday, so the range covers the whole
                // previous Monday-to-Sunday week and leaves out the current one.
                data = SQL.Query<Questionnaire>(@"select start_date :: date,count(questionnaire_id) requested_answers_count from questionnaire " +
                                "WHERE (start_date :: date >= date_trunc('week', CURRENT_TIMESTAMP - interval '1 week') and status = " + 40 + " and company_id = " + CurrentProfile.LoginUser.company + " and start_date :: date < date_trunc('week', CURRENT_TIMESTAMP) )" +
                                "group by start_date :: date " +
                                "order by start_date :: date");
            }
            string counts = "";
            DateTime date = DateTime.Now;
            // ((int)DayOfWeek + 6) % 7 is the number of days since Monday (Sunday 0 becomes 6,
            // Monday 1 becomes 0), so subtracting another 7 gives last week's Monday. For example,
            // on a Wednesday it is (3+6)%7 = 2, so 9 days back.
            date = date.AddDays(-7 - ((int)date.DayOfWeek + 6) % 7);
            DateTime day = date.Date;
            if (data != null && data.Count > 0)
            {
                // Days with no row get 0, so the string always has seven entries. For example,
                // rows Tue=3 and Thu=5 give "0,3,0,5,0,0,0" and id 8.
                for (int i = 0; i < 7; i++)
                {
                    POCOs.Questionnaire item = data.Where(x => x.start_date.Date == day).FirstOrDefault();
                    if (item != null)
                    {
                        counts += item.requested_answers_count + ",";
                    }
                    else {
                        counts += "0,";
                    }
                    date = day.AddDays(1); //this will add days
                    day = date.Date;
                }
                // Drops the trailing comma added after the seventh value.
                counts = counts.Remove(counts.Length - 1);
            }
            else
            {
                counts = "0,0,0,0,0,0,0";
            }

            return new POCOs.Generic_ListItem() { id = data.Sum(x => x.requested_answers_count), description = counts };
        }

        /// <summary>
        /// Returns only rows that are not soft-deleted and belong to the current user's company and
        /// person, sorted by dashboard_id ascending.
        /// </summary>
        public static List<Dashboards.DashboardPinnedItems> GetPinnedItems()
        {
            List<Dashboards.DashboardPinnedItems> items = null;
            using (var SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                items = SQL.Select<Dashboards.DashboardPinnedItems>(new QueryExtender
                {
                    Where = " company_id = " + CurrentProfile.LoginUser.company + " and person_id = " + CurrentProfile.LoginUser.person_id + " and is_deleted = false"
                }, false);
                items = items.OrderBy(x => x.dashboard_id).ToList();
            }
            return items;
        }

        /// <summary>
        /// The owner fields come from the current profile, not from the caller. The object that
        /// Insert hands back is returned in place of the one built here.
        /// </summary>
        public static Dashboards.DashboardPinnedItems AddPinnedItem(string link, string name, string comments)
        {
            Dashboards.DashboardPinnedItems item = null;
            item = new Dashboards.DashboardPinnedItems
            {
                link = link,
                name = name,
                comments = comments,
                person_id = CurrentProfile.LoginUser.person_id,
                company_id = CurrentProfile.LoginUser.company
            };

            using (var SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                item = SQL.Insert(item);
            }

            return item;
        }

        public static void RemovePinnedItem(int dashboard_id)
        {
            using (var SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // Sets the flag rather than deleting the row, which hides the item from
                // GetPinnedItems.
                SQL.NonQuery("update dashboard_pinned_items set is_deleted = true where dashboard_id = " + dashboard_id);
            }
        }

        public static void UpdatePinnedItem(int id, string name)
        {
            using (var SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // A null name is stored as an empty string. Single quotes are doubled to stay
                // inside the SQL literal, so it's becomes 'it''s'.
                SQL.NonQuery("update dashboard_pinned_items set name = '" + (name ?? "").Replace("'", "''") + "' where dashboard_id = " + id);
            }
        }
    }
}
