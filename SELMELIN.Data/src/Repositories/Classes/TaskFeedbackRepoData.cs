/*
 * Stores file data attached to task feedback in company_task_feedback_data, keyed by feedback_id,
 * and reports how much storage the files of a set of feedbacks take. Insert and delete use named
 * parameters. The size query runs its id list through ToIdList before formatting it into the SQL.
 */
using System.Globalization;
using System.Linq;

using SynoTo.Data.Dapper;

using SELMELIN.POCOs.Tasks;


namespace SELMELIN.Data.Repositories.Classes
{
	public class TaskFeedbackRepoData: DapperRepository<TaskFeedback>
	{
		public TaskFeedbackRepoData(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
		}

		public override string selectSql
		{
			get
			{
				return "SELECT * FROM company_task_feedback_data {where} {orderby}";
			}
		}

		public override string insertSql
		{
			get
			{
			    return @"
					INSERT INTO company_task_feedback_data( feedback_id, file_data)
					VALUES (:feedback_id, :file_data)
					;
				";
			}
		}

		public override string deleteSql
		{
			get
			{
				// Removes every data row of the feedback, not a single file.
				return @"DELETE FROM company_task_feedback_data WHERE feedback_id=:feedback_id;";
			}
		}



		public int GetFeedbacksSize(string IDs)
		{
			// pg_column_size gives the stored size in bytes of each file_data value, which can be
			// smaller than the raw file when PostgreSQL compresses it; the sum is then cast to
			// integer.
			var sqlStr = string.Format(@"SELECT 
                                            SUM(pg_column_size(file_data))::integer as file_size
                                           FROM company_task_feedback_data WHERE feedback_id in ({0});",ToIdList(IDs));

			return this.QueryContext<int>(sqlStr).FirstOrDefault();
		}

		private static string ToIdList(string ids)
		{
			// Parses each comma-separated id as a long and prints it back, so ' 4, 12' becomes
			// 4,12. An empty or non-numeric entry throws FormatException and a value outside the
			// long range throws OverflowException, so no SQL is run in those cases.
			return string.Join(",", ids.Split(',').Select(id =>
				long.Parse(id.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
		}
	}
}
