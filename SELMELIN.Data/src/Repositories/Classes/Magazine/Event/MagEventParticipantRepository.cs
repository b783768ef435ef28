/*
 * Persists participants of magazine events: one mag_event_participant row per person and event,
 * with a status. UpsertMagEventParticipant inserts when the id is 0 and updates otherwise,
 * stamping audit fields from personID and companyID before the base Insert or Update runs the
 * parameterized statements. DeleteMagEventParticipant removes rows by company, event and person
 * rather than by row id, and reports whether any row went away.
 */
namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    using BTInfra.Data.Dapper;
    using SELMELIN.POCOs.Magazine.Events;

    public class MagEventParticipantRepository : DapperRepository<MagEventParticipant>
    {
        public MagEventParticipantRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        { }

        public MagEventParticipantRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        { }

        public override string selectSql
        {
            get
			{
                return @"SELECT	* FROM mag_event_participant {where} {orderby};";
            }
        }

        public override string insertSql
        {
            get
			{
				// Unlike the other event repositories, this insert takes create_date and
				// last_update from the object, so the application's clock sets them, not the
				// database's.
				return @"INSERT INTO mag_event_participant(" +
							"person_id," +
							"mag_event_id," +
							"status," +
							"create_date," +
							"create_user," +
							"last_update," +
							"last_user," +
							"company_id," +
							"is_deleted)" +
						"VALUES (:person_id," +
							":mag_event_id," +
							":status," +
							":create_date," +
							":create_user," +
							":last_update," +
							":last_user," +
							":company_id," +
							":is_deleted)" +
						"RETURNING *;";
			}
        }

        public override string updateSql
        {
            get
			{
				// create_date, create_user and company_id are absent, so an update keeps the
				// creation data and owner.
				return @"UPDATE mag_event_participant
							SET person_id=:person_id,
							mag_event_id=:mag_event_id,
							status=:status,
							last_update=:last_update,
							last_user=:last_user,
							is_deleted=:is_deleted
						 WHERE id=:id
							RETURNING *;";
			}
        }
        
        public override string deleteSql
        {
            get
			{
                return "DELETE FROM mag_event_participant WHERE id=:id;";
            }
        }

        public override string countSql
        {
            get
			{
                return @"SELECT count(id) FROM mag_event_participant {where};";
            }
        }

        public MagEventParticipantDetail UpsertMagEventParticipant(MagEventParticipantDetail data, int personID, int companyID)
		{
			MagEventParticipant dataID = new MagEventParticipant();
			if (data.id == 0)
			{
				// status and is_deleted are taken from data as given; only the owner and audit
				// fields are filled in here.
				data.company_id = companyID;
				data.create_date = System.DateTime.Now;
				data.create_user = personID;
				data.last_update = System.DateTime.Now;
				data.last_user = personID;
				MagEventParticipant info = new MagEventParticipant(data);
				dataID = this.Insert(info);
			}
			else
			{
				// An update changes only the editor stamp; the creation fields on data are not
				// written by updateSql.
				data.last_update = System.DateTime.Now;
				data.last_user = personID;
				MagEventParticipant info = new MagEventParticipant(data);
				dataID = this.Update(info);
			}

			return new MagEventParticipantDetail(dataID);
		}
		
		public bool DeleteMagEventParticipant(int personID, int eventID, int companyID)
		{
			string query = string.Format(@"DELETE FROM mag_event_participant WHERE company_id = {0} AND mag_event_id = {1} AND person_id = {2};", companyID, eventID, personID);

			// Returns true when ExecuteQuery reports a count above zero, so false means no
			// participant matched all three ids.
			return this.ExecuteQuery(query) > 0;
		}
	}
}
