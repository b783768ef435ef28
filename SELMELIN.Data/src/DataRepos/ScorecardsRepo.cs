/*
 * A repository for Scorecard records on a Dapper-based base class. Its one query calls the
 * database function score_scorecard_type_for and returns the first string it yields.
 */
using SynoTo.Data.Dapper;
using System;
using System.Linq;
using SELMELIN.POCOs;

namespace SELMELIN.Data.DataRepos
{
    public class ScorecardsRepo : DapperRepository<Scorecard>
    {
		public ScorecardsRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
		public ScorecardsRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

		public string GetScorecardTypeByEmployeeAndPeriod(string empCode, string period, int activeFiscalPeriod)
		{
			// Doubling single quotes keeps the values inside their SQL string literals, so ab'c
			// becomes 'ab''c'. FirstOrDefault below returns null when nothing comes back.
			string sqlCommand = $"select * from score_scorecard_type_for('{empCode.Replace("'","''")}','{period.Replace("'", "''")}',{activeFiscalPeriod})";
			var records = QueryContext<string>(sqlCommand);
			return records.FirstOrDefault();
		}
	}
}
