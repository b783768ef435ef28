/*
 * Turns scorecard scores into chart data, ranks one target against the others on the same
 * scorecard, and writes scorecard locks, rankings, exclusions, value edits and KPI definitions.
 * Chart building and ranking work on a ScorecardResponse already filled by other methods of the
 * partial class, and they write colours, chart strings and rank back onto it. Period-level actions
 * run named stored procedures through Dapper on the MSSQLServices connection. Value edits and KPI
 * rows go through SQLExecute, with queries built for Postgres. Each public method except
 * BuildJSONForChart catches its own exceptions and turns them into false or null, so callers must
 * check return values rather than expect exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using System.Web.UI;
using Newtonsoft.Json;
using System.Data.OleDb;
using BarcodeLib;
using System.Data.SqlClient;
using System.Data;
using System.Data.Sql;
using System.Configuration;
using Npgsql;
using BTInfra.Data.Dapper;


namespace SELMELIN.Data
{
    public partial class ScorecardManager
    {
        /// <summary>
        /// Static, so the one value is shared by every ScorecardManager instance.
        /// </summary>
        private static string _import_description = "ui_excel_import";

        #region Scorecard

        /// <summary>
        /// Builds one summary chart string and one string per category, each a comma-separated run
        /// of serialized slices with no enclosing brackets, and stores both on scRsp. It also
        /// writes each score's shade into its color field, so it must run after sc_score and
        /// sc_categories are filled.
        /// </summary>
        public void BuildJSONForChart(ScorecardResponse scRsp)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jSon = new System.Web.Script.Serialization.JavaScriptSerializer();

            Dictionary<string, string> catJsons = new Dictionary<string, string>();

            string GeneralChart = "";

            foreach (ScorecardKPICategory scat in scRsp.sc_categories)
            {
                List<Score> scoresSection = scRsp.sc_score.Where(s => s.category_id == scat.category_id).ToList();

                int colorCounter = 0;

                // Each score in a category gets a progressively lighter shade. The step is 1
                // divided by the score count, but never larger than 1/8. With 3 scores the step is
                // 0.125, and with 16 scores it is 0.0625, so the last shade always stays below
                // twice the base channel value.
                decimal colorInterval = 1.00m / Math.Max(scoresSection.Count(), 8);

                // Looks the category up again by id. When category ids are unique this is scat's
                // own colour, and FirstOrDefault finds at least scat itself.
                string hexColor = scRsp.sc_categories.Where(c => c.category_id == scat.category_id).FirstOrDefault().colour;

                // An empty colour falls back to grey, so the hex parsing below has digits to read.
                // A null colour falls back to grey as well.
                if (string.IsNullOrEmpty(hexColor))
                {
                    hexColor = "#888888";
                }

                // After the '#' is stripped, the value needs at least six hex digits, read as
                // RRGGBB below. A shorter string, such as a three-digit shorthand, makes Substring
                // throw, and this method has no catch.
                hexColor = hexColor.Replace("#", "");

                foreach (SELMELIN.POCOs.Score sc in scoresSection)
                {
                    // A category key is only created once the category has a score, so categories
                    // without scores get no entry in chartCategoriesJsonData.
                    if (!catJsons.Keys.Contains(sc.category_id.ToString()))
                    {
                        catJsons.Add(sc.category_id.ToString(), "");
                    }

                    int hexRed = Convert.ToInt32(hexColor.Substring(0, 2), 16);
                    int hexGreen = Convert.ToInt32(hexColor.Substring(2, 2), 16);
                    int hexBlue = Convert.ToInt32(hexColor.Substring(4, 2), 16);

                    // Worked example for base channel 0x33 (51) with step 0.125: counter 0 gives
                    // 51, counter 1 gives 57.375, rounded to 57 (0x39), and counter 2 gives 63.75,
                    // rounded to 64 (0x40). Min caps each channel at 255, so X2 formatting yields
                    // two digits. A channel of 0 stays 0 at every step.
                    hexRed = (int)Math.Round(Math.Min(hexRed + ((decimal)hexRed * colorCounter * colorInterval), 255), 0);
                    hexGreen = (int)Math.Round(Math.Min(hexGreen + ((decimal)hexGreen * colorCounter * colorInterval), 255), 0);
                    hexBlue = (int)Math.Round(Math.Min(hexBlue + ((decimal)hexBlue * colorCounter * colorInterval), 255), 0);

                    string newColor = "";

                    newColor = "#" + hexRed.ToString("X2") + hexGreen.ToString("X2") + hexBlue.ToString("X2");

                    ff<string, int, string> kpiChart = new ff<string, int, string>(sc.categorytitle, sc.points, newColor);

                    // Each score's slice is labelled with its categorytitle, holds its points and
                    // uses its shade. It is appended with a leading comma that is stripped after
                    // the loops.
                    catJsons[sc.category_id.ToString()] = catJsons[sc.category_id.ToString()] + "," + jSon.Serialize(kpiChart);

                    // Writes the shade back onto the response so each score can be matched with
                    // its chart slice. It targets the first score with this kpi_id, which is sc
                    // itself only when kpi_ids are unique in sc_score.
                    scRsp.sc_score.Where(s => s.kpi_id == sc.kpi_id).FirstOrDefault().color = newColor;

                    colorCounter++;
                }

                // The grey 'rest' slice is the category's total of targetpoints minus points. With
                // targets of 40 and 60 and points of 30 and 45, it is 25. A negative total passes
                // through unchanged when points exceed targets.
                if (catJsons.ContainsKey(scat.category_id.ToString()))
                {
                    catJsons[scat.category_id.ToString()] = catJsons[scat.category_id.ToString()] + "," + jSon.Serialize(new ff<string, int, string>("rest", scRsp.sc_score.Where(s => s.category_id == scat.category_id).Sum(s => s.targetpoints - s.points), "#f7f7f9"));
                }

                // The summary chart gets one slice per category, with that category's summed
                // points and its stored colour, not the grey fallback chosen above.
                GeneralChart = GeneralChart + "," + jSon.Serialize(new ff<string, int, string>(scat.title, scRsp.sc_score.Where(s => s.category_id == scat.category_id).Sum(s => s.points), scat.colour));

            }
            
            // Closing 'rest' slice for the whole scorecard: the sum of all targetpoints minus the
            // sum of all points.
            GeneralChart = GeneralChart + "," + jSon.Serialize(new ff<string, int, string>("rest", scRsp.sc_score.Sum(s => s.targetpoints) - scRsp.sc_score.Sum(s => s.points), "#f7f7f9"));

            // Every piece was appended with a leading comma, so the first character is dropped
            // here and for each category string below.
            if (GeneralChart.Length > 0)
            {
                GeneralChart = GeneralChart.Substring(1);
            }

            // Iterates over a copy of the keys because the loop body assigns into the dictionary,
            // which would invalidate a live key enumerator.
            foreach (string key in catJsons.Keys.ToList())
            {
                if (catJsons[key].Length > 0)
                {

                    catJsons[key] = catJsons[key].Substring(1);
                }
            }

            scRsp.chartGeneralJsonData = GeneralChart;

            scRsp.chartCategoriesJsonData = catJsons;
        }

        /// <summary>
        /// Ranks target table_id among all targets of the scorecard by total points for period_id.
        /// The current target's total comes from the scores already in response. Every other
        /// target's scorecard is loaded through GetStoreScorecard, one call per target.
        /// </summary>
        private void CalculateRanking(ScorecardResponse response, int table_id, int period_id)
        {
            List<ScorecardTarget> targets = GetScorecardTargets(response.sc_head.scorecard_id, response.sc_head.company_id);

            foreach (ScorecardTarget target in targets)
            {
                if (target.target_id == table_id)
                {
                    target.points = response.sc_score.Sum(s => s.points);
                }
                else
                {
                    ScorecardResponse rankingResponse = GetStoreScorecard(response.sc_head.scorecard_id, target.target_id, response.sc_head.company_id, period_id, false, false);
                    target.points = rankingResponse.sc_score.Sum(s => s.points);
                }
            }


            response.Ranking = 0;
            response.TargetsNumber = 0;

            // Sorts by total points, highest first. OrderByDescending is stable, so tied targets
            // keep the order GetScorecardTargets returned. Example: totals of 80, 70 and 50, with
            // table_id at 70, give Ranking 2 and TargetsNumber 3.
            targets = targets.OrderByDescending(t => t.points).ToList();

            if (targets.Count() > 0)
            {
                // If table_id is not among the targets, FirstOrDefault gives null, IndexOf returns
                // -1 and Ranking becomes 0. With no targets at all, both values stay 0 from the
                // reset above.
                response.Ranking = targets.IndexOf(targets.FirstOrDefault(t => t.target_id == table_id)) + 1;
                response.TargetsNumber = targets.Count();
            }

        }

        #region scorecard_setup

        /// <summary>
        /// Runs SCORE_Lock_Scorecard_Data for one scorecard and fiscal period, recording
        /// actionPersonID. Returns a boxed true on success, or a boxed false after logging an
        /// exception, so the result is typed object rather than bool.
        /// </summary>
        public object LockScorecard(int scorecardID, string period, int actionPersonID)
        {
            try
            {
                // The connection string is read on every call. If MSSQLServices is missing,
                // ToString on the null entry throws inside the try and the method returns false.
                ScorecardGVLocksDapperRepo scdRp = new ScorecardGVLocksDapperRepo(new BTInfra.Data.Dapper.DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"), "ScoreCard_ID");

                Dapper.DynamicParameters dp = new Dapper.DynamicParameters();

                dp.Add("@ScorecardID", scorecardID);
                dp.Add("@FiscalPeriod", period);
                dp.Add("@PersonID", actionPersonID);

                scdRp.ExecuteProc("SCORE_Lock_Scorecard_Data", dp);

                return true;
            }
            catch (Exception e)
            {

                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:LockScorecard", "Scorecard ID: " + scorecardID.ToString() + " | Period: " + period);
                return false;
            }
        }

        /// <summary>
        /// Counterpart of LockScorecard: runs SCORE_Unlock_Scorecard_Data with the same three
        /// parameters and gives the same boxed true or false result.
        /// </summary>
        public object UnlockScorecard(int scorecardID, string period, int personID)
        {

            try
            {
                ScorecardGVLocksDapperRepo scdRp = new ScorecardGVLocksDapperRepo(new BTInfra.Data.Dapper.DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"), "ScoreCard_ID");

                Dapper.DynamicParameters dp = new Dapper.DynamicParameters();

                dp.Add("@ScorecardID", scorecardID);
                dp.Add("@FiscalPeriod", period);
                dp.Add("@PersonID", personID);

                scdRp.ExecuteProc("SCORE_Unlock_Scorecard_Data", dp);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:UnlockScorecard", "Scorecard ID: " + scorecardID.ToString() + " | Period: " + period);

                return false;
            }
        }

        /// <summary>
        /// Asks the database to run SCORE_Scorecard_Period_Ranking_Calc for the scorecard and
        /// period. This path is separate from the in-memory CalculateRanking above, which only
        /// fills the response.
        /// </summary>
        public object RecalculatePeriodRankings(int scorecardID, string period, int personID) {

            try
            {
                ScorecardGVLocksDapperRepo scdRp = new ScorecardGVLocksDapperRepo(new BTInfra.Data.Dapper.DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"), "ScoreCard_ID");

                Dapper.DynamicParameters dp = new Dapper.DynamicParameters();

                dp.Add("@ScorecardID", scorecardID);
                dp.Add("@FiscalPeriod", period);
                dp.Add("@PersonID", personID);

                scdRp.ExecuteProc("SCORE_Scorecard_Period_Ranking_Calc", dp);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:UnlockScorecard", "Scorecard ID: " + scorecardID.ToString() + " | Period: " + period);

                return false;
            }
        }

        /// <summary>
        /// Runs SCORE_Exclude_Employee_From_Scorecard for one employee code in one scorecard and
        /// period. A false result means the call threw and the error was logged.
        /// </summary>
        public object ExcludeFromScorecard(int scorecardID, string period, string empCode, int actionPersonID)
        {
            try
            {
                ScorecardGVLocksDapperRepo scdRp = new ScorecardGVLocksDapperRepo(new BTInfra.Data.Dapper.DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"), "ScoreCard_ID");

                Dapper.DynamicParameters dp = new Dapper.DynamicParameters();

                dp.Add("@ScorecardID", scorecardID);
                dp.Add("@FiscalPeriod", period);
                dp.Add("@EmployeeCode", empCode);
                dp.Add("@PersonID", actionPersonID);

                scdRp.ExecuteProc("SCORE_Exclude_Employee_From_Scorecard", dp);

                return true;
            }
            catch (Exception e)
            {

                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:LockScorecard", "Scorecard ID: " + scorecardID.ToString() + " | Period: " + period );
                return false;
            }
        }

        /// <summary>
        /// Mirror of ExcludeFromScorecard with the same four parameters, running
        /// SCORE_Include_Employee_To_Scorecard instead.
        /// </summary>
        public object IncludeToScorecard(int scorecardID, string period, string empCode, int actionPersonID)
        {
            try
            {
                ScorecardGVLocksDapperRepo scdRp = new ScorecardGVLocksDapperRepo(new BTInfra.Data.Dapper.DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"), "ScoreCard_ID");

                Dapper.DynamicParameters dp = new Dapper.DynamicParameters();

                dp.Add("@ScorecardID", scorecardID);
                dp.Add("@FiscalPeriod", period);
                dp.Add("@EmployeeCode", empCode);
                dp.Add("@PersonID", actionPersonID);

                scdRp.ExecuteProc("SCORE_Include_Employee_To_Scorecard", dp);

                return true;
            }
            catch (Exception e)
            {

                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:LockScorecard", "Scorecard ID: " + scorecardID.ToString() + " | Period: " + period);
                return false;
            }
        }

        #endregion

        #region scorecard_data

        

        /// <summary>
        /// Only existing values are written. A nonzero value_id is passed to UpdateScorecardValue,
        /// while value_id 0 comes back unchanged with no database call. A null result means the
        /// update failed and was logged.
        /// </summary>
        public ScorecardEditGeneral AddUpdateScorecardValueEdit(
            ScorecardEditGeneral score_info, LoginInfo LoginUser, int target_type)
        {
            try
            {
                if (score_info.value_id != 0)
                {
                    score_info = UpdateScorecardValue(score_info, LoginUser, target_type);
                }

                return score_info;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:AddUpdateScorecardValue",
                    score_info.value_id.ToString());
                return null;
            }

        }

        /// <summary>
        /// Processes each edit in turn and returns results in the same order and count. A failed
        /// item appears as null in the list rather than stopping the loop. The whole call returns
        /// null when the loop itself throws, for example on a null Info.
        /// </summary>
        public List<ScorecardEditGeneral> AddUpdateScorecardValueEdits(List<ScorecardEditGeneral> Info, LoginInfo LoginUser, int target_type)
        {
            try
            {
                List<ScorecardEditGeneral> SInfo= new List<ScorecardEditGeneral>(); ;
                foreach (ScorecardEditGeneral score in Info)
                { 
                        ScorecardEditGeneral newScore= AddUpdateScorecardValueEdit(score, LoginUser, target_type);
                        SInfo.Add(newScore);
                }
                return SInfo;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:AddUpdateScorecardValues",
                    LoginUser.person_id.ToString());
                return null;
            }

        }

        /// <summary>
        /// Loads the stored row by value_id from the table matching target_type (Person, Store or
        /// Group). It overwrites value and target, sets both recalculate flags, stamps the user and
        /// today's date, and saves the row. Returns the incoming score_info, not the reloaded row.
        /// </summary>
        public ScorecardEditGeneral UpdateScorecardValue(ScorecardEditGeneral score_info, LoginInfo LoginUser, int target_type)
        {

            try
            {
                // The single filter matches value_id to the edit's id, and each branch below edits
                // only the first returned row.
                PagingExtender request = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode("","","","")
                        {
                            key = "value_id",
                            mark = "equals",
                            value = score_info.value_id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                    {
                    }
                };

                using (SQLExecute scoreExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // A target_type other than these three leaves the database untouched and still
                    // returns score_info.
                    if (target_type == (int)ScorecardType.Person)
                    {
                        List<ScorecardEditPerson> existingScore = scoreExec.Select<ScorecardEditPerson>(request.GetExtender<ScorecardEditPerson>(Binarytree.Data.Enums.dbType.postgres));

                        // If no row matches, indexing [0] throws, the catch logs the error and the
                        // method returns null.
                        existingScore[0].value = score_info.value;
                        existingScore[0].target = score_info.target;
                        existingScore[0].recalculate_percentage = true;
                        existingScore[0].recalculate_points = true;
                        existingScore[0].last_user = LoginUser.person_id;
                        // Only the date part is stored, so several edits made on one day carry the
                        // same last_update.
                        existingScore[0].last_update = DateTime.Now.Date;

                        scoreExec.Update<ScorecardEditPerson>(existingScore[0]);
                    }
                    else if (target_type == (int)ScorecardType.Store)
                    {
                        List<ScorecardEditStore> existingScore = scoreExec.Select<ScorecardEditStore>(request.GetExtender<ScorecardEditStore>(Binarytree.Data.Enums.dbType.postgres));

                        existingScore[0].value = score_info.value;
                        existingScore[0].target = score_info.target;
                        existingScore[0].recalculate_percentage = true;
                        existingScore[0].recalculate_points = true;
                        existingScore[0].last_user = LoginUser.person_id;
                        existingScore[0].last_update = DateTime.Now.Date;

                        scoreExec.Update<ScorecardEditStore>(existingScore[0]);
                    }
                    else if (target_type == (int)ScorecardType.Group)
                    {
                        List<ScorecardEditGroup> existingScore = scoreExec.Select<ScorecardEditGroup>(request.GetExtender<ScorecardEditGroup>(Binarytree.Data.Enums.dbType.postgres));

                        existingScore[0].value = score_info.value;
                        existingScore[0].target = score_info.target;
                        existingScore[0].recalculate_percentage = true;
                        existingScore[0].recalculate_points = true;
                        existingScore[0].last_user = LoginUser.person_id;
                        existingScore[0].last_update = DateTime.Now.Date;

                        scoreExec.Update<ScorecardEditGroup>(existingScore[0]);
                    }

                    return score_info;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:updateProduct", score_info.value_id.ToString());
                return null;
            }
        }

        #endregion

        #region kpi_definition

        /// <summary>
        /// Inserts or updates a KPI bucket. An id of zero or less counts as new and gets creation
        /// stamps, and every call refreshes last_update and last_user from
        /// CurrentProfile.LoginUser. The stamps are set on request before the write, so they stay
        /// on the caller's object even when the write fails. An exception returns null without
        /// logging.
        /// </summary>
        public ScorecardKPIBucket UpsertKPIDefinition(ScorecardKPIBucket request)
        {
            try
            {
                if (request.kpi_bucket_id <= 0)
                {
                    request.create_date = DateTime.Now;
                    request.create_user = CurrentProfile.LoginUser.person_id;
                }
                request.last_update = DateTime.Now;
                request.last_user = CurrentProfile.LoginUser.person_id;

                using (SQLExecute scoreExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return scoreExec.UpSert<ScorecardKPIBucket>(request);
                }

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes the bucket passed in. True only means Delete returned without throwing, and an
        /// exception becomes false without logging.
        /// </summary>
        public bool DeleteScorecardKPI(ScorecardKPIBucket request)
        {
            try
            {
                using (SQLExecute scoreExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    scoreExec.Delete<ScorecardKPIBucket>(request);
                    return true;
                }

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the scope types whose company_id equals the argument, using a query built for
        /// Postgres. On failure it logs and returns null, which tells a failure apart from an empty
        /// list.
        /// </summary>
        public List<ScorecardKPIScopeType> GetScopeType(int company_id)
        {
            try
            {

                PagingExtender request = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>(){
                        new FilterNode("","","",""){ key="company_id",mark="equals",value=company_id.ToString()}
                    },
                    quickFilter = new List<FilterNode>()
                };

                List<ScorecardKPIScopeType> scopes = new List<ScorecardKPIScopeType>();

                using (SQLExecute companyExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    scopes = companyExec.Select<ScorecardKPIScopeType>(request.GetExtender<ScorecardKPIScopeType>(Binarytree.Data.Enums.dbType.postgres));
                    return scopes;
                }


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScopeType", company_id.ToString());
                return null;
            }
        }

        #endregion

        #endregion
    }
}
