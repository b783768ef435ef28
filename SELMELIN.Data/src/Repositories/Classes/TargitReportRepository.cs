/*
 * Passes a user name to the gettargitusername database function and returns the first value it
 * yields. Every base CRUD SQL property throws, so that lookup is the class's only use.
 */
using System;
using System.Linq;
using BTInfra.Data.Dapper;

namespace SELMELIN.Data.Repositories.Classes
{
	public class TargitReportRepository : DapperRepository<TargitReport>
	{
		public TargitReportRepository(string connstr, string providerName, string keyColumn)
		: base(connstr, providerName, keyColumn) { }

		public TargitReportRepository(DapperContext ctx, string keyColumn)
			: base(ctx, keyColumn) { }

		public override string selectSql
		{
			get { throw new NotSupportedException(); }
		}

		public override string insertSql
		{
			get { throw new NotSupportedException(); }
		}

		public override string updateSql
		{
			get { throw new NotSupportedException(); }
		}

		public override string deleteSql
		{
			get { throw new NotSupportedException(); }
		}

		public override string countSql
		{
			get { throw new NotSupportedException(); }
		}

		public string GetTargitUsernameByUsername(string username)
		{
			try
			{
				// Null becomes an empty string and each single quote is doubled so the value stays
				// inside the quoted SQL literal; for example, ab'c becomes ab''c.
				string safeUsername = (username ?? string.Empty).Replace("'", "''");
				string query = string.Format(@"SELECT * FROM gettargitusername('{0}');",safeUsername );
				// FirstOrDefault returns null when the function yields no rows.
				return base.QueryContext<string>(query).FirstOrDefault();
			}
			catch (Exception e)
			{
				// Logged with a location tag, then rethrown unchanged so the caller sees the
				// original exception.
				ErrorHandler.ErrorLog(e.Message, "Selmelin.Data.Repositories:TargitReportRepository:GetTargitUsernameByUsername", string.Empty);
				throw;
			}
		}
	}
}
