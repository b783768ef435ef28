/*
 * Recalculates archived daily prices (platts) against their rule parameters whenever a platt or a
 * rule carries a recalculate flag, and fills platts that have no fixing price from the fixing-rate
 * table. UpdateArchive loads the flagged platts, the enabled flagged rules and the fuel, port and
 * oiler lists, hands each platt to plattsChanged and each rule to ruleChanged, and then clears the
 * flag only on those that returned true. Both of those methods find a rule period and call
 * CalculateRule for every rule and platt pair it covers. syncFixingAndPlatts sets the flag on each
 * platt it fills, so the next UpdateArchive run picks it up, and GetRelativePeriods returns the
 * id-ordered run of periods between two dates. Each method opens its own SQLExecute, so
 * plattsChanged and ruleChanged open a second one while UpdateArchive's is still open.
 */
using Binarytree.Data.Extenders;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Runtime.CompilerServices;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data;
using System.Globalization;


namespace SELMELIN.Data
{
    public partial class RalreTroManager
    {
        /// <summary>
        /// Returns true as soon as a period of the platt's company covers its date, even when that
        /// period has no enabled rules. It returns false when no period matches or on any
        /// exception. The fuel, port and oiler lists are only passed on to CalculateRule.
        /// </summary>
        public bool plattsChanged(RalreTroDailyPlatts currentPlatt, List<FuelType> Fuels, List<Port> Ports, List<Oiler> Oilers)
        {
            try
            {
                List<RalreTroParam> rules;
                RalreTroRulePeriod activePeriod;
                // Select without an extender loads every period, and the match is then made in
                // memory.
                using (SQLExecute helper = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The platt's company's period covering its date. When periods overlap, the
                    // first one returned by Select wins.
                    activePeriod =
                        (helper.Select<RalreTroRulePeriod>() as List<RalreTroRulePeriod>)
                        .FirstOrDefault(f => f.company_id == currentPlatt.company_id && f.valid_from <= currentPlatt.platt_date && f.valid_until >= currentPlatt.platt_date);
                    if (activePeriod != null)
                    {
                        PagingExtender ruleExporter = new PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<FilterNode> { new FilterNode { key = "rule_period_id", mark = "equals", value = activePeriod.period_id.ToString() } },
                            sort = new List<SortNode>(),
                            quickFilter = new List<FilterNode>()
                        };

                        // Only the rule_period_id filter narrows the query; the paging fields are
                        // the same fixed values used by every query in this class.
                        rules = helper.Select<RalreTroParam>(ruleExporter.GetExtender<RalreTroParam>());
                        // Disabled rules are dropped after loading, so a period whose rules are
                        // all disabled still ends in a true result with nothing calculated.
                        rules.RemoveAll(r => r.enabled == false);

                        if (rules.Count > 0)
                        {
                            foreach (RalreTroParam rule in rules)
                            {
                                CalculateRule(currentPlatt, rule, Fuels, Ports, Oilers);
                            }
                        }
                        // True means only that a period was found, and UpdateArchive clears the
                        // platt's flag on that basis.
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger log = new Logger();
                // Only the exception message is logged. The false result keeps the platt flagged,
                // so UpdateArchive tries it again on its next run.
                log.LogMessage(SELMELIN.POCOs.Enums.LogType.ERROR, SELMELIN.POCOs.Enums.LogModule.ENGINE, "RalreTroManager:PlattsChanged exception: ", ex.Message);

                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:plattsChanged", "");
                return false;
            }
        }
        /// <summary>
        /// Applies one rule to every platt of the rule's company dated from valid_from to
        /// valid_until. The rule's enabled value is not checked here; UpdateArchive passes only
        /// enabled rules.
        /// </summary>
        public bool ruleChanged(RalreTroParam currentRule, List<FuelType> Fuels, List<Port> Ports, List<Oiler> Oilers)
        {
            try
            {
                using (SQLExecute helper = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The period is looked up by id, not by date, so every price of the rule's
                    // company inside its validity window is recalculated with this rule.
                    RalreTroRulePeriod activePeriod = 
                        (helper.Select<RalreTroRulePeriod>() as List<RalreTroRulePeriod>)
                        .FirstOrDefault(p => p.period_id == currentRule.rule_period_id);
                    if (activePeriod != null)
                    {
                        // Both date filters make the range inclusive at each end, and the dates
                        // are written as day/month/year text.
                        PagingExtender pricesExporter = new PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<FilterNode> { new FilterNode { key = "platt_date", mark = "GreaterOrEqual", value = activePeriod.valid_from.ToString("dd/MM/yyyy") },
                                                            new FilterNode { key = "platt_date", mark = "SmallerOrEqual", value = activePeriod.valid_until.ToString("dd/MM/yyyy") },
                                                            new FilterNode { key = "company_id", mark = "equals", value = currentRule.company_id.ToString() }},
                            sort = new List<SortNode>(),
                            quickFilter = new List<FilterNode>()
                        };
                        List<RalreTroDailyPlatts> importantPrices;

                        importantPrices = helper.Select<RalreTroDailyPlatts>(pricesExporter.GetExtender<RalreTroDailyPlatts>());

                        // A period with no platts in its window still returns true, so the rule's
                        // flag is cleared.
                        foreach (RalreTroDailyPlatts price in importantPrices)
                        {
                            CalculateRule(price, currentRule, Fuels, Ports, Oilers);
                        }
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger log = new Logger();
                log.LogMessage(SELMELIN.POCOs.Enums.LogType.ERROR, SELMELIN.POCOs.Enums.LogModule.ENGINE, "RalreTroManager:RuleChanged exception: ", ex.Message);

                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:ruleChanged", "");
                return false;
            }
            
        }
        /// <summary>
        /// Platts are processed before rules. A platt and a rule that are both flagged and share a
        /// period are therefore calculated twice, once in each loop. The method returns true
        /// whenever the outer block completes.
        /// </summary>
        public bool UpdateArchive()
        {
            Logger log = new Logger();
            try
            {
                List<RalreTroDailyPlatts> importantPrices;
                List<RalreTroParam> importantRules;
                List<RalreTroDailyPlatts> affectedPrices = new List<RalreTroDailyPlatts>();
                List<RalreTroParam> affectedRules = new List<RalreTroParam>();

                PagingExtender importantPricesExporter = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode { key = "recalculate", mark = "equals", value = "1" } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // true.ToString() yields "True", which is the text this filter compares the
                // enabled column against.
                PagingExtender importantRulesExporter = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode { key = "recalculate", mark = "equals", value = "1" }, new FilterNode { key = "enabled", mark = "equals", value = true.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute helper = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    importantPrices = helper.Select<RalreTroDailyPlatts>(importantPricesExporter.GetExtender<RalreTroDailyPlatts>());
                    importantRules = helper.Select<RalreTroParam>(importantRulesExporter.GetExtender<RalreTroParam>());

                    // The reference lists are loaded once and shared by every plattsChanged and
                    // ruleChanged call in this run.
                    List<FuelType> fuels = helper.Select<FuelType>();
                    List<Port> ports = helper.Select<Port>();
                    List<Oiler> oilers = helper.Select<Oiler>();

                    foreach (RalreTroDailyPlatts p in importantPrices)
                    {
                        if (plattsChanged(p, fuels, ports, oilers)) affectedPrices.Add(p);
                    }

                    foreach (RalreTroParam r in importantRules)
                    {
                        if (ruleChanged(r, fuels, ports, oilers)) affectedRules.Add(r);
                    }

                    // Flags are reset only after both loops. A platt or rule that returned false
                    // keeps recalculate = 1 and is selected again on the next run.
                    foreach (RalreTroDailyPlatts p in affectedPrices)
                    {
                        p.recalculate = 0;
                        // The date part alone is stored, so several runs on the same day leave the
                        // same stamp.
                        p.last_calculation = DateTime.Now.Date;
                        helper.Update(p);
                    }

                    foreach (RalreTroParam r in affectedRules)
                    {
                        r.recalculate = 0;
                        r.last_calculation = DateTime.Now.Date;
                        helper.Update(r);
                    }

                    // Summary lines are written only when something was flagged. The counts show
                    // how many items found a period, not how many changed in value.
                    if (importantRules.Count > 0){
                        log.LogMessage(SELMELIN.POCOs.Enums.LogType.INFO, SELMELIN.POCOs.Enums.LogModule.ENGINE, "RalreTroManager:UpdateArchive info: ", 
                            "Flagged Rules : " + importantRules.Count + ", of which " + affectedRules.Count + " returned true on RuleChanged."
                            );
                    }
                    if (importantPrices.Count > 0)
                    {
                        log.LogMessage(SELMELIN.POCOs.Enums.LogType.INFO, SELMELIN.POCOs.Enums.LogModule.ENGINE, "RalreTroManager:UpdateArchive info",
                            "Flagged Platts : " + importantPrices.Count + ", of which " + affectedPrices.Count + " returned true on PlattsChanged.");
                    }                
                }
                
                // Failures inside plattsChanged or ruleChanged are caught there, so this still
                // returns true when some items were skipped.
                return true;
            }
            catch (Exception ex)
            {
                log.LogMessage(SELMELIN.POCOs.Enums.LogType.ERROR, SELMELIN.POCOs.Enums.LogModule.ENGINE, "RalreTroManager:UpdateArchive exception: ", ex.Message);

                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:UpdateArchive", "");
                return false;
            }
        }

        /// <summary>
        /// Both dates must be yyyy-MM-dd. The parsing runs before the try block, so a badly
        /// formatted date throws to the caller instead of returning null.
        /// </summary>
        public List<RalreTroRulePeriod> GetRelativePeriods(string dateFrom, string dateTo)
        {
            List<RalreTroRulePeriod> relativePeriods = new List<RalreTroRulePeriod>();
            DateTime exportFrom = DateTime.ParseExact(dateFrom, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            DateTime exportTo = DateTime.ParseExact(dateTo, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // The ascending period_id sort makes allPeriods[0] the lowest id and the last entry
            // the highest, which the fallbacks below depend on.
            PagingExtender ruleperiodsExporter = new PagingExtender
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 10,
                filter = new List<FilterNode> { },
                sort = new List<SortNode> { new SortNode { key = "period_id", order = Binarytree.Data.Enums.dbSortDirection.ASC } },
                quickFilter = new List<FilterNode>()
            };

            try
            {
                List<RalreTroRulePeriod> allPeriods;
                RalreTroRulePeriod selectedRalreTroRulePeriod;
                using (SQLExecute helper = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    allPeriods = helper.Select<RalreTroRulePeriod>(ruleperiodsExporter.GetExtender<RalreTroRulePeriod>());

                    // When periods overlap, the one with the lowest id that covers dateFrom is
                    // chosen.
                    selectedRalreTroRulePeriod = allPeriods.FirstOrDefault(x => x.valid_from <= exportFrom && x.valid_until >= exportFrom);

                    if (selectedRalreTroRulePeriod != null)
                    {
                        relativePeriods.Add(selectedRalreTroRulePeriod);
                    }
                    else
                    {
                        // When no period covers dateFrom, the lower bound becomes the lowest id.
                        relativePeriods.Add(allPeriods[0]);
                    }

                    // If allPeriods is empty, the allPeriods[0] access above throws, and the catch
                    // returns null.
                    selectedRalreTroRulePeriod = allPeriods.FirstOrDefault(x => x.valid_from <= exportTo && x.valid_until >= exportTo);

                    if (selectedRalreTroRulePeriod != null)
                    {
                        relativePeriods.Add(selectedRalreTroRulePeriod);
                    }
                    else
                    {
                        // When no period covers dateTo, the upper bound becomes the highest id.
                        relativePeriods.Add(allPeriods[allPeriods.Count - 1]);
                    }

                    // The range is cut by id, not by date, and both bounds are inclusive. For
                    // example, with ids 1 to 5, a dateFrom in period 2 and a dateTo in period 4,
                    // ids 2, 3 and 4 are kept; if dateFrom were uncovered, ids 1 to 4 would be
                    // kept. A lower bound with a higher id than the upper bound leaves the list
                    // empty.
                    allPeriods.RemoveAll(pr => pr.period_id < relativePeriods[0].period_id || pr.period_id > relativePeriods[relativePeriods.Count-1].period_id);

                }
                // This is the trimmed allPeriods list; relativePeriods only holds the two bounds.
                return allPeriods;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:GetRelativePeriods", "");
                return null;
            }
        }

        /// <summary>
        /// Copies fixing rates into platts whose fixing_price is 0 and whose date is today or
        /// earlier. Every platt it fills is flagged for recalculation.
        /// </summary>
        public void syncFixingAndPlatts()
        {
            try
            {
                // The ascending date sort makes the first and last platt the earliest and latest,
                // and these set the fixing query's range.
                List<SortNode> exportsortscemaPlatts = new List<SortNode> { new SortNode { key = "platt_date", order = Binarytree.Data.Enums.dbSortDirection.ASC } };
                PagingExtender plattsExporter = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode { key = "fixing_price", mark = "equals", value = "0" },
                                                    new FilterNode { key = "platt_date", mark = "<=", value = DateTime.Now.Date.ToString("s").Substring(0, 10) } },
                    sort = exportsortscemaPlatts,
                    quickFilter = new List<FilterNode>()
                };

                PagingExtender fixingExporter = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> { new FilterNode { key = "reference_date", mark = ">=", value = "0" }, new FilterNode { key = "reference_date", mark = "<=", value = "0" } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute helper = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<RalreTroDailyPlatts> prices = helper.Select<RalreTroDailyPlatts>(plattsExporter.GetExtender<RalreTroDailyPlatts>());
                    
                    if (prices.Count > 0)
                    {
                        // Both bounds are set from the sorted platts before the query runs.
                        // ToString() formats them in the current culture.
                        fixingExporter.filter[0].value = prices[0].platt_date.Date.ToString();
                        fixingExporter.filter[1].value = prices[prices.Count - 1].platt_date.Date.ToString();

                        List<FixingRate> fixings = helper.Select<FixingRate>(fixingExporter.GetExtender<FixingRate>());

                        foreach (RalreTroDailyPlatts platt in prices)
                        {
                            // The match needs exact DateTime equality, so a fixing whose
                            // reference_date carries a different time of day is not used. A platt
                            // with no match stays at zero and is selected again on the next call.
                            FixingRate fixing = fixings.FirstOrDefault(x => x.reference_date == platt.platt_date);
                            if (fixing != null)
                            {
                                platt.fixing_price = fixing.fixing_price;
                                // Setting the flag hands the updated platt to UpdateArchive for
                                // recalculation.
                                platt.recalculate = 1;
                                helper.Update(platt);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger log = new Logger();
                // Errors are only logged, here with the full exception text, and nothing is
                // returned to the caller.
                log.LogMessage(SELMELIN.POCOs.Enums.LogType.ERROR, SELMELIN.POCOs.Enums.LogModule.FIXING, "FixingsOrchestrator:syncFixingAndPlatts exception", ex.ToString());
            }
        }
    }
}
