/*
 * Stores CAT levels in cat_level through the generic Dapper repository. It adds a company-scoped
 * upsert and two reads that return only non-deleted levels of one company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATLevelRepository : DapperRepository<CATLevel>
    {
        public CATLevelRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn){}
        public CATLevelRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn){}

        public override string selectSql { get { return @"SELECT * from cat_level {where} {orderby} {page_offset} {page_limit};"; } }
        public override string countSql{get { return @"SELECT count(id) FROM cat_level {where};"; } }
        public override string insertSql { get{ return @"INSERT INTO cat_level(title, description, difficulty_level, weight, active, create_date, create_user, last_update, last_user, company_id, is_deleted)
						VALUES (:title, :description, :difficulty_level, :weight, :active, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted)
                        RETURNING id,title, description, difficulty_level, weight, active, create_date, create_user, last_update, last_user, company_id, is_deleted;"; } }
        /// <summary>
        /// company_id, create_date and create_user are not in SET, so an update keeps their stored
        /// values.
        /// </summary>
        public override string updateSql { get { return @"UPDATE cat_level 
                            SET 
                                title=:title, 
                                description=:description, 
                                difficulty_level=:difficulty_level, 
                                weight=:weight, 
                                active=:active, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,title, description, difficulty_level, weight, active, create_date, create_user, last_update, last_user, company_id, is_deleted;"; }}
        public override string deleteSql { get { return @"DELETE FROM cat_level WHERE id=:id;";}}
        // CUSTOM METHODS

        public CATLevelDetail UpsertCATLevel(CATLevelDetail data, int personID, int companyID)
        {
            CATLevel returnValue = new CATLevel();
            if (data.id == 0)//Insert 
            {
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                returnValue = new CATLevel(data);
                returnValue = Insert(returnValue);
            }
            else //Update 
            {
                // These creation stamps are not written by updateSql. They take effect only when
                // the fallback Insert below runs.
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;

                returnValue = new CATLevel(data);

                // This checks for a live row with this id in the caller's company. If there is
                // none (missing, deleted or in another company), a new row is inserted instead.
                // insertSql has no id column, so that row gets a fresh id.
                string sql1 = $@"SELECT * from cat_level where is_deleted = false and company_id = " + companyID + " and id = " + data.id + "";
                var catLevelInsert = QueryContext<CATLevelDetail>(sql1).ToList();
                if (catLevelInsert.Count == 0)
                    returnValue = Insert(returnValue);
                else
                    returnValue = Update(returnValue);
            }
            return new CATLevelDetail(returnValue);
        }

        public List<CATLevelDetail> GetGetCATLevel(int company_id)
        {
            string sql;

            // The inner join drops any level whose difficulty_level matches no
            // cat_difficulty_level row. is_selected starts false for every row.
            sql = sql = $@"SELECT cl.*, cdl.title AS difficulty_level_label, false AS is_selected FROM cat_level cl INNER JOIN cat_difficulty_level cdl ON cdl.id = cl.difficulty_level WHERE cl.company_id = {company_id} AND cl.is_deleted = false;";
            return QueryContext<CATLevelDetail>(sql).ToList();
        }

        public List<CATLevelDetail> GetCATLevelByIds(string ids, int company_id)
        {
            string sql;

            var parsedIds = new List<int>();
            // A null string is treated as empty, and pieces that are not integers are skipped. For
            // example, "3, x,5" gives [3, 5] and the query IN (3,5). With no valid ids, an empty
            // list is returned without querying.
            foreach (var part in (ids ?? string.Empty).Split(','))
            {
                int value;
                if (int.TryParse(part.Trim(), out value))
                    parsedIds.Add(value);
            }
            if (parsedIds.Count == 0)
                return new List<CATLevelDetail>();

            sql = sql = $@"SELECT * FROM cat_level WHERE company_id = {company_id} AND id IN ({string.Join(",", parsedIds)});";
            return QueryContext<CATLevelDetail>(sql).ToList();
        }
    }
}
