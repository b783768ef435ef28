/*
 * Builds the SQL text that a generic Dapper repository base uses to select, count, insert, update
 * and delete rows of cat_answer_details, and adds one upsert helper. UpsertCATAnswer looks at the
 * incoming id, stamps audit fields from the given person and company, copies the detail object
 * into a table entity and hands it to the base Insert or Update. Both of those statements end in
 * RETURNING, so the stored row comes back and is wrapped in a new detail object for the caller.
 */
using System;
using System.Linq;
using Dapper;
using SELMELIN.POCOs.CAT;
using BTInfra.Data.Dapper;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATAnswerDetailsTableRepository : DapperRepository<CATAnswerDetailsTable>
    {
        /// <summary>
        /// Passes connection string, provider name and key column straight to the base repository.
        /// </summary>
        public CATAnswerDetailsTableRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        /// <summary>
        /// Reuses a shared DapperContext instead of opening from a connection string.
        /// </summary>
        public CATAnswerDetailsTableRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            // The brace tokens are not SQL, so they must be replaced before this string runs; with
            // all of them empty it reads every row.
            get { return "SELECT * from cat_answer_details {where} {orderby} {page_offset} {page_limit};"; }
        }

        public override string countSql
        {
            // Counting id skips rows where id is null, and the same where slot lets a count match
            // a filtered select.
            get { return "SELECT count(id) FROM cat_answer_details {where};"; }
        }

        public override string insertSql
        {
            get
            {
                // id is left out of the column list and read back through RETURNING, so the
                // returned entity carries the id the database assigned.
                return @"INSERT INTO cat_answer_details(cat_answer_id, cat_level_question_id, weight, point, score, create_date, create_user, last_update, last_user, company_id, is_deleted, max_point, is_entire_library, cat_question_add_library_id)
						VALUES (:cat_answer_id, :cat_level_question_id, :weight, :point, :score, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :max_point, :is_entire_library, :cat_question_add_library_id)
                        RETURNING id,cat_answer_id, cat_level_question_id, weight, point, score, create_date, create_user, last_update, last_user, company_id, is_deleted, max_point, is_entire_library, cat_question_add_library_id;";
            }
        }

        public override string updateSql
        {
            get
            {
                // The SET list leaves create_date, create_user and company_id out, so an update
                // cannot change who created the row or which company owns it; the row is chosen
                // only by id.
                return  @"UPDATE cat_answer_details 
                            SET 
                                cat_answer_id=:cat_answer_id, 
                                cat_level_question_id=:cat_level_question_id, 
                                weight=:weight, 
                                point=:point, 
                                score=:score,  
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted,
                                max_point=:max_point, 
                                is_entire_library=:is_entire_library, 
                                cat_question_add_library_id=:cat_question_add_library_id
                         WHERE id=:id
                            RETURNING id,cat_answer_id, cat_level_question_id, weight, point, score, create_date, create_user, last_update, last_user, company_id, is_deleted, max_point, is_entire_library, cat_question_add_library_id;";
            }
        }

        public override string deleteSql
        {
            // Removes the row outright; the is_deleted column plays no part here.
            get { return "DELETE FROM cat_answer_details WHERE id=:id;"; }
        }

        public CATAnswerDetailsTableDetail UpsertCATAnswer(CATAnswerDetailsTableDetail data, int personID, int companyID)
        {
            var result = new CATAnswerDetailsTable();

            // An id of 0 marks a record not yet stored; any other value, negative included, goes
            // down the update path.
            if (data.id == 0)
            {
                //Insert
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                // The detail object is copied into the table entity, because the repository works
                // only with CATAnswerDetailsTable.
                var tbl = new CATAnswerDetailsTable(data);
                result = Insert(tbl);
            }
            else
            {
                //Update
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.company_id = companyID;
                data.last_user = personID;

                data.last_update = DateTime.Now;
                data.last_user = personID;

                var tbl = new CATAnswerDetailsTable(data);
                // If no row has this id, what Update returns depends on the base repository.
                result = Update(tbl);
            }
            // The row returned by RETURNING is wrapped again, so the caller gets the database's
            // values, not the object it passed in.
            return new CATAnswerDetailsTableDetail(result);
        }

    }
}
