/*
 * Two repositories over DailyAgendaRecord split a daily agenda across two tables.
 * TargetsDailyAgendaRepo keeps file name, extension, reference date, creator and company in
 * company_store_target_daily_agenda. TargetsDailyAgendaRepoData keeps file_data in
 * company_store_target_daily_agenda_data. Both key on record_id, and neither supports update or
 * count.
 */
using System;
using SELMELIN.POCOs.Targets;
using BTInfra.Data.Dapper;

namespace SELMELIN.Data.Repositories.Classes
{
	public class TargetsDailyAgendaRepoData : DapperRepository<DailyAgendaRecord>
	{
		public TargetsDailyAgendaRepoData(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn) { }

		public override string selectSql
		{
			get
			{
				// SELECT * returns every column of the data table, mapped by name onto
				// DailyAgendaRecord.
				return "SELECT * FROM company_store_target_daily_agenda_data {where} {orderby}";
			}
		}

		public override string insertSql
		{
			get 
			{
				// record_id is taken from the object rather than generated, so it must hold the
				// intended id before the insert. Only record_id is returned.
				return @"
					INSERT INTO company_store_target_daily_agenda_data( record_id, file_data)
					VALUES (:record_id, :file_data)
					RETURNING record_id;
				";
			}
		}

		public override string updateSql
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override string deleteSql
		{
			get
			{
				return "DELETE FROM company_store_target_daily_agenda_data WHERE record_id=:record_id;";
			}
		}


		public override string countSql
		{
			get
			{
				throw new NotSupportedException();
			}
		}
	}

	public class TargetsDailyAgendaRepo : DapperRepository<DailyAgendaRecord>
	{
		public TargetsDailyAgendaRepo(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn) { }

		public override string selectSql
		{
			get
			{
				return @"SELECT record_id, file_name, file_extension, reference_date, create_user, create_date,company_id
						FROM company_store_target_daily_agenda {where} {orderby}";
			}
		}

		public override string insertSql
		{
			get
			{
				// record_id and create_date are not supplied here, and RETURNING reads back the
				// values the database stored for them.
				return @"INSERT INTO company_store_target_daily_agenda( file_name, file_extension, reference_date, create_user, company_id)
						VALUES ( :file_name, :file_extension, :reference_date, :create_user, :company_id)
						RETURNING record_id,file_name,file_extension,reference_date,create_user,create_date,company_id;
				";
			}
		}

		public override string updateSql
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public override string deleteSql
		{
			get
			{
				// Deletes only the metadata row; the data table row is removed separately through
				// TargetsDailyAgendaRepoData.
				return "DELETE FROM company_store_target_daily_agenda WHERE record_id=:record_id;";
			}
		}


		public override string countSql
		{
			get
			{
				throw new NotSupportedException();
			}
		}
	}
}
