/*
 * Stores difficulty levels in the cat_difficulty_level table by handing SQL text to the
 * DapperRepository base, whose Insert and Update run it. UpsertDifficultyLevel stamps company and
 * audit fields on the incoming detail, converts it to a DifficultyLevel and picks insert or update
 * by whether id is zero. DeleteDifficultyLevel refuses while any live question or library question
 * still points at the level. Otherwise it marks the row deleted instead of removing it.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using Npgsql;
using System.Collections.Generic;
using System.Linq;
using System;
using SELMELIN.Utilities;
using System.Web;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class DifficultyLevelRepository : DapperRepository<DifficultyLevel>
    {
        public DifficultyLevelRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public DifficultyLevelRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        /// <summary>
        /// The brace tokens stand for the optional filter, ordering and paging parts. They are not
        /// SQL, so they must be replaced before the text is run.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM cat_difficulty_level {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM cat_difficulty_level {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now() in the database, so the DateTime.Now
                // values set by the upsert do not reach those columns. RETURNING hands back the
                // stored row, including the generated id.
                return @"INSERT INTO cat_difficulty_level(title,description,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:description,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,description,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only title and description are written here. The audit values set by the upsert
                // are not part of this statement.
                return @"UPDATE cat_difficulty_level 
                            SET title=:title, description=:description
                         WHERE id=:id
                            RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// Removes the row outright, unlike DeleteDifficultyLevel, which only sets is_deleted.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM cat_difficulty_level WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 means a new record. The caller's data object is changed in place before being
        /// copied. The returned detail is rebuilt from the entity that Insert or Update gives back.
        /// </summary>
        public DifficultyLevelDetail UpsertDifficultyLevel(DifficultyLevelDetail data, int personID, int companyID)
        {
            DifficultyLevel difficultylevel = new DifficultyLevel();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                difficultylevel = new DifficultyLevel(data);
                difficultylevel = Insert(difficultylevel);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                difficultylevel = new DifficultyLevel(data);
                difficultylevel = Update(difficultylevel);
            }

            return new DifficultyLevelDetail(difficultylevel);
        }


        /// <summary>
        /// Returns 0 when any non-deleted row in cat_question_library or cat_question still uses
        /// this level, otherwise 1. For example, id 5 with one live question gives 0 and nothing
        /// changes. With no references, the row gets is_deleted = true and 1 comes back. The rows
        /// are read as DifficultyLevel only so they can be counted.
        /// </summary>
        public int DeleteDifficultyLevel(int id)
        {
            string query1 = string.Format("select difficulty_level from cat_question_library WHERE difficulty_level = {0} and is_deleted = false;", id);
            List<DifficultyLevel> databound1 = QueryContext<DifficultyLevel>(query1).ToList();

            string query2 = string.Format("select difficulty_level from cat_question WHERE difficulty_level = {0} and is_deleted = false;", id);
            List<DifficultyLevel> databound2 = QueryContext<DifficultyLevel>(query2).ToList();

            if (databound1.Count > 0 || databound2.Count > 0)
            {
                id = 0;
                return id;
            }
            string q1 = string.Empty;

            // An id of 0 skips the update, yet the method still returns 1.
            if (id != 0)
            {
                q1 = string.Format("UPDATE cat_difficulty_level SET is_deleted = true WHERE id = {0};", id);
                ExecuteQuery(q1);
            }
            id = 1;
            return id;
        }

    }
}
