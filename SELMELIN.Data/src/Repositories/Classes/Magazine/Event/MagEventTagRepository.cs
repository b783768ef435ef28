/*
 * Keeps tag assignments for magazine events in mag_event_tag. Each row pairs a mag_event_id with a
 * tag_id and is soft-deleted through is_deleted. The class has the same shape as the
 * suggested-event repository: template SQL for the base class, an upsert that formats its own
 * statement and returns the stored row, and lookups that run only when both the company and event
 * ids are non-zero. The lookups differ in what they return and in whether they keep soft-deleted
 * rows.
 */
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.Events;
using SELMELIN.POCOs.Magazine;

using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    public class MagEventTagRepository : DapperRepository<MagEventTag>
    {
        public MagEventTagRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MagEventTagRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql { get { return "SELECT	id,mag_event_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted " +
                        "FROM mag_event_tag {where} {orderby};"; } }
        public override string countSql { get { return "SELECT count(id) FROM mag_event_tag {where};"; } }
        public override string insertSql
        {
            get
            {
                // now() fills both create_date and last_update on insert, so the caller supplies
                // no dates.
                return "INSERT INTO mag_event_tag(mag_event_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted)" +
						"VALUES (:mag_event_id,:tag_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)"+
                        "RETURNING id,mag_event_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Only mag_event_id, tag_id, last_user and is_deleted change, and last_update is
                // reset to now(). The creation fields and company_id keep their inserted values.
                return "UPDATE mag_event_tag " +
                            "SET mag_event_id=:mag_event_id,"+
                                "tag_id=:tag_id," +
                                "last_update=now()," +
                                "last_user=:last_user," +
                                "is_deleted=:is_deleted " +
                         "WHERE id=:id" +
                            " RETURNING id,mag_event_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql { get { return "DELETE FROM mag_event_tag WHERE id=:id;"; } }
        /// <summary>
        /// A data.id of 0 selects the INSERT; otherwise the row with that id is updated. On insert,
        /// personID fills both create_user and last_user, and companyID is written only at insert.
        /// The method returns the row from RETURNING *, or null if no row was written.
        /// </summary>
        public MagEventTag UpsertMagEventTag(MagEventTag data, int personID, int companyID)
        {
            string sql = string.Empty;
            if (data.id == 0)
            {
                sql = string.Format("INSERT INTO mag_event_tag(mag_event_id,tag_id,create_date,create_user,last_update,last_user,company_id,is_deleted)" +
						"VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')"+
                        "RETURNING *;", data.mag_event_id, data.tag_id,personID, personID, companyID, data.is_deleted);
            }
            else
            {
                sql = string.Format("UPDATE mag_event_tag " +
                            "SET mag_event_id='{0}',"+
                                "tag_id='{1}'," +
                                "last_update=now()," +
                                "last_user='{2}'," +
                                "is_deleted='{3}' " +
                         "WHERE id='{4}'"+
                            " RETURNING *;", data.mag_event_id, data.tag_id, personID, data.is_deleted, data.id);
            }
            return QueryContext<MagEventTag>(sql).FirstOrDefault();
        }
        public List<MagEventTag> GetExistingTags(int company_id, int mag_event_id)
        {
            List<MagEventTag> returnResult = new List<MagEventTag>();
            string sql = string.Empty;
            if (company_id != 0 && mag_event_id != 0)
            {
                // There is no is_deleted filter here, so soft-deleted assignments are returned
                // too, and only id, mag_event_id and tag_id are filled.
                sql = string.Format("SELECT id, mag_event_id, tag_id from mag_event_tag WHERE company_id = {0} AND mag_event_id = {1}",
                company_id, mag_event_id);
                returnResult = QueryContext<MagEventTag>(sql).ToList();

            }
            return returnResult;
        }
        public List<MagEventTagDetail> GetExistingTagsByEvent(int company_id, int mag_event_id)
        {
            List<MagEventTagDetail> returnResult = new List<MagEventTagDetail>();
            string sql = string.Empty;
            if (company_id != 0 && mag_event_id != 0)
            {
                // Joins mag_tag to put each tag's description in label, keeping only rows with
                // is_deleted false. The inner join drops any tag id that has no mag_tag row.
                sql = string.Format("SELECT et.id, et.mag_event_id, et.tag_id, t.description AS label FROM mag_event_tag et INNER JOIN mag_tag t ON t.id = et.tag_id WHERE et.company_id = {0} AND et.mag_event_id = {1} AND et.is_deleted = false",
                    company_id, mag_event_id);
                returnResult = QueryContext<MagEventTagDetail>(sql).ToList();
            }
            return returnResult;
        }
        public List<string> GetExistingTagTexts(int company_id, int mag_event_id)
        {
            List<string> returnResult = new List<string>();
            string sql = string.Empty;
            if (company_id != 0 && mag_event_id != 0)
            {

                // The subquery has no is_deleted filter. Because IN returns each mag_tag row once,
                // a tag assigned twice still yields one description.
                sql = string.Format("SELECT description FROM mag_tag WHERE id in (SELECT tag_id FROM mag_event_tag WHERE company_id = {0} AND mag_event_id = {1})",
                    company_id, mag_event_id);
                returnResult = QueryContext<string>(sql).ToList();
            }
            return returnResult;
        }
    }
}
