/*
 * Persists code-generation settings, which hold a manual-input flag, a code prefix and a last
 * sequence number for questions, question libraries and CATs. UpsertCodeGenerationSetting inserts
 * when the id is 0 and updates otherwise, setting audit fields before calling the inherited Insert
 * or Update. Those run the SQL templates overridden here and return the row echoed by RETURNING.
 * Deletion only sets is_deleted. CATQuestionRepository reads the question prefix and sequence from
 * the same table and advances it.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CodeGenerationSettingRepository : DapperRepository<CodeGenerationSetting>
    {
        public CodeGenerationSettingRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public CodeGenerationSettingRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            // Soft-deleted rows are included unless the {where} token filters them out.
            get { return @"SELECT	* FROM cat_code_generation_setting {where} {orderby} {page_offset} {page_limit};"; }
        }

        public override string countSql
        {
            get { return @"SELECT count(id) FROM cat_code_generation_setting {where};"; }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database's now(), so the DateTime
                // values set in the upsert are not what is stored.
                return @"INSERT INTO cat_code_generation_setting(question_manual_input, question_code_prefix, question_last_seq_no, 
                            question_library_manual_input, question_library_code_prefix, 
                            question_library_last_seq_no, cat_manual_input, cat_prefix, cat_last_seq_no,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:question_manual_input, :question_code_prefix, :question_last_seq_no, 
                                :question_library_manual_input, :question_library_code_prefix, 
                                :question_library_last_seq_no, :cat_manual_input, :cat_prefix, :cat_last_seq_no,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,question_manual_input, question_code_prefix, question_last_seq_no, 
                            question_library_manual_input, question_library_code_prefix, 
                            question_library_last_seq_no, cat_manual_input, cat_prefix, cat_last_seq_no,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Rewrites only the prefix, sequence and manual-input columns, so company_id,
                // is_deleted, last_update and last_user keep their stored values.
                return @"UPDATE cat_code_generation_setting 
                            SET question_manual_input=:question_manual_input, question_code_prefix=:question_code_prefix, question_last_seq_no=:question_last_seq_no, 
                                question_library_manual_input=:question_library_manual_input, question_library_code_prefix=:question_library_code_prefix, 
                                question_library_last_seq_no=:question_library_last_seq_no, cat_manual_input=:cat_manual_input, cat_prefix=:cat_prefix, cat_last_seq_no=:cat_last_seq_no
                         WHERE id=:id
                            RETURNING id,question_manual_input, question_code_prefix, question_last_seq_no, 
                                question_library_manual_input, question_library_code_prefix, 
                                question_library_last_seq_no, cat_manual_input, cat_prefix, cat_last_seq_no,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }


        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM cat_code_generation_setting WHERE id=:id;";
            }
        }


        /// <summary>
        /// An id of 0 selects insert, which fills company, create and last-update fields; any other
        /// id selects update. The returned detail is built from the row the database sent back.
        /// </summary>
        public CodeGenerationSettingDetail UpsertCodeGenerationSetting(CodeGenerationSettingDetail data, int personID, int companyID)
        {
            CodeGenerationSetting code_generation_setting = new CodeGenerationSetting();

            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                code_generation_setting = new CodeGenerationSetting(data);
                code_generation_setting = this.Insert(code_generation_setting);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                code_generation_setting = new CodeGenerationSetting(data);
                code_generation_setting = this.Update(code_generation_setting);
            }

            return new CodeGenerationSettingDetail(code_generation_setting);
        }

        /// <summary>
        /// Soft-deletes the row; id 0 is skipped and the argument is returned unchanged.
        /// </summary>
        public int DeleteCodeGenerationSetting(int id)
        {
            string strSQL = string.Empty;
            if (id != 0)
            {
                strSQL = string.Format(@"UPDATE cat_code_generation_setting SET is_deleted = true WHERE id = {0};", id);
                this.ExecuteQuery(strSQL);
            }

            return id;
        }

        /// <summary>
        /// Returns every settings row, soft-deleted ones included.
        /// </summary>
        public List<CodeGenerationSetting> get_codegenerationsettingData()
        {
            List<CodeGenerationSetting> GetList = new List<CodeGenerationSetting>();
            string MasterSQL = string.Format(@"SELECT * FROM cat_code_generation_setting ;");
            return this.QueryContext<CodeGenerationSetting>(MasterSQL).ToList();
        }
    }
}
