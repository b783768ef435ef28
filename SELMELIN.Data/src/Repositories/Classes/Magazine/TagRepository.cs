/*
 * Works like the keyword repository but over mag_tag: per-company tags with standard insert,
 * update and delete statements, plus a prefix search that returns suggestions with description,
 * text and id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class TagRepository : DapperRepository<Tag>
    {

        public TagRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public TagRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,description,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_tag {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_tag {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_tag(description,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:description,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,description,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Changes only description, last_user and is_deleted; the create fields and
                // company_id stay as stored.
                return @"UPDATE mag_tag 
                            SET description=:description,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,description,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_tag WHERE id=:id;";
            }
        }

        public IEnumerable<dynamic> SearchedTerms(string terms, int companyID)
        {
            // Lower-cases terms and doubles single quotes before placing them in the query, so
            // "Rock'n" gives LIKE 'rock''n%'. Only the company's non-deleted tags match. Empty
            // terms matches all of them, and null terms throws.
            string finder = string.Format("SELECT * FROM mag_tag WHERE company_id = {0} AND is_deleted = false AND LOWER(description) LIKE '{1}%';", companyID, terms.ToLower().Replace("'", "''"));
            // Rows are mapped through EventTagDetail and then into anonymous objects, so only
            // description and id are used from each row.
            return QueryContext<EventTagDetail>(finder).ToList()
                                .Select(s => new { description = s.description, text = s.description, id = s.id }).ToList();
        }
    }
}
