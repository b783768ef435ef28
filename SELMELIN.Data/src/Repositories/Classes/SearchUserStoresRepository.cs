/*
 * A read-only repository that pages through search_user_stores and returns store, area and role
 * ids with their descriptions. Only the select and count texts carry SQL.
 */
using BTInfra.Data.Dapper;
using System;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data.Repositories.Classes
{
    public class SearchUserStoresRepository : DapperRepository<CompanyStoresAndGroupStores>
    {
        public SearchUserStoresRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public SearchUserStoresRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // {where}, {orderby}, {page_limit} and {page_offset} are template tokens, not SQL,
                // so this text must have them replaced before it runs.
                return @"SELECT store_id,store_description,area_id,area_description,role_id,role_description
                         FROM search_user_stores
                         {where} {orderby} {page_limit} {page_offset};";
            }
        }
        public override string countSql
        {
            get
            {
                // Only {where} appears here, so the count covers every filtered row regardless of
                // paging. With 57 matches and a page limit of 10, the select returns 10 rows and
                // this returns 57.
                return @"SELECT count(*) 
                         FROM search_user_stores               
                         {where};";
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
    }
}
