/*
 * Builds two Excel workbooks in memory with C1Excel and returns them as xlsx bytes.
 * FuelPriceReport reads archived rule results for the current company within a date range and
 * drops rules whose parameter is disabled. It then lays them out as a grid: one row per reference
 * date, and one column pair per rule, giving the dollar and euro results grouped under merged port
 * headers. RulesReport lists every rule parameter, grouped into merged blocks by rule period. Both
 * methods log any exception and still save and return whatever the workbook holds at that point,
 * so a failure yields a partial file rather than null.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using C1.C1Excel;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Utilities.Reporting;
using Tuple = System.Tuple;

namespace SELMELIN.Data
{
    public partial class RalreTroManager
    {

        /// <summary>
        /// The sheet layout is row 0 for port headers, row 1 for column titles, and rows from 2 for
        /// dates. Column 0 holds the date, column 1 the fixing price, and from column 2 each rule
        /// takes two adjacent columns, first for dollars and then for euros.
        /// </summary>
        public byte[] FuelPriceReport(string dateFrom, string dateTo)
        {
            byte[] result = null;
            var wb = new C1.C1Excel.C1XLBook();
            var ws = wb.Sheets[0];
            // Only results_decimal_precision is read from these settings; it sets both the
            // rounding and the "F" format of every number written below.
            var ralreTroSettings = GetRalreTroSettingsByCompanyID(CurrentProfile.LoginUser.company);

            var priceStyle = new XLStyle(wb) { Font = new Font("Times New Roman", 10, FontStyle.Bold), AlignHorz = XLAlignHorzEnum.Center, AlignVert = XLAlignVertEnum.Center };
            priceStyle.SetBorderStyle(XLLineStyleEnum.Thin);
            priceStyle.WordWrap = true;

            var dateStyle = new XLStyle(wb) { Format = C1.C1Excel.XLStyle.FormatDotNetToXL("d"), Font = new Font("Times New Roman", 10, FontStyle.Bold), AlignVert = XLAlignVertEnum.Center, AlignHorz = XLAlignHorzEnum.Center };
            dateStyle.SetBorderStyle(XLLineStyleEnum.Thin);

            try
            {
                // The filters restrict archive rows to reference_date between dateFrom and dateTo
                // inclusive, and to the logged-in user's company; the dates are passed through as
                // the given strings.
                var pagingMonth = new Binarytree.Data.Extenders.PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10, filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = "reference_date", mark = ">=", value = dateFrom }, new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = "reference_date", mark = "<=", value = dateTo }, new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() } }, sort = new List<Binarytree.Data.Extenders.SortNode>(), quickFilter = new List<Binarytree.Data.Extenders.FilterNode>() };

                List<RalreTroRuleArchive> sourceList;
				List<RalreTroParam> outerList;
				List<FuelType> fuelsLst;
				List<Oiler> deliveryModesLst;
				using(var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					 sourceList = sql.Select<RalreTroRuleArchive>(pagingMonth.GetExtender<RalreTroRuleArchive>(dbType.PostgreSQL));
	                // The same paging object is reused with its filter replaced, so this second
	                // query returns only parameters whose enabled flag is false.
	                pagingMonth.filter = new List<Binarytree.Data.Extenders.FilterNode> { new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = "enabled", mark = "equals", value = false.ToString() } };
	                outerList = sql.Select<RalreTroParam>(pagingMonth.GetExtender<RalreTroParam>(dbType.PostgreSQL));
					fuelsLst = sql.Select<FuelType>();
					deliveryModesLst = sql.Select<Oiler>();
				}
                

                // Archive rows belonging to a disabled parameter are dropped before any grouping,
                // so those rules get neither a column nor a value.
                foreach (RalreTroParam inactiveRule in outerList)
                {
                    sourceList.RemoveAll(ad => ad.rule_id == inactiveRule.param_id);
                }

                var ports = new Dictionary<int, string>();
                var portCol = new Dictionary<int, int>();
                var tmpPorts = new Dictionary<int, Dictionary<int, string>>();
                var tmpRules = new Dictionary<int, string>();
				var tmpValues = new Dictionary<int, Tuple<DateTime, decimal>>();
                var tmpReference = new Dictionary<DateTime, int>();
                var tmpColor = new Dictionary<int, Color>();

                // Ports are keyed by port_id but deduplicated by port_code, so two codes sharing
                // one id would make Add throw, which ends in the catch below.
                foreach (var p in sourceList.GroupBy(p => p.port_code).Select(group => group.First()))
                {
                    ports.Add(p.port_id, p.port_code);
				}

                // One representative row per rule_code is kept; the column layout is built from
                // these rows, while values come later from all of sourceList.
                var distinctRules = sourceList.GroupBy(r => r.rule_code).Select(group => group.First()).ToList();

                // portCol counts distinct rules per port, e.g. a port with rules R1, R2 and R3
                // maps to 3, which later becomes 6 columns.
                foreach (var rule in distinctRules)
                {
                    if (portCol.ContainsKey(rule.port_id)) portCol[rule.port_id]++;
                    else portCol.Add(rule.port_id, 1);
				}

                // One row per distinct reference date, newest first. Its fixing price is taken
                // from whichever archive row for that date came first.
                var refereneceData = sourceList.GroupBy(p => p.reference_date).Select(group => group.First()).ToList();
                refereneceData.Sort(delegate (RalreTroRuleArchive x, RalreTroRuleArchive y)
                {
                    return y.reference_date.CompareTo(x.reference_date);
                });

                int i;
                i = 2;

                ws[1, 0].Style = dateStyle;
                ws[1, 1].Style = priceStyle;
                ws[1, 0].Value = "DATE";
                ws[1, 1].Value = "FIXING PRICE";

                foreach (var rule in refereneceData)
                {
                    // tmpReference maps each date to its sheet row, so the value loop at the end
                    // can place any archive row by its date.
                    tmpValues.Add(i, new Tuple<DateTime, decimal>(rule.reference_date, rule.fixing_price));
                    tmpReference.Add(rule.reference_date, i);

                    ws[i, 0].Style = dateStyle;
                    ws[i, 0].Value = rule.reference_date.ToString("dd-MM-yyyy");

                    ws[i, 1].Style = priceStyle;
                    // Midpoints round away from zero: with precision 2, 1.245 becomes 1.25 and is
                    // shown as "1.25". The precision must be within Math.Round's accepted range or
                    // this throws.
                    ws[i, 1].Value = Math.Round(rule.fixing_price, ralreTroSettings.results_decimal_precision, MidpointRounding.AwayFromZero).ToString("F" + ralreTroSettings.results_decimal_precision);
                    i++;
                }

                i = 2;
                var portIndex = 0;

                // Ports with the most rules come first. OrderByDescending is stable, and portCol
                // is not changed in between, so the second loop below walks ports in this same
                // order and the columns line up.
                foreach (var port in portCol.OrderByDescending(p => p.Value))
                {
                    XLCellRange mergeCell;
                    // This merges row 0 across the port's column pairs. For example, with i = 2
                    // and 3 rules, columns 2 to 7 are merged, and the next port starts at column
                    // 8.
                    mergeCell = new XLCellRange(0, 0, i, i - 1 + port.Value * 2);

                    ws[0, i].Value = ports[port.Key].ToString();
                    ws.MergedCells.Add(mergeCell);

                    XLStyle rulestyle;
                    rulestyle = new XLStyle(wb);

                    rulestyle.Font = new Font("Times New Roman", 13, FontStyle.Bold);
                    rulestyle.AlignHorz = XLAlignHorzEnum.Center;
                    rulestyle.AlignVert = XLAlignVertEnum.Center;
                    // Adjacent port blocks alternate background colours. tmpColor records the
                    // colour per column so that the title and value cells below can match their
                    // header.
                    rulestyle.BackColor = ((portIndex % 2) == 0) ? Color.LightSteelBlue : Color.AliceBlue;

                    rulestyle.SetBorderStyle(XLLineStyleEnum.Thin);

                    for (int r = i; r < i + port.Value * 2; r++)
                    {
                        ws[0, r].Style = rulestyle;
                        tmpColor.Add(r, rulestyle.BackColor);
                    }

                    i = i + (port.Value * 2);
                    portIndex++;
                }

                i = 2;

                foreach (var port in portCol.OrderByDescending(p => p.Value))
                {
                    // Within a port, rules are ordered by descending rule_id, which fixes the
                    // left-to-right order of their column pairs.
                    var rules = distinctRules.FindAll(r => r.port_id == port.Key).ToList();
                    rules.Sort(delegate (RalreTroRuleArchive x, RalreTroRuleArchive y)
                    {
                        return y.rule_id.CompareTo(x.rule_id);
                    });

                    foreach (var rule in rules)
                    {
                        // tmpRules maps the dollar column of each rule to its rule_code. It is
                        // shared by every port, so tmpPorts ends up holding the same map under
                        // each port_id.
                        tmpRules.Add(i, rule.rule_code);

                        XLStyle rulestyle;

                        rulestyle = new XLStyle(wb);
                        rulestyle.Font = new Font("Times New Roman", 10, FontStyle.Bold);
                        rulestyle.AlignHorz = XLAlignHorzEnum.Center;
                        rulestyle.AlignVert = XLAlignVertEnum.Center;
                        rulestyle.WordWrap = true;
                        rulestyle.SetBorderStyle(XLLineStyleEnum.Thin);
                        rulestyle.BackColor = tmpColor[i];

                        ws[1, i].Style = rulestyle;
                        ws[1, i + 1].Style = rulestyle;

                        // Each title is built from the fuel description and the delivery mode
                        // description of the rule. The first column carries the $/KG suffix and
                        // the second the €/KG suffix.
                        ws[1, i].Value = fuelsLst.FirstOrDefault(f => f.fuel_code == rule.fuel_code).fuel_description + "       " + deliveryModesLst.FirstOrDefault(o => o.oiler_code == rule.oiler_code).oiler_description + "       $/KG";
                        ws[1, i + 1].Value = fuelsLst.FirstOrDefault(f => f.fuel_code == rule.fuel_code).fuel_description + "       " + deliveryModesLst.FirstOrDefault(o => o.oiler_code == rule.oiler_code).oiler_description + "       €/KG";

                        i = i + 2;
                    }

                    tmpPorts.Add(port.Key, tmpRules);
                }

                int ruleRow;
                int ruleColumn;
                ruleRow = 0;
                ruleColumn = 0;
                // Each archive row is placed by its date row and the dollar column looked up by
                // rule_code. FirstOrDefault returns key 0 when no column matches, which would put
                // the values into the date column.
                foreach (var rule in sourceList)
                {
                    ruleRow = tmpReference[rule.reference_date];
                    ruleColumn = tmpPorts[rule.port_id].FirstOrDefault(x => x.Value == rule.rule_code).Key;


                    XLStyle rulestyle;
                    rulestyle = new XLStyle(wb);
                    rulestyle.Font = new Font("Times New Roman", 10, FontStyle.Bold);
                    rulestyle.AlignHorz = XLAlignHorzEnum.Center;
                    rulestyle.AlignVert = XLAlignVertEnum.Center;
                    rulestyle.WordWrap = true;
                    rulestyle.SetBorderStyle(XLLineStyleEnum.Thin);
                    rulestyle.BackColor = tmpColor[ruleColumn];

                    ws[ruleRow, ruleColumn].Style = rulestyle;
                    ws[ruleRow, ruleColumn + 1].Style = rulestyle;

                    ws[ruleRow, ruleColumn].Value = Math.Round(rule.rule_result_dollar, ralreTroSettings.results_decimal_precision, MidpointRounding.AwayFromZero).ToString("F" + ralreTroSettings.results_decimal_precision);
                    ws[ruleRow, ruleColumn + 1].Value = Math.Round(rule.rule_result_euro, ralreTroSettings.results_decimal_precision, MidpointRounding.AwayFromZero).ToString("F" + ralreTroSettings.results_decimal_precision);
                }

                // Autosizing runs after every cell is filled, so it can size columns to their
                // final contents.
                ExcelReport<RalreTroParamView>.AutoSizeColumns(ref ws, 2);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:FuelPriceReport", string.Empty);
            }
            finally
            {
                // Saving in finally means the caller gets a workbook even after an error, holding
                // whatever was written before the exception.
                var ms = new MemoryStream();
                wb.Save(ms, FileFormat.Xlsx);
                result = ms.ToArray();
                ms.Dispose();
            }

            return result;
        }


        /// <summary>
        /// The sheet has a header in row 0, a merged period code in column 0, and in columns 1 to 6
        /// the code, port, delivery mode, fuel, premium and active flag of each rule.
        /// </summary>
        public byte[] RulesReport()
        {
            byte[] result = null;
            var wb = new C1.C1Excel.C1XLBook();
            try
            {
                var ws = wb.Sheets[0];

                var periodStyle = new XLStyle(wb);
                periodStyle.AlignHorz = XLAlignHorzEnum.Center;
                periodStyle.AlignVert = XLAlignVertEnum.Center;
                periodStyle.Font = new Font("Times New Roman", 12, FontStyle.Bold);
                periodStyle.WordWrap = true;

                var headerStyle = new XLStyle(wb) { AlignHorz = XLAlignHorzEnum.Center, AlignVert = XLAlignVertEnum.Center, Font = new Font("Times New Roman", 12, FontStyle.Bold) };
                ws.Rows[0].Style = headerStyle;

                var ruleCellStyle = new XLStyle(wb);
                ruleCellStyle.AlignHorz = XLAlignHorzEnum.Center;
                ruleCellStyle.AlignVert = XLAlignVertEnum.Center;
                ruleCellStyle.Font = new Font("Times New Roman", 11, FontStyle.Regular);

                List<RalreTroRulePeriod> periodsList;
				List<RalreTroParam> outerList;
				List<RalreTroParamView> outerViewList;

				using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					 periodsList = sql.Select<RalreTroRulePeriod>();
	                // Periods are listed by descending period_id, so the highest id appears at the
	                // top of the sheet.
	                periodsList.Sort(delegate (RalreTroRulePeriod x, RalreTroRulePeriod y)
	                {
	                    return y.period_id.CompareTo(x.period_id);
	                });

					outerList = sql.Select<RalreTroParam>();
                outerViewList = sql.Select<RalreTroParamView>();
				}

				List<RalreTroParam> tmpRulesList;

				ws[0, 1].Value = "Rule Code";
                ws[0, 2].Value = "Port Description";
                ws[0, 3].Value = "Delivery Mode";
                ws[0, 4].Value = "Fuel Type";
                ws[0, 5].Value = "Premium";
                ws[0, 6].Value = "Active";

                int cnt;
                int cnt2;
                RalreTroParamView currentRule;

                cnt = 1;
                cnt2 = 0;

                ws.Columns[0].Style = periodStyle;

                foreach (var period in periodsList)
                {
                    // A period's rules are its parameters, sorted by param_code ascending. A
                    // period with no parameters still gets a one-row block.
                    tmpRulesList = outerList.FindAll(r => r.rule_period_id == period.period_id);
                    tmpRulesList.Sort(delegate (RalreTroParam x, RalreTroParam y)
                    {
                        return x.param_code.CompareTo(y.param_code);
                    });

                    XLCellRange mergeCell;
                    // The period cell is merged over the block's rows plus one trailing spacer
                    // row. For example, with cnt = 1 and 3 rules, rows 1 to 4 are merged.
                    mergeCell = new XLCellRange(cnt, cnt + tmpRulesList.Count, 0, 0);

                    ws[cnt, 0].Value = period.code;
                    ws.MergedCells.Add(mergeCell);

                    for (int i = 0; i < tmpRulesList.Count; i++)
                    {
                        // Display text comes from the view row with the same param_id. If none
                        // exists, that row is left blank but still counted, so later rows don't
                        // shift.
                        currentRule = outerViewList.FirstOrDefault(r => r.param_id == tmpRulesList[i].param_id);

                        if (currentRule != null)
                        {
                            // Since cnt2 always equals cnt minus 1, the row i + cnt2 + 1 equals
                            // cnt + i, so rules fill the block's rows from its first row onward.
                            ws[i + cnt2 + 1, 1].Style = ruleCellStyle;
                            ws[i + cnt2 + 1, 2].Style = ruleCellStyle;
                            ws[i + cnt2 + 1, 3].Style = ruleCellStyle;
                            ws[i + cnt2 + 1, 4].Style = ruleCellStyle;
                            ws[i + cnt2 + 1, 5].Style = ruleCellStyle;

                            ws[i + cnt2 + 1, 1].Value = currentRule.param_code;
                            ws[i + cnt2 + 1, 2].Value = currentRule.port_description;
                            ws[i + cnt2 + 1, 3].Value = currentRule.oiler_description;
                            ws[i + cnt2 + 1, 4].Value = currentRule.fuel_description;
                            ws[i + cnt2 + 1, 5].Value = "$ " + currentRule.param_value.ToString();
                            ws[i + cnt2 + 1, 6].Value = currentRule.enabled.ToString();
                        }
                    }

                    // Both counters advance by the rule count plus the spacer row. After the
                    // 3-rule example, the next period starts at row 5.
                    cnt = cnt + tmpRulesList.Count + 1;
                    cnt2 = cnt2 + tmpRulesList.Count + 1;
                }

                ExcelReport<RalreTroParamView>.AutoSizeColumns(ref ws, 0);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:RulesReport", string.Empty);
            }
            finally
            {
                // As in FuelPriceReport, the workbook is saved here even after a logged exception,
                // so the bytes returned may describe a partial sheet.
                var ms = new MemoryStream();
                wb.Save(ms, FileFormat.Xlsx);
                result = ms.ToArray();
                ms.Dispose();
            }

            return result;
        }

    }
}
