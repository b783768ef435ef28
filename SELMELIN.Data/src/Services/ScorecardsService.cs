/*
 * Wraps ScorecardsRepo, keyed by scorecard_id, to look up an employee's scorecard type for a
 * period. Any repository exception is logged with the employee code and period, and null is
 * returned instead of throwing.
 */
using SELMELIN.Data.DataRepos;
using System;

namespace SELMELIN.Data.Services
{
    public class ScorecardsService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private ScorecardsRepo scorecardsRepo { get; set; }
        public ScorecardsService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.scorecardsRepo = new ScorecardsRepo(dbConnString, dbProvider, "scorecard_id");
        }

        /// <summary>
        /// Callers must allow for null, since every caught exception produces it;
        /// activeFiscalPeriod is passed to the repository unchanged.
        /// </summary>
        public string GetScorecardTypeByEmployeeAndPeriod(string empCode, string period, int activeFiscalPeriod)
        {
            try
            {
                return this.scorecardsRepo.GetScorecardTypeByEmployeeAndPeriod(empCode, period, activeFiscalPeriod);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ScorecardsService:GetScorecardTypeByEmployeeAndPeriod", "EmployeeCode: " + empCode + " | Period: " + period);
                return null;
            }
        }
    }
}
