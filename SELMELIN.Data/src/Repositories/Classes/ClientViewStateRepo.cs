/*
 * Stores and reads screen state for each person and company as key/value rows in
 * person_last_viewstate, where each row is identified by person_id, company_id, groupcode and
 * attr_code. UpsertViewStateAttribute writes one value. GetViewStateAttribute reads one value
 * back, and GetViewStateAttributes reads every attribute of one group. All three run hand-written
 * PostgreSQL-style SQL directly on the context's connection instead of using the base class SQL
 * properties.
 */
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes
{
    public class ClientViewStateRepo : DapperRepository<ClientViewState>
    {

        public ClientViewStateRepo(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public ClientViewStateRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public override string insertSql
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public override string updateSql
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

        public override string countSql
        {
            get
            {
                throw new System.NotImplementedException();
            }
        }

       

        /// <summary>
        /// The whole upsert runs as one statement. The CTE updates the matching row and returns it,
        /// and the INSERT runs only when that update returned nothing. For example, saving
        /// attr_code 'sort' twice for the same person, company and group inserts a row on the first
        /// call and updates attr_value on the second. On update only attr_value changes, so
        /// create_date and last_update keep the values written at insert.
        /// </summary>
        public bool UpsertViewStateAttribute(ClientViewState data){
            string strSQL = @"
											WITH updt AS (
												UPDATE person_last_viewstate
												SET attr_value= :attr_value
												WHERE person_id=:person_id AND company_id=:company_id AND groupcode=:groupcode AND attr_code=:attr_code
												RETURNING *
											)
											INSERT INTO person_last_viewstate( person_id, groupcode, attr_code, attr_value, create_date, last_update, company_id)
											SELECT :person_id, :groupcode, :attr_code, :attr_value, now(), now(), :company_id
											WHERE NOT EXISTS (SELECT * FROM updt)";
            this.context.conn.Execute(strSQL, new
            {
                person_id = data.person_id,
                company_id = data.company_id,
                groupcode = data.groupcode,
                attr_code = data.attr_code,
                attr_value = data.attr_value
            });
            // The result of Execute is not inspected. A database error comes out as an exception
            // from Execute, not as a false return.
            return true;
        }

        public ViewState GetViewStateAttribute(string groupCode, string attrCode, int personID, int companyID)
        {
            string strSQL = @"SELECT groupcode , attr_code , attr_value
											FROM person_last_viewstate
											WHERE person_id=:person_id AND company_id=:company_id AND groupcode=:groupcode AND attr_code=:attr_code;";
            // FirstOrDefault gives null when no row matches all four key values.
            return this.context.conn.Query<ViewState>(strSQL, new
            {
                person_id = personID,
                company_id = companyID,
                groupcode = groupCode,
                attr_code = attrCode
            }).FirstOrDefault();
        }

        public List<ViewState> GetViewStateAttributes(string groupCode, int personID, int companyID)
        {

            string strSQL = @"SELECT groupcode, attr_code, attr_value
											FROM person_last_viewstate
											WHERE person_id=:person_id AND company_id=:company_id AND groupcode=:groupcode;";
            // ToList gives an empty list, never null, when the group has no stored attributes for
            // that person and company.
            return this.context.conn.Query<ViewState>(strSQL, new
            {
                person_id = personID,
                company_id = companyID,
                groupcode = groupCode
            }).ToList();
        }
    }
}
