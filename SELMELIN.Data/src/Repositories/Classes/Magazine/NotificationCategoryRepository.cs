/*
 * Stores notification categories, which are a title plus audit fields and a soft-delete flag,
 * using the base DapperRepository's SQL templates. It also lists a company's live categories as
 * dropdown entries.
 */
using Npgsql;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using BTInfra.Data.Dapper;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    #region Repos

    /// <summary>
    /// Provides a repository for the description method of NotificationCategoryRepository.
    /// </summary>
    /// 
    /// <example>
    /// <code>
    /// NotificationCategoryRepository NotificationCategoryRepository = new NotificationCategoryRepository(Connstr, SELMELIN.POCOs.Constants.DbProviderName.POSTGRESQL, "id");
    /// </code>
    /// </example>


    public class NotificationCategoryRepository : DapperRepository<NotificationCategory>
    {

        #region Constructor

        //See DapperRepository Init function for definition
        public NotificationCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        /// <summary>
        /// Overload that reuses an existing DapperContext instead of opening from a connection
        /// string.
        /// </summary>
        public NotificationCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #endregion


        #region Queries

        ///<value>Property for default Select Query </value>
        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} tokens must be replaced before this text is valid SQL.
                return
                    //No Nulls
                    //DateTime columns formatted
                    @"SELECT	id,title,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_notification_category {where} {orderby};";


            }
        }

        ///<value>Property for default Select Count</value>
        public override string countSql
        {
            get
            {
                return
                    @"SELECT count(id) FROM mag_notification_category {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // id is left to the database, and RETURNING * sends back the stored row with its
                // new id.
                return @"INSERT INTO mag_notification_category(title,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)
                        RETURNING *;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Only the title, the audit fields and the flag change. last_update takes the
                // passed value, and create_date, create_user and company_id keep their insert
                // values.
                return @"UPDATE mag_notification_category 
                            SET title=:title,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        ///<value>Property for default Delete Query</value>
        public override string deleteSql
        {
            // Removes the row outright instead of setting is_deleted.
            get { return @"DELETE FROM mag_notification_category WHERE id=:id;"; }
        }


        #endregion End Queries


        #region CUSTOM
        /// <summary>
        /// Returns the company's non-deleted categories as text/value pairs. When there are none it
        /// returns an empty list, never null. No ORDER BY is given, so the order is up to the
        /// database.
        /// </summary>
        public List<SELMELIN.POCOs.Generic_DropdownList> GetNotificationBatchCategoryList(int companyID)
        {
            List<SELMELIN.POCOs.Generic_DropdownList> notificationCategoryListItem = new List<SELMELIN.POCOs.Generic_DropdownList>();

            string query = string.Format("SELECT id, title FROM mag_notification_category WHERE company_id={0} AND is_deleted=false", companyID);

            List<NotificationCategory> notificationBatchCategory = QueryContext<NotificationCategory>(query).ToList();
            // When the query finds no rows, the empty list created above is returned unchanged.
            if (notificationBatchCategory != null && notificationBatchCategory.Count > 0)
            {
                notificationCategoryListItem = notificationBatchCategory.Select(t => new SELMELIN.POCOs.Generic_DropdownList { 
                    text = t.title,
                    value = t.id
                }).ToList();
            }
            return notificationCategoryListItem;

            #endregion
        }
    }
    #endregion
}
