/*
 * Reads dashboard sales figures for one moment of a day through the Dapper connection held by the
 * base repository. Both queries split the seed DateTime into its date and its time of day, so
 * results cover that date up to that time. One calls a database function that ranks salesmen by
 * target margin for up to four categories. The other sums each employee's actual sales values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.Utilities;
using Dapper;

namespace SELMELIN.Data
{
    public class HQDashboardTopTenSalesmenRepository : DapperRepository<DashboardSalesmanPlayerCardBasic>
    {

        public HQDashboardTopTenSalesmenRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// The three extra categories default to 0. All four categories are passed in a fixed order
        /// to the database function, along with the seed date and the time of day.
        /// </summary>
        public List<DashboardSalesmanPlayerCardBasic> GetTopSalesmenByTargetMarginOnGivenHour(DateTime seedDateTime, int salesmanCategory, int salesmanCategoryB = 0, int salesmanCategoryC = 0, int salesmanCategoryD = 0)
        {
            // TimeOfDay is the time elapsed since midnight, so a seed at 14:30 gives 14:30:00. The
            // full DateTime is still passed as seeddate.
            TimeSpan time = seedDateTime.TimeOfDay;
            
            // Dapper binds each member of the anonymous object, by name, to the matching :name
            // placeholder. ToList reads all rows before returning.
            return context.conn.Query<DashboardSalesmanPlayerCardBasic>(
                "select * from dashboard_salesman_ranking_by_target_margin(:seeddate, :seedtime, :salesmancategory, :salesmancategory_b, :salesmancategory_c, :salesmancategory_d)"
                , new {
                    seeddate = seedDateTime
                    ,seedtime = time
                    ,salesmancategory = salesmanCategory
                    ,salesmancategory_b = salesmanCategoryB
                    ,salesmancategory_c = salesmanCategoryC
                    ,salesmancategory_d = salesmanCategoryD
                }).ToList();
        }

        public List<DashboardSalesmanPlayerTotalSales> GetSalesmanDailyTotalSalesOnGivenHour(DateTime seedDateTime)
        {
            TimeSpan time = seedDateTime.TimeOfDay;

            // :seeddate::date keeps only the date part of the timestamp, so rows match by day.
            // trntime <= :seedtime includes a transaction made exactly at the seed time. An
            // employee with no rows that day gets no entry at all, not a zero total.
            var sql =
                        @" select employee, sum(actual_value) total_daily_sales
                                                from company_store_salesman_actual
                                                where trndate = :seeddate::date
                                                AND trntime <= :seedtime
                                                GROUP BY employee ";

            return context.conn.Query<DashboardSalesmanPlayerTotalSales>(sql, new {
                    seeddate = seedDateTime
                    ,seedtime = time
                }).ToList();
        }

        public override string selectSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override string insertSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override string updateSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override string countSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }
    }

}
