/*
 * Dapper repository for mainMenu that has real SQL only for reading, which selects every column of
 * the menu table with {where} and {orderby} tokens in place of fixed clauses.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Menu;

namespace SELMELIN.Data.Repositories
{
    public class MenuRepository : DapperRepository<mainMenu>
    {
        public MenuRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public MenuRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }


        public override string selectSql
        {
            get
            {
                return " SELECT * FROM menu {where} {orderby} ";
            }
        }

        /// <summary>
        /// The count, insert, update and delete texts are all empty strings, so this repository
        /// carries no SQL for those operations.
        /// </summary>
        public override string countSql
        {
            get
            {
                return "";
            }
        }

        public override string insertSql
        {
            get
            {
                return "";
            }
        }

        public override string updateSql
        {
            get
            {
                return "";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "";
            }
        }
    }
}
