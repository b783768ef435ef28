/*
 * Builds an Excel export of the reward vouchers for one SPIF and returns it as bytes, choosing
 * between a scorecard ranking sheet, a combined ranking-and-voucher workbook, or a single voucher
 * sheet. ExportSPIFVouchers drives the flow: it checks for scorecard conditions, loads voucher
 * rows through GetVoucherData, recomputes each row's reward_value according to the reward helper's
 * validation type and condition, drops unrewarded included rows, and hands the list to
 * ExcelReport. GetRankingData and GetBasicSalesRankingData read ranking rows over the SQLExecute
 * connection, while GetVoucherData reads sales rows from a SQL Server connection string that joins
 * linked-server tables. All three readers return null for a zero id or after logging an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using System.Data;
using SELMELIN.Utilities.Reporting;
using SELMELIN.POCOs.Spif;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data.Extenders;
using System.Data.SqlClient;

namespace SELMELIN.Data
{
    public partial class SPIFundsManager
    {
        #region  EXPORT VOUCHCERS
        /// <summary>
        /// Returns the workbook bytes; the branch taken depends on AreSpifConditionScorecard first,
        /// then on the helper's condition_validation_type and scope, and any validation type other
        /// than the two handled leaves the SQL reward values untouched before filtering and export.
        /// </summary>
        public byte[] ExportSPIFVouchers(int spifID, int companyID, List<FilterNode> exprtFilters)
        {
            //detecting scorecard conditions
            var checkConditionScorecard = AreSpifConditionScorecard(spifID, companyID);
            // Scorecard SPIFs skip voucher data entirely and export only ranking rows, so the
            // voucher header and helper are never loaded on this path.
            if (checkConditionScorecard)
            {
                List<SPIFScorecardRanking> rankingData = GetRankingData(spifID);
                ExcelReport<SPIFScorecardRanking> report = new ExcelReport<SPIFScorecardRanking>();
                // The sheet/file name is the prefix plus the SPIF id, e.g. spifID 42 gives
                // "SPIF_Rankings_42".
                return report.ExportExcel(rankingData, "SPIF_Rankings_" + spifID);
            }
            else
            {
                SPIFHeader spifHeader = GetSPIFHeader(spifID, companyID);

                // The header's country picks the Greek or Cyprus sales table inside
                // GetVoucherData; a country other than those two leads to a null list.
                var exportData = GetVoucherData(spifID, spifHeader.country);
                var vHelper = GETSPIFRewardVoucherHelper(spifID, companyID);
                if (vHelper.condition_validation_type == (int)POCOs.Spif.ConditionValidationTypes.WithConditionalBilling)
                {
                    #region CALCULATIONS
                    foreach (var row in exportData)
                    {
                        // calc reward values
                        if (row.exclusion_reason.Contains("ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ"))
                        {
                            // Rows whose reason contains this text are the ones built for
                            // EXCLUDED_FLAG 1 to 4, so they earn nothing; the flag 0 label is a
                            // substring of these labels but does not contain the whole tested
                            // text.
                            row.reward_value = 0;
                        }

                        // Sums the quantities of the employee's rows that are not marked by the
                        // tested text; Convert.ToInt32 rounds each decimal quantity to the nearest
                        // even integer on a tie, so 2.5 counts as 2 and 1.5 as 2.
                        var emp_qty = exportData.Where(c => c.employee_code == row.employee_code && !c.exclusion_reason.Contains("ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ")).Sum(c => Convert.ToInt32(c.quantity));
                        if (emp_qty != 0)
                        {
                            // Splits the employee's reward across rows by quantity share: reward
                            // 30 with included quantities 1 and 2 gives 30*1/3 = 10 and 30*2/3 =
                            // 20. Excluded rows were zeroed first, so they stay 0, and a zero
                            // total leaves the row's value as read.
                            row.reward_value = Math.Round(Math.Round(row.reward_value, 2) * row.quantity / emp_qty, 2);
                        }

                    }
                    #endregion
                    #region BASIC SALES EXPORT
                    // Basic-sales SPIFs return a two-sheet workbook here and never reach the
                    // shared filtering and single-sheet export at the end of the method.
                    if (vHelper.scope == (int)POCOs.Spif.Scope.BasicSales)
                    {
                        #region BASIC SALES RANKING
                        // Ranking rows come from the basic-sales result table, which is separate
                        // from the scorecard table used by GetRankingData.
                        List<SPIFBasicSalesRanking> rankingData = GetBasicSalesRankingData(spifID);
                        //cleaning excluded rows
                        exportData.RemoveAll(d => d.exclusion_reason == "ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ" && d.reward_value == 0);

                        #endregion
                        // Each entry maps a sheet-name prefix to the row list, an empty list, and
                        // the row type ExcelReport should use to read that list, since the list is
                        // stored as object.
                        Dictionary<string, Tuple<object, List<string>, Type>> pairs = new Dictionary<string, Tuple<object, List<string>, Type>>();

                        // Ranking sheet is added first and the voucher sheet second; the removal
                        // above has already dropped flag 0 rows with no reward from the voucher
                        // list.
                        pairs.Add("SPIF_Rankings_", new Tuple<object, List<string>, Type>(rankingData, new List<string>(), typeof(SPIFBasicSalesRanking)));

                        pairs.Add("SPIF_Vouchers_", new Tuple<object, List<string>, Type>(exportData, new List<string>(), typeof(SPIFVoucher)));

                        ExcelReport<SpifFullExcel> excel = new ExcelReport<SpifFullExcel>();
                        return excel.ExportExcelWithMultipleSheets(pairs);
                    }
                    #endregion

                }
                else if (vHelper.condition_validation_type == (int)POCOs.Spif.ConditionValidationTypes.WithOutConditionalBilling)
                {
                    #region CALCULATIONS
                    // Holds one key per row that passed the condition; keys join document number,
                    // item code and line number with "@", e.g. "A100@X7@3".
                    var rewardedDocNums = new List<string>();
                    Func<SPIFVoucher, string> rewardKey = v => v.doc_num + "@" + v.item_code + "@" + v.line_number;
                    var luData = new Dictionary<string, RewardCalcHelper>();
                    // Creates one RewardCalcHelper per distinct non-blank employee code, so counts
                    // and totals are kept per employee across all of that employee's rows.
                    exportData.Where(d => !string.IsNullOrWhiteSpace(d.employee_code)).Select(d => d.employee_code).ToList().ForEach(empCode =>
                    {
                        if (!luData.ContainsKey(empCode))
                        {
                            luData.Add(empCode, new RewardCalcHelper());
                        }
                    });
                    // First pass: records each employee's reward pool and counts the rows whose
                    // net_sales meet the helper's condition against quantity_limit_from.
                    exportData.ForEach(row =>
                    {
                        if (luData[row.employee_code].total_reward == 0 && row.reward_value > 0)
                        {
                            luData[row.employee_code].total_reward = row.reward_value; // duplicate and set total reward only on the first row, apply later on the remainder rows
                        }
                        // Condition types other than the four cases add no passes, so every row of
                        // such a SPIF ends with a zero reward in the next pass.
                        switch (vHelper.condition_type)
                        {
                            case (int)POCOs.Spif.ConditionType.GreaterThanOrEqual:
                                if (row.net_sales >= vHelper.quantity_limit_from)
                                {
                                    luData[row.employee_code].passedCount++;
                                    rewardedDocNums.Add(rewardKey(row));
                                }
                                break;
                            case (int)POCOs.Spif.ConditionType.LessThanOrEqual:
                                if (row.net_sales <= vHelper.quantity_limit_from)
                                {
                                    luData[row.employee_code].passedCount++;
                                    rewardedDocNums.Add(rewardKey(row));
                                }
                                break;
                            case (int)POCOs.Spif.ConditionType.GreaterThan:
                                if (row.net_sales > vHelper.quantity_limit_from)
                                {
                                    luData[row.employee_code].passedCount++;
                                    rewardedDocNums.Add(rewardKey(row));
                                }
                                break;
                            // Despite its name this case is inclusive at both ends: with limits
                            // 100 and 200, net_sales of 100 and 200 both pass.
                            case (int)POCOs.Spif.ConditionType.GreaterThanAndLessThan:
                                {
                                    if (row.net_sales >= vHelper.quantity_limit_from && row.net_sales <= vHelper.quantity_limit_to)
                                    {
                                        luData[row.employee_code].passedCount++;
                                        rewardedDocNums.Add(rewardKey(row));
                                    }
                                }
                                break;
                        }
                    });

                    exportData.ForEach(d =>
                    {
                        // Rows are matched by document number, item code and line number, so only
                        // the lines that passed are rewarded. A List lookup makes this pass quadratic.
                        if (rewardedDocNums.Contains(rewardKey(d)))
                        {
                            // Divides the employee's pool evenly over the rows that passed and
                            // rounds to 2 places, e.g. a pool of 50 over 4 passing rows gives 12.5
                            // each.
                            d.reward_value = Math.Round(luData[d.employee_code].total_reward / luData[d.employee_code].passedCount, 2);
                        }
                        else
                        {
                            // Rows that failed the condition, or belong to SPIFs with no matching
                            // condition type, get nothing.
                            d.reward_value = 0;
                        }
                    });
                    #endregion
                }
                //cleaning excluded rows
                exportData.RemoveAll(d => d.exclusion_reason == "ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ" && d.reward_value == 0);

                // Only rows with the flag 0 label and zero reward were removed just before this,
                // so rows with other labels stay in the sheet even at zero.
                ExcelReport<SPIFVoucher> report = new ExcelReport<SPIFVoucher>();
                return report.ExportExcel(exportData, "SPIF_Vouchers_" + spifID);
            }

        }
        #endregion

        /// <summary>
        /// Reads scorecard ranking rows for one SPIF, returning null for id 0 or when the query
        /// throws.
        /// </summary>
        public List<SPIFScorecardRanking> GetRankingData(int spifID)
        {
            try
            {
                if (spifID == 0) return null;
                List<SPIFScorecardRanking> rankingData = new List<SPIFScorecardRanking>();

                // DISTINCT ON is PostgreSQL syntax; it keeps the first row for each spif, result
                // value and person, and since the ORDER BY does not include person_id, which
                // duplicate survives is not fixed. The LEFT JOIN with COALESCE gives 0 reward to
                // people without salesman details.
                string query = String.Format(@"SELECT DISTINCT ON (spif_condition_scorecard_result.spif_id,spif_condition_scorecard_result.result_value,person.person_id)
	                                        spif_condition_scorecard_result.spif_id,
	                                        spif_header.title AS spif_title,
	                                        spif_condition_scorecard_result.employee_code,
	                                        concat(person.last_name, ' ',  person.first_name) AS employee_full_name,
	                                        spif_condition_scorecard_result.result_value,
                                            ROUND(COALESCE(spif_salesman_details.reward_value, 0), 2) as reward_value
                                        FROM
	                                        spif_condition_scorecard_result
                                        INNER JOIN spif_header ON spif_condition_scorecard_result.spif_id = spif_header.spif_id
                                        INNER JOIN person ON spif_condition_scorecard_result.employee_code = person.employee_code
                                        LEFT JOIN spif_salesman_details ON spif_salesman_details.spif_header_id = spif_header.spif_id AND person.person_id = spif_salesman_details.person_id
                                        WHERE spif_condition_scorecard_result.spif_id = {0}
                                        ORDER BY spif_condition_scorecard_result.spif_id, spif_condition_scorecard_result.result_value;", spifID);
                // SQLExecute is disposed after the single query, so the returned list is the only
                // thing kept from the connection.
                using (var ctx = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    rankingData = ctx.Query<SPIFScorecardRanking>(query);
                }
                return rankingData;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:GetRankingData", "SpifID: " + spifID);
                // The error is logged with the SPIF id and callers receive null rather than an
                // empty list.
                return null;
            }
        }

        /// <summary>
        /// Same shape as GetRankingData but reads the basic-sales result table; it is used for the
        /// ranking sheet of the basic-sales workbook.
        /// </summary>
        public List<SPIFBasicSalesRanking> GetBasicSalesRankingData(int spifID)
        {
            try
            {
                if (spifID == 0) return null;
                List<SPIFBasicSalesRanking> rankingData = new List<SPIFBasicSalesRanking>();

                // As with the scorecard query, DISTINCT ON keeps one row per spif, result value
                // and person, ordered by ascending result value.
                string query = String.Format(@"SELECT DISTINCT ON (spif_condition_basic_sales_result.spif_id,spif_condition_basic_sales_result.result_value,person.person_id)
	                                        spif_condition_basic_sales_result.spif_id,
	                                        spif_header.title AS spif_title,
	                                        spif_condition_basic_sales_result.employee_code,
	                                        concat(person.last_name, ' ',  person.first_name) AS employee_full_name,
	                                        spif_condition_basic_sales_result.result_value,
                                            ROUND(COALESCE(spif_salesman_details.reward_value, 0), 2) as reward_value
                                        FROM
	                                        spif_condition_basic_sales_result
                                        INNER JOIN spif_header ON spif_condition_basic_sales_result.spif_id = spif_header.spif_id
                                        INNER JOIN person ON spif_condition_basic_sales_result.employee_code = person.employee_code
                                        LEFT JOIN spif_salesman_details ON spif_salesman_details.spif_header_id = spif_header.spif_id AND person.person_id = spif_salesman_details.person_id
                                        WHERE spif_condition_basic_sales_result.spif_id = {0}
                                        ORDER BY spif_condition_basic_sales_result.spif_id, spif_condition_basic_sales_result.result_value;", spifID);
                using (var ctx = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    rankingData = ctx.Query<SPIFBasicSalesRanking>(query);
                }
                return rankingData;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:GetBasicSalesRankingData", "SpifID: " + spifID);
                return null;
            }
        }

        /// <summary>
        /// Loads voucher rows from SQL Server, defaulting to Greece when no country is given, and
        /// maps them to SPIFVoucher objects.
        /// </summary>
        public List<SPIFVoucher> GetVoucherData(int spifID,int country = (int)ConfigurationsManager.Country.Greece)  {
          try
            {
                if (spifID == 0) return null;
                string query = null;
                // The Greek and Cyprus queries differ only in the sales table they read; any other
                // country leaves query null, so the fill below fails and the catch returns null.
                if (country == (int)ConfigurationsManager.Country.Greece)
                {
                    // Person and salesman details come from the linked server through OPENQUERY;
                    // the inner join drops sales rows with no matching person, and EXCLUDED_FLAG
                    // values outside 0 to 4 produce a NULL exclusion_reason because the CASE has
                    // no ELSE.
                    query = String.Format(@" SELECT
											[spif_id],
											[DOC_NUMBER_INIT] AS initial_doc_num,
											[DOC_NUMBER] AS doc_num,
											[IHR_CMM_CODE] as customer_code,
											[Line_Number] AS line_number,
											[SLN_CODE] AS employee_code,
                                                    [ZAP_CODE_INIT] AS store_code,
											[IMM_CODE] AS item_code,
											[NET_SALES] AS net_sales,
											[QUANTITY] AS quantity,
											[TOTAL_MARGIN_STORES] AS total_margin_stores,
											[CANCELLED_FLG] AS cancelled_flag,
											CASE
												WHEN [EXCLUDED_FLAG] = 0 THEN 'ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ'
												WHEN [EXCLUDED_FLAG] = 1 THEN 'ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ - ΕΠΡΕΠΕ ΝΑ ΕΧΕΙ BUNDLED ITEMS '
												WHEN [EXCLUDED_FLAG] = 2 THEN 'ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ - ΕΧΕΙ ΚΩΔΙΚΟΥΣ ΟΙ ΟΠΟΙΟΙ ΠΡΕΠΕΙ ΝΑ ΕΙΝΑΙ EXCLUDED ΑΠΟ ΤΟ ΠΑΡΑΣΤΑΤΙΚΟ – DOCUMENT LEVEL'
												WHEN [EXCLUDED_FLAG] = 3 THEN 'ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ - Ο ΠΩΛΗΤΗΣ ΔΕΝ ΣΥΜΜΕΤΕΧΕΙ ΣΤΟ SPIF'
												WHEN [EXCLUDED_FLAG] = 4 THEN 'ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ - ΕΧΕΙ ΚΩΔΙΚΟΥΣ ΟΙ ΟΠΟΙΟΙ ΠΡΕΠΕΙ ΝΑ ΕΙΝΑΙ EXCLUDED – ITEM LEVEL'
											END AS exclusion_reason,
											person.first_name + ' ' + person.last_name AS salesman_description,
                                                    ROUND(COALESCE(spif_salesman_details.reward_value, 0), 2) AS reward_value
											FROM [ADVISOR_R2].[dbo].[ROOL_SPIF_SALES] sales WITH(NOLOCK)
                                                JOIN OPENQUERY ([POSTGRE_SELMELIN],'SELECT * FROM person;') AS person ON person.employee_code = sales.[SLN_CODE]
                                                LEFT JOIN OPENQUERY ([POSTGRE_SELMELIN],'SELECT * FROM spif_salesman_details WHERE spif_header_id = {0};') AS spif_salesman_details ON spif_salesman_details.spif_header_id = [spif_id] AND spif_salesman_details.person_id = person.person_id
											WHERE sales.Spif_ID = {0}
											ORDER BY [spif_id] DESC;", spifID);
                }
                else if (country == (int)ConfigurationsManager.Country.Cyprus)
                {
                    // Reads the Cyprus sales table with the same columns, joins and labels as the
                    // Greek query.
                    query = String.Format(@" SELECT
											[spif_id],
											[DOC_NUMBER_INIT] AS initial_doc_num,
											[DOC_NUMBER] AS doc_num,
											[IHR_CMM_CODE] as customer_code,
											[Line_Number] AS line_number,
											[SLN_CODE] AS employee_code,
                                                    [ZAP_CODE_INIT] AS store_code,
											[IMM_CODE] AS item_code,
											[NET_SALES] AS net_sales,
											[QUANTITY] AS quantity,
											[TOTAL_MARGIN_STORES] AS total_margin_stores,
											[CANCELLED_FLG] AS cancelled_flag,
											CASE
												WHEN [EXCLUDED_FLAG] = 0 THEN 'ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ'
												WHEN [EXCLUDED_FLAG] = 1 THEN 'ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ - ΕΠΡΕΠΕ ΝΑ ΕΧΕΙ BUNDLED ITEMS '
												WHEN [EXCLUDED_FLAG] = 2 THEN 'ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ - ΕΧΕΙ ΚΩΔΙΚΟΥΣ ΟΙ ΟΠΟΙΟΙ ΠΡΕΠΕΙ ΝΑ ΕΙΝΑΙ EXCLUDED ΑΠΟ ΤΟ ΠΑΡΑΣΤΑΤΙΚΟ – DOCUMENT LEVEL'
												WHEN [EXCLUDED_FLAG] = 3 THEN 'ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ - Ο ΠΩΛΗΤΗΣ ΔΕΝ ΣΥΜΜΕΤΕΧΕΙ ΣΤΟ SPIF'
												WHEN [EXCLUDED_FLAG] = 4 THEN 'ΔΕΝ ΣΥΜΠΕΡΙΛΙΦΘΗΚΕ - ΕΧΕΙ ΚΩΔΙΚΟΥΣ ΟΙ ΟΠΟΙΟΙ ΠΡΕΠΕΙ ΝΑ ΕΙΝΑΙ EXCLUDED – ITEM LEVEL'
											END AS exclusion_reason,
											person.first_name + ' ' + person.last_name AS salesman_description,
                                                    ROUND(COALESCE(spif_salesman_details.reward_value, 0), 2) AS reward_value
											FROM [ADVISOR_R2].[dbo].[ROOL_SPIFCYPRUS_SALES] sales WITH(NOLOCK)
                                                JOIN OPENQUERY ([POSTGRE_SELMELIN],'SELECT * FROM person;') AS person ON person.employee_code = sales.[SLN_CODE]
                                                LEFT JOIN OPENQUERY ([POSTGRE_SELMELIN],'SELECT * FROM spif_salesman_details WHERE spif_header_id = {0};') AS spif_salesman_details ON spif_salesman_details.spif_header_id = [spif_id] AND spif_salesman_details.person_id = person.person_id
											WHERE sales.Spif_ID = {0}
											ORDER BY [spif_id] DESC;", spifID);
                }
              
                DataTable data = new DataTable();
                // This path uses the MSSQLServices connection string directly, not
                // ConnectionHelpers, because the query targets SQL Server.
                using (SqlConnection cn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()))
                {
                    cn.Open();
                    using (SqlCommand store_command = new SqlCommand(query,cn))
                    {
                        using (SqlDataAdapter sda = new SqlDataAdapter(store_command))
                        {
                            sda.Fill(data);
                        }
                    }
                }
                // Field<T> needs the exact column type and throws on a NULL value for int, decimal
                // or byte, which sends the whole call to the catch; string columns accept NULL.
                return data.AsEnumerable().Select(m => new SPIFVoucher()
                {
                    spif_id = m.Field<int>("spif_id"),
                    initial_doc_num = m.Field<string>("initial_doc_num"),
                    doc_num = m.Field<string>("doc_num"),
                    customer_code = m.Field<string>("customer_code"),
                    line_number = m.Field<int>("line_number"),
                    employee_code = m.Field<string>("employee_code"),
                    store_code = m.Field<string>("store_code"),
                    item_code = m.Field<string>("item_code"),
                    net_sales = m.Field<decimal>("net_sales"),
                    quantity = m.Field<decimal>("quantity"),
                    total_margin_stores = m.Field<decimal>("total_margin_stores"),
                    cancelled_flag = m.Field<byte>("cancelled_flag"),
                    exclusion_reason = m.Field<string>("exclusion_reason"),
                    salesman_description = m.Field<string>("salesman_description"),
                    reward_value = m.Field<decimal>("reward_value")
                }).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:GetVoucherData", "SpifID: " + spifID);
                // Any query, connection or mapping failure is logged and returns null, which the
                // export path does not check before using the list.
                return null;
            }
        }
    }
}
