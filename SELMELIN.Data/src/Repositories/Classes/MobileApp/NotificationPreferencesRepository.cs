/*
 * Keeps each person's notification settings, one notification_preferences row per named preference
 * with an is_active flag. UpsertNoficationPreferences writes whole rows through the generic insert
 * or update and ties them to the calling person. UpdateNotication flips just the flag with direct
 * SQL. GetNotificationReferences reads a person's settings and falls back to five inactive
 * defaults when none are stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MobileApp;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Repositories.Classes.MobileApp
{
    public class NotificationPreferencesRepository : DapperRepository<NotificationPreferences>
    {
        public NotificationPreferencesRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }
        public NotificationPreferencesRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { } 

       

        #region -- Dapper Queries --
            
        #region -- Select Clause --

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM notification_preferences {where} {orderby} {page_offset} {page_limit};";
            }
        }

        #endregion

        #region -- Count Clause --

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM notification_preferences {where};";
            }
        }

        #endregion
            

        #region -- Insert Clause --

        public override string insertSql
        {
            get
            {
                // person_id is a column here, and the upsert always fills it with the calling
                // person.
                return @"INSERT INTO notification_preferences(value, is_active, create_date, create_user, last_update, last_user, company_id, is_deleted, person_id)
                VALUES (:value, :is_active, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted,:person_id)
                          RETURNING *;";
            }
        }

        #endregion
      
        #region -- Delete Clause --

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM notification_preferences WHERE id=:id;";
            }
        }

        #endregion
            
        #region -- Update Clause --

        public override string updateSql
        {
            get
            {
                // Writes value, is_active, is_deleted and person_id; company and creation fields
                // keep their inserted values.
                return @"UPDATE notification_preferences 
                              SET value=:value, 
                                is_active=:is_active, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted, 
                                person_id =:person_id
                               
                           WHERE id=:id
                              RETURNING *;";
            }
        }

        #endregion


        /// <summary>
        /// Both branches set person_id to personID, so a row is always saved as the caller's own
        /// whatever data held. id 0 also stamps company, creator and creation time; any other id
        /// updates with last_update and last_user refreshed. The result is rebuilt from the row
        /// RETURNING * gives back.
        /// </summary>
        public NotificationPreferencesDetail UpsertNoficationPreferences(NotificationPreferencesDetail data, int personID, int companyID)
        {
            NotificationPreferences _result = new NotificationPreferences();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                data.person_id = personID;
                _result = new NotificationPreferences(data);
                _result = this.Insert(_result);
            }
            else
            {
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                data.person_id = personID;
                _result = new NotificationPreferences(data);
                _result = this.Update(_result);
            }
            return new NotificationPreferencesDetail(_result);
        }

        /// <summary>
        /// Changes only is_active, leaving last_update and last_user as they were. The WHERE clause
        /// also requires the row to belong to personId and not be soft-deleted, so any other row is
        /// left alone. The bool is formatted into the text as True or False. An id of 0 runs
        /// nothing, and the id passed in is returned either way.
        /// </summary>
        public int UpdateNotication(int personId, int id, bool is_active)
        {
            string sql = string.Empty;
            if (id != 0)
            {
                sql = string.Format(@"UPDATE notification_preferences SET is_active = {0} WHERE id = {1} and person_id = {2} and is_deleted = false;", is_active, id, personId);
                this.ExecuteQuery(sql);
            }
            return id;
        }
        public List<NotificationPreferencesDTO> GetNotificationReferences(int personID, int companyID)
        {
            List<NotificationPreferencesDTO> _result = new List<NotificationPreferencesDTO>();
            try
            {
                // Ordered by id, so the list comes back in a stable order between calls.
                string sql = string.Format(@"SELECT * FROM notification_preferences WHERE person_id = {0} AND company_id = {1} AND is_deleted = false ORDER BY id;", personID,companyID);
                _result = QueryContext<NotificationPreferencesDTO>(sql).ToList();
                if (_result.Count != 0)
                {
                    // Copies only id, value and is_active into fresh DTOs, so any other property
                    // QueryContext filled is reset to its default.
                    _result = _result.Select(o => new NotificationPreferencesDTO
                    {
                        id = o.id,
                        value = o.value,
                        is_active = o.is_active
                    }).ToList();
                }
                else
                {
                    // With nothing stored, five defaults are returned, all off; they are not read
                    // from the table and carry no id.
                    _result = new List<NotificationPreferencesDTO>(){
                        new NotificationPreferencesDTO{ value="Your Order", is_active=false},
                        new NotificationPreferencesDTO{ value="Deals and Promotions",is_active=false},
                        new NotificationPreferencesDTO{ value="Rewards",is_active=false},
                        new NotificationPreferencesDTO{ value="System Reminders",is_active=false},
                        new NotificationPreferencesDTO{ value="Back In Stock",is_active=false},
                        };
                }
                return _result;
            }
            catch (Exception ex)
            {
                // Any failure, including a query error, is logged with the person id and becomes
                // an empty list instead of an exception.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:NotificationPreferencesRepository:GetNotificationReferences", "Person Id: " + personID);
                return new List<NotificationPreferencesDTO>();
            }
        }
        #endregion
    }
}
