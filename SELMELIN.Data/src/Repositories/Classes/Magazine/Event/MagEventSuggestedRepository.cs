/*
 * Keeps the links from a magazine event to the other events suggested alongside it, in
 * mag_event_suggested, with soft deletion through is_deleted. The SQL properties serve the generic
 * DapperRepository paths. UpsertMagEventSuggested instead builds its own statement and runs it
 * through QueryContext, taking the user and company from its arguments rather than from the
 * object. GetExistingMagEventSuggested returns the live links with each suggested event's title as
 * a label, and GetExistingMagEventSuggestedTitle returns those titles alone.
 */
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.Events;

using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    public class MagEventSuggestedRepository : DapperRepository<MagEventSuggested>
    {
        public MagEventSuggestedRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MagEventSuggestedRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql { get { return "SELECT	id,mag_event_id,suggested_mag_event_id,create_date,create_user,last_update,last_user,company_id,is_deleted " +
                        "FROM mag_event_suggested {where} {orderby};"; } }
        public override string countSql { get { return "SELECT count(id) FROM mag_event_suggested {where};"; } }
        public override string insertSql
        {
            get
            {
                // The database's now() fills create_date and last_update, so callers supply no
                // date values.
                return "INSERT INTO mag_event_suggested(mag_event_id,suggested_mag_event_id,create_date,create_user,last_update,last_user,company_id,is_deleted)" +
						"VALUES (:mag_event_id,:suggested_mag_event_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)"+
                        "RETURNING id,mag_event_id,suggested_mag_event_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are left out of SET, so an update never
                // moves a row to another company.
                return "UPDATE mag_event_suggested " +
                            "SET mag_event_id=:mag_event_id,"+
                                "suggested_mag_event_id=:suggested_mag_event_id," +
                                "last_update=now()," +
                                "last_user=:last_user," +
                                "is_deleted=:is_deleted " +
                         "WHERE id=:id" +
                            " RETURNING id,mag_event_id,suggested_mag_event_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql { get { return "DELETE FROM mag_event_suggested WHERE id=:id;"; } }
        /// <summary>
        /// An id of 0 inserts, and any other id updates that row. Values are placed as quoted
        /// literals, which PostgreSQL casts to the column types; a bool formats as True or False,
        /// which PostgreSQL reads as a boolean. RETURNING * hands back the stored row, and
        /// FirstOrDefault gives null when an update matches no id.
        /// </summary>
        public MagEventSuggested UpsertMagEventSuggested(MagEventSuggested data, int personID, int companyID)
        {
            string sql = string.Empty;
            if (data.id == 0)
            {
                sql = string.Format("INSERT INTO mag_event_suggested(mag_event_id,suggested_mag_event_id,create_date,create_user,last_update,last_user,company_id,is_deleted)" +
						"VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')"+
                        "RETURNING *;", data.mag_event_id, data.suggested_mag_event_id,personID, personID, companyID, data.is_deleted);
            }
            else
            {
                sql = string.Format("UPDATE mag_event_suggested " +
                            "SET mag_event_id='{0}',"+
                                "suggested_mag_event_id='{1}'," +
                                "last_update=now()," +
                                "last_user='{2}'," +
                                "is_deleted='{3}' " +
                         "WHERE id='{4}'"+
                            " RETURNING *;", data.mag_event_id, data.suggested_mag_event_id, personID, data.is_deleted, data.id);
            }
            // Both branches return the row through the same query call, so insert and update share
            // one result path.
            return QueryContext<MagEventSuggested>(sql).FirstOrDefault();
        }
        public List<MagEventSuggested> GetExistingMagEventSuggested(int company_id, int mag_event_id)
        {
            List<MagEventSuggested> returnResult = new List<MagEventSuggested>();
            string sql = string.Empty;
            // A zero company or event id skips the query and returns an empty list, without a
            // database round trip.
            if (company_id != 0 && mag_event_id != 0)
            {
                
                // suggested_mag_event_id is aliased to mag_event_id, so each result names the
                // suggested event, with its title in label. The inner join drops any link whose
                // suggested event has no mag_event row.
                sql = string.Format("SELECT es.id, es.suggested_mag_event_id AS mag_event_id, e.title AS label FROM mag_event_suggested es INNER JOIN mag_event e ON e.id = es.suggested_mag_event_id WHERE es.company_id = {0} AND es.mag_event_id = {1} AND es.is_deleted = false",
                    company_id, mag_event_id);
                returnResult = QueryContext<MagEventSuggested>(sql).ToList();
            }
            return returnResult;
        }
        /// <summary>
        /// As in GetExistingMagEventSuggested, titles of soft-deleted suggestions are left out.
        /// </summary>
        public List<string> GetExistingMagEventSuggestedTitle(int company_id, int mag_event_id)
        {
            List<string> returnResult = new List<string>();
            string sql = string.Empty;
            if (company_id != 0 && mag_event_id != 0)
            {

                // Each title is returned once per matching mag_event row, even if the same
                // suggestion is linked more than once, because IN does not repeat rows.
                sql = string.Format("SELECT title FROM mag_event WHERE id in (SELECT suggested_mag_event_id FROM mag_event_suggested WHERE company_id = {0} AND mag_event_id = {1} AND is_deleted = false)",
                    company_id, mag_event_id);
                returnResult = QueryContext<string>(sql).ToList();
            }
            return returnResult;
        }
    }
}
