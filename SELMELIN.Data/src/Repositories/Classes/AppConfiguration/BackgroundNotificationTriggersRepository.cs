/*
 * Reads and updates rows of the manage_background_notification_triggers table through an inherited
 * Dapper repository base. The overridden SQL properties feed the base class's generic operations,
 * while the three public methods wrap them for trigger-specific use. UpsertEventTriggers goes
 * through the inherited Update, and the two lookup methods run their own queries filtered by
 * company and by the is_deleted flag.
 */
using BTInfra.Data.Dapper;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.POCOs.AppConfiguration;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web.Configuration;

namespace SELMELIN.Data.Repositories.Classes.AppConfiguration
{
    public class BackgroundNotificationTriggersRepository : DapperRepository<ManageBackgroundNotificationTriggers>
    {
        public BackgroundNotificationTriggersRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public BackgroundNotificationTriggersRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The doubled braces in this interpolated string produce literal {where},
                // {orderby}, {page_offset} and {page_limit} placeholder tokens in the returned
                // text.
                return $@"SELECT	* FROM manage_background_notification_triggers {{where}} {{orderby}} {{page_offset}} {{page_limit}};";
            }
        }

        public override string countSql
        {
            get
            {
                return $@"SELECT count(id) FROM manage_background_notification_triggers {{where}};";
            }
        }

        public override string insertSql
        {
            get
            {
                return $@"";
            }
        }

        public override string updateSql
        {
            get
            {
                // The SET clause writes only status, keyed by id, and RETURNING sends back the
                // full row so the caller gets the stored values.
                return $@"UPDATE manage_background_notification_triggers 
                            SET status=:status
                         WHERE id=:id
                            RETURNING id,notification_title,status,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return $@"";
            }
        }

        /// <summary>
        /// Stamps last_update and last_user on the incoming detail, converts it to the table
        /// entity, runs the inherited Update, and wraps the returned entity back into a detail
        /// object.
        /// </summary>
        public  ManageBackgroundNotificationTriggersDetail UpsertEventTriggers(ManageBackgroundNotificationTriggersDetail data, int personID, int companyID)
        {

            ManageBackgroundNotificationTriggers triggers = new ManageBackgroundNotificationTriggers();
            data.last_update = DateTime.Now;
            data.last_user = personID;
            triggers = new ManageBackgroundNotificationTriggers(data);
            triggers = Update(triggers);
            return new ManageBackgroundNotificationTriggersDetail(triggers);
        }

        public ManageBackgroundNotificationTriggers GetExistingTriggerList(int company_id,int id)
        {
            ManageBackgroundNotificationTriggers detailTriggers = new ManageBackgroundNotificationTriggers();
            var query = string.Empty;
            // With company_id 0 no query runs and the freshly constructed empty entity is
            // returned, not null.
            if (company_id!=0)
            {
                query = $@"SELECT	* FROM manage_background_notification_triggers where is_deleted = false and company_id = {company_id} and id = {id};";
                // FirstOrDefault yields null when no undeleted row matches both company_id and id.
                detailTriggers = QueryContext<ManageBackgroundNotificationTriggers>(query).FirstOrDefault();
            }
            return detailTriggers;
        }

        /// <summary>
        /// Builds dropdown entries from every undeleted trigger of the company, mapping id to value
        /// and notification_title to text; no matches give an empty list.
        /// </summary>
        public List<Generic_DropdownList> GetTriggerNotificationList(int company_id)
        {

            List<Generic_DropdownList> triggerslist = new List<Generic_DropdownList>();
            string query = $@"SELECT id,notification_title FROM manage_background_notification_triggers WHERE company_id = {company_id} and is_deleted = false;";
            foreach (ManageBackgroundNotificationTriggers trigger in QueryContext<ManageBackgroundNotificationTriggers>(query).ToList())
            {
                triggerslist.Add(new Generic_DropdownList
                {
                    value = trigger.id,
                    text = trigger.notification_title
                });
            }
            return triggerslist;
        }
    }
}
