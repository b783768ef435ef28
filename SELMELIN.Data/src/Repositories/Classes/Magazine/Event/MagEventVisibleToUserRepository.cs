/*
 * Records which audiences may see a magazine event, in mag_event_visible_to_user; user_type says
 * whether person_id holds a member group id, a product member segment id or a person id. Besides
 * the template SQL and an upsert like the other magazine event repositories, it reads labelled
 * visibility rows for an event. It also lists the event's participants by participation status,
 * joined to person and sys_title. GetPushQueueStatausByNotificationId returns those participants
 * as PushQueueDTO items inside an anonymous object that also carries paging totals.
 */
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.PushNotification;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    public class MagEventVisibleToUserRepository : DapperRepository<MagEventVisibleToUser>
    {
        public MagEventVisibleToUserRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MagEventVisibleToUserRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql { get { return "SELECT	id,mag_event_id,person_id,create_date,create_user,last_update,last_user,company_id,is_deleted,user_type " +
                        "FROM mag_event_visible_to_user {where} {orderby};"; } }
        public override string countSql { get { return "SELECT count(id) FROM mag_event_visible_to_user {where};"; } }
        public override string insertSql
        {
            get
            {
                // now() fills both create_date and last_update on insert, and user_type is stored
                // beside person_id to say which kind of id person_id holds.
                return "INSERT INTO mag_event_visible_to_user(mag_event_id,person_id,create_date,create_user,last_update,last_user,company_id,is_deleted,user_type)" +
						"VALUES (:mag_event_id,:person_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:user_type)"+
                        "RETURNING id,mag_event_id,person_id,create_date,create_user,last_update,last_user,company_id,is_deleted,user_type;";
            }
        }
        public override string updateSql
        {
            get
            {
                return "UPDATE mag_event_visible_to_user " +
                            "SET mag_event_id=:mag_event_id,"+
                                "person_id=:person_id," +
                                "last_update=now()," +
                                "last_user=:last_user," +
                                "is_deleted=:is_deleted," +
                                "user_type=:user_type " +
                         "WHERE id=:id" +
                            " RETURNING id,mag_event_id,person_id,create_date,create_user,last_update,last_user,company_id,is_deleted,user_type;";
            }
        }
        public override string deleteSql { get { return "DELETE FROM mag_event_visible_to_user WHERE id=:id;"; } }
        /// <summary>
        /// An id of 0 inserts, and any other id updates. In the UPDATE, the placeholders are not in
        /// argument order: {4} is data.id in WHERE and {5} is user_type in SET, so reordering the
        /// arguments changes which value lands where. The stored row comes back from RETURNING *,
        /// or null when nothing is written.
        /// </summary>
        public MagEventVisibleToUser UpsertMagEventVisibleToUser(MagEventVisibleToUser data, int personID, int companyID)
        {
            string sql = string.Empty;
            if (data.id == 0)
            {
                sql = string.Format("INSERT INTO mag_event_visible_to_user(mag_event_id,person_id,create_date,create_user,last_update,last_user,company_id,is_deleted,user_type)" +
						"VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}','{6}')"+
                        "RETURNING *;", data.mag_event_id, data.person_id,personID, personID, companyID, data.is_deleted, data.user_type);
            }
            else
            {
                sql = string.Format("UPDATE mag_event_visible_to_user " +
                            "SET mag_event_id='{0}',"+
                                "person_id='{1}'," +
                                "last_update=now()," +
                                "last_user='{2}'," +
                                "is_deleted='{3}'," +
                                "user_type='{5}' " +
                         "WHERE id='{4}'"+
                            " RETURNING *;", data.mag_event_id, data.person_id, personID, data.is_deleted, data.id, data.user_type);
            }
            return QueryContext<MagEventVisibleToUser>(sql).FirstOrDefault();
        }
        public List<MagEventVisibleToUser> GetExistingVisibleTo(int company_id, int mag_event_id)
        {
            List<MagEventVisibleToUser> returnResult = new List<MagEventVisibleToUser>();
            string sql = string.Empty;
            if (company_id != 0 && mag_event_id != 0)
            {
                // label depends on user_type, with person_id used for every lookup: 10 takes the
                // mag_member_group title, 20 takes the mag_my_product_member_segment name, and 30
                // takes the person's first and last name joined by a space. Any other type gives a
                // null label. Soft-deleted rows are excluded.
                sql = string.Format("SELECT mag_event_visible_to_user.id, mag_event_visible_to_user.mag_event_id, mag_event_visible_to_user.user_type, mag_event_visible_to_user.person_id, " +
                    " CASE WHEN mag_event_visible_to_user.user_type = 10 THEN ( SELECT mag_member_group.title FROM mag_member_group WHERE mag_member_group.id = mag_event_visible_to_user.person_id) " +
                    " WHEN mag_event_visible_to_user.user_type = 20 THEN ( SELECT mag_my_product_member_segment.name FROM mag_my_product_member_segment WHERE mag_my_product_member_segment.id = mag_event_visible_to_user.person_id) " +
                    " WHEN mag_event_visible_to_user.user_type = 30 THEN (( SELECT (person.first_name::text || ' '::text) || person.last_name::text FROM person WHERE person.person_id = mag_event_visible_to_user.person_id))::character varying ELSE NULL::character varying END AS label, " +
                    " mag_event_visible_to_user.company_id, mag_event_visible_to_user.is_deleted " +
                    " FROM mag_event_visible_to_user WHERE mag_event_visible_to_user.company_id = {0} AND mag_event_visible_to_user.mag_event_id = {1} AND mag_event_visible_to_user.is_deleted = false;",
                    company_id, mag_event_id);
                returnResult = QueryContext<MagEventVisibleToUser>(sql).ToList();
            }
            return returnResult;
        }

        public List<MagEventVisibleToUser> GetExistingVisibleToStatus(int company_id, int mag_event_id, int status)
        {
            List<MagEventVisibleToUser> returnResult = new List<MagEventVisibleToUser>();
            string sql = string.Empty;
            if (company_id != 0 && mag_event_id != 0)
            {
                // Reads mag_event_participant rather than the visibility table, and the WHERE uses
                // only the event id ({1}) and the status ({2}). The inner joins drop participants
                // with no person row or whose title has no sys_title row. Results are mapped onto
                // MagEventVisibleToUser, so only the columns that type maps are kept.
                sql = string.Format(@"Select Ps.username ,Ps.email ,Ps.first_name ,Ps.last_name ,Ps.person_id ,mep.mag_event_id ,mep.status, mep.id , st.title_description as title 
                    from mag_event_participant mep 
                  inner join person Ps ON Ps.person_id = mep.person_id 
                  inner join sys_title st ON st.title_id = Ps.title 
                  where mep.mag_event_id ={1} and mep.status ={2};"
                    , company_id, mag_event_id, status);
                returnResult = QueryContext<MagEventVisibleToUser>(sql).ToList();
            }
            return returnResult;
        }

        public object GetPushQueueStatausByNotificationId(PagingQuery Paging, int mag_event_id, int company_id, int status)
        {
            List<PushQueueDTO> returnResult = new List<PushQueueDTO>();

            int totalRows = 0;

            // Returns only participants who also have a visibility row for the same event and
            // company, matched on person_id. A person with several matching visibility rows
            // appears once per row.
            string sql = string.Format(@"Select Ps.username ,Ps.email ,Ps.first_name ,Ps.last_name ,Ps.person_id ,mev.mag_event_id 
                                      ,mep.status, mep.id , st.title_description as title from mag_event_visible_to_user mev 
                                       inner join person Ps ON Ps.person_id = mev.person_id
                                       inner join sys_title st ON st.title_id = Ps.title
                                       inner join mag_event_participant mep On mev.person_id = mep.person_id and mep.mag_event_id = mev.mag_event_id
                                       where mev.company_id={0} and mev.mag_event_id ={1} and mep.status ={2};"
                                       , company_id, mag_event_id, status);

            // sql_count holds the same query as sql, and totalRows is the number of rows it
            // returns, counted after the rows are fetched.
            string sql_count = string.Format(@"Select Ps.username ,Ps.email ,Ps.first_name ,Ps.last_name ,Ps.person_id ,mev.mag_event_id 
                                      ,mep.status, mep.id , st.title_description as title from mag_event_visible_to_user mev 
                                       inner join person Ps ON Ps.person_id = mev.person_id
                                       inner join sys_title st ON st.title_id = Ps.title
                                       inner join mag_event_participant mep On mev.person_id = mep.person_id and mep.mag_event_id = mev.mag_event_id
                                       where mev.company_id={0} and mev.mag_event_id ={1} and mep.status ={2};"
                                       , company_id, mag_event_id, status);


            // company_id is not checked here. With mag_event_id 0 nothing runs, which leaves an
            // empty list and totalRows at 0.
            if (mag_event_id != 0)
            {
                returnResult = QueryContext<PushQueueDTO>(sql).ToList();
                totalRows = QueryContext<PushQueueDTO>(sql_count).Count();

            }
            // totalPages is a ceiling division: 25 rows with a pageSize of "10" gives (25 + 9) /
            // 10 = 3 pages, and 0 rows gives 0. pageSize is parsed even when no query ran, so a
            // non-numeric value throws FormatException and "0" throws DivideByZeroException. items
            // holds every matching row, not just one page.
            return new { totalPages = (totalRows + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), totalItems = totalRows, items = returnResult };
         }

        public List<string> GetExistingVisibleToUserTexts(int company_id, int mag_event_id)
        {
            return new List<string>();
        }
    }
}
