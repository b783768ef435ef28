/*
 * Reads GroupMonthlyBudgetOverview through the paged select and count templates, and adds direct
 * queries run through QueryContext. Two of them find the past year's days that have no rows in a
 * daily data table. One pair checks and writes ralretro_missing_info_dispatch_log, and one reports
 * the days left in the current company_hsoilrule_period. The direct queries use PostgreSQL syntax
 * such as generate_series, ::date casts and RETURNING. Reading any of the write templates throws
 * NotImplementedException.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.RalreTroManagement.DapperRepoModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public class HSMonthlyBudgetDapperRepo : DapperRepository<GroupMonthlyBudget>
    {
        public HSMonthlyBudgetDapperRepo(string connstr, string providerName, string keyColumn)
                : base(connstr, providerName, keyColumn)
        {

        }

        public HSMonthlyBudgetDapperRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                return @" SELECT * FROM (
                                SELECT row_number() over ({orderby}) bt_rownum, * FROM [GroupMonthlyBudgetOverview] {where}
                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @"select count(*) from [GroupMonthlyBudgetOverview] {where} ";
            }
        }
        public override string insertSql { get { throw new NotImplementedException(); } }
        public override string updateSql { get { throw new NotImplementedException(); } }
        public override string deleteSql { get { throw new NotImplementedException(); } }

        public List<DateTime> GetMissingEuroDollarFixingDates()
        {
            // generate_series steps one day at a time from now minus 365 days up to now, which
            // gives dates D-365 through D for today D. The left join keeps the dates with no
            // sys_euro_dollar_fixing row, and the final filter drops D itself. At most 365 dates
            // come back, oldest first.
            string sql = string.Format(@"  SELECT    relative_date
											FROM	(
														SELECT relative_date::date
														FROM generate_series(now() - interval '365 days', now() , '1 day'::interval) relative_date
													) x
													LEFT JOIN	(
																	SELECT DISTINCT reference_date::date
																	FROM sys_euro_dollar_fixing
																	WHERE reference_date::date >= (now() - interval '365 days')::date
																) y
											ON        x.relative_date = y.reference_date
											WHERE     reference_date IS NULL AND relative_date < now()::date
											ORDER BY  relative_date ASC;");

            return QueryContext<DateTime>(sql).ToList();
        }

        public List<DateTime> GetMissingPLATTsEntriesDates()
        {
            // Uses the same one-year day series as the fixing check, matched against platt_date in
            // company_daily_platts.
            string sql = string.Format(@" SELECT relative_date
											 FROM	(
														SELECT relative_date::date  FROM generate_series(now() - interval '365 days', now() , '1 day'::interval) relative_date
													 ) x
													 LEFT JOIN(
																SELECT DISTINCT platt_date::date
																FROM company_daily_platts
																WHERE platt_date::date >= (now() - interval '365 days')::date
															 ) y ON x.relative_date = y.platt_date
															 WHERE platt_date IS NULL AND relative_date < now()::date
															 ORDER BY relative_date asc;");

            return QueryContext<DateTime>(sql).ToList();
        }

        public bool MissingInfoNotificationDispatchedToday(DateTime refDat)
        {
            // DateTime's default value is rejected before any query is built.
            if (refDat == default(DateTime))
            {
                throw new ArgumentException();
            }
            // Only the calendar date of refDat is compared. The query always yields exactly one
            // boolean row, so First() has a value.
            string sql = string.Format(@"WITH lookup AS( SELECT * FROM ralretro_missing_info_dispatch_log WHERE dispatched_on = '{0}' )
											SELECT (SELECT COUNT(*) FROM lookup) > 0 AS dispatched;", refDat.ToString("yyyy-MM-dd"));
            return QueryContext<bool>(sql).First();
        }
        public bool LogHSWInformationDispatchDate(string notifiedEmails)
        {
            // A null list is stored as an empty string, and each single quote is doubled so the
            // value stays one SQL string literal.
            string cmdText = string.Format(@"
										INSERT INTO ralretro_missing_info_dispatch_log(dispatched_on,notified_emails)
										VALUES (now(),'{0}')
										RETURNING record_id;", (notifiedEmails ?? string.Empty).Replace("'", "''"));
            // FirstOrDefault yields 0 when no id comes back, which makes the result false.
            return QueryContext<int>(cmdText).FirstOrDefault() > 0;
        }
        public int GetRemainingPeriodDays()
        {
            // DATE_PART reads the day field of the interval, so a period ending 10 days and 5
            // hours from now gives 10. When no period covers today, FirstOrDefault returns 0.
            var cmdText = string.Format(@"SELECT DATE_PART('day', valid_until - now()) remainingDays
											FROM company_hsoilrule_period
											WHERE now()::date between valid_from::date AND valid_until::date;");
            return QueryContext<int>(cmdText).FirstOrDefault();
        }
    }
}
