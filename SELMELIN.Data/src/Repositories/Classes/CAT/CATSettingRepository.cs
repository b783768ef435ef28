/*
 * Manages CAT settings: reads go through cat_setting_view, while writes go to cat_setting through
 * the same generic Dapper repository. UpsertCAT settles the setting's code, then reads the next
 * sequence number and prefix from cat_code_generation_setting, inserts or updates, and writes the
 * counter back after an insert. Other methods soft-delete a setting together with its assignments,
 * soft-delete attachments, and build dropdown lists for difficulty levels and active settings.
 * They also look up a setting, a question's combination flag or an attempt count, and list the
 * assignments that reach a person. Some lookups catch errors and return null, false or 0 in their
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using Newtonsoft.Json.Converters;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATSettingRepository : DapperRepository<CATSetting>
    {
        private IsoDateTimeConverter DateOnlyConvert = new IsoDateTimeConverter { DateTimeFormat = "d/M/yyyy" };
        public CATSettingRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            
        }
        public CATSettingRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {

        }

        public override string selectSql
        {
            get
            {
                // Selects read the view, not the table, so the view's columns decide what the base
                // select fills in.
                return @"SELECT * from cat_setting_view {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_setting_view {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database's now() on insert. The values
                // UpsertCAT puts into these fields are therefore not stored.
                return
                    @"INSERT INTO cat_setting(title, code, reference_code, description, cat_group_a, cat_group_b, cat_group_c, difficulty_level, is_active, valid_from, valid_to, create_date, create_user, last_update, last_user, company_id, is_deleted,re_answer,re_answer_allowence_type,re_answer_allowence_limit,no_of_questions,time_allowed,starting_action,starting_level,scoring_methods, min_threshold, min_value, max_threshold, max_value, reference_max_points, is_reference_max_points)
						VALUES (:title, :code, :reference_code, :description, :cat_group_a, :cat_group_b, :cat_group_c, :difficulty_level, :is_active, :valid_from, :valid_to, now(), :create_user, now(), :last_user, :company_id, :is_deleted,:re_answer,:re_answer_allowence_type,:re_answer_allowence_limit,:no_of_questions,:time_allowed,:starting_action,:starting_level,:scoring_methods, :min_threshold, :min_value, :max_threshold, :max_value, :reference_max_points, :is_reference_max_points)
                        RETURNING id,title, code, reference_code, description, cat_group_a, cat_group_b, cat_group_c, difficulty_level, is_active, valid_from, valid_to, create_date, create_user, last_update, last_user, company_id, is_deleted,re_answer,re_answer_allowence_type,re_answer_allowence_limit,no_of_questions,time_allowed,starting_action,starting_level,scoring_methods, min_threshold, min_value, max_threshold, max_value, reference_max_points, is_reference_max_points;";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_date, create_user and company_id are not in the SET list, so an update
                // keeps the original creator, creation time and company.
                return
                    @"UPDATE cat_setting 
                            SET 
                                title=:title, 
                                code=:code, 
                                reference_code=:reference_code, 
                                description=:description, 
                                cat_group_a=:cat_group_a, 
                                cat_group_b=:cat_group_b, 
                                cat_group_c=:cat_group_c, 
                                difficulty_level=:difficulty_level, 
                                is_active=:is_active, 
                                valid_from=:valid_from, 
                                valid_to=:valid_to,
                                re_answer=:re_answer,
                                re_answer_allowence_type=:re_answer_allowence_type,
                                re_answer_allowence_limit=:re_answer_allowence_limit,
                                no_of_questions=:no_of_questions,
                                time_allowed=:time_allowed,
                                starting_action=:starting_action,
                                starting_level=:starting_level,
                                scoring_methods=:scoring_methods,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted,
                                min_threshold=:min_threshold, 
                                min_value=:min_value, 
                                max_threshold=:max_threshold, 
                                max_value=:max_value,
                                reference_max_points=:reference_max_points,
                                is_reference_max_points=:is_reference_max_points
                         WHERE id=:id
                            RETURNING id,title, code, reference_code, description, cat_group_a, cat_group_b, cat_group_c, difficulty_level, is_active, valid_from, valid_to, create_date, create_user, last_update, last_user, company_id, is_deleted,re_answer,re_answer_allowence_type,re_answer_allowence_limit,no_of_questions,time_allowed,starting_action,starting_level,scoring_methods, min_threshold, min_value, max_threshold, max_value, reference_max_points, is_reference_max_points;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return "DELETE FROM cat_setting WHERE id=:id;";
            }
        }

        /// <summary>
        /// Inserts when id is 0 and updates otherwise, then returns a detail object built from the
        /// row that Insert or Update returned.
        /// </summary>
        public CATSettingDetail UpsertCAT(CATSettingDetail data, int personID, int companyID)
        {
            if (data.code == "AutoGenerated")
            {
                data.code = data.auto_generate_code;
            }
            // When the reference-max-points flag is false, the points are zeroed so no earlier
            // value is kept.
            if (data.is_reference_max_points == false)
            {
                data.reference_max_points = 0;
            }
            CATSetting entity = new CATSetting();
            if (data.id == 0)
            {
                // Reads the next number as last + 1 with its prefix, so prefix "CAT" and last 41
                // give "CAT42". Indexing [0] needs at least one row in
                // cat_code_generation_setting, and when there are several, only the first is used.
                string cmdTextone = string.Format("SELECT (cat_last_seq_no + 1) as cat_last_seq_no, cat_prefix as cat_code_prefix  FROM cat_code_generation_setting ;");
                List<CATSetting> lstData = QueryContext<CATSetting>(cmdTextone).ToList();
                string catcode;
                catcode = lstData[0].cat_code_prefix + lstData[0].cat_last_seq_no;
                // A title containing "Copy Of" gets the generated code instead of the code the
                // caller sent.
                if (data.title.Contains("Copy Of"))
                {
                    data.code = catcode;
                }
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                entity = new CATSetting(data);
                entity = Insert(entity);
                // After the insert, the counter is set to the number just used (last + 1), so the
                // next read yields the following number. This runs when an auto code was supplied
                // or the title is a copy. If both hold, the same value is written twice and the
                // counter still moves only once. Every row with is_deleted false is updated.
                if (data.auto_generate_code != null)
                {
                    string upqury = string.Empty;
                    upqury = string.Format("UPDATE cat_code_generation_setting SET cat_last_seq_no = '" + lstData[0].cat_last_seq_no + "' WHERE is_deleted = false;");
                    base.ExecuteQuery(upqury);
                }
                if (data.title.Contains("Copy Of"))
                {
                    string upqury = string.Empty;                   
                        upqury = string.Format("UPDATE cat_code_generation_setting SET cat_last_seq_no = '" + lstData[0].cat_last_seq_no + "' WHERE is_deleted = false;");
                    base.ExecuteQuery(upqury);
                }
            }
            else
            {
                // On update, company_id is set but updateSql does not write it, so only last_user
                // and last_update change among the audit fields.
                data.company_id = companyID;
                data.last_user = personID;
              
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                
                entity = new CATSetting(data);
                entity = Update(entity);
            }

            return new CATSettingDetail(entity);
        }

        /// <summary>
        /// Soft-deletes the setting and its rows in cat_assign_cat_to_entities. The is_deleted =
        /// false filter leaves rows that are already deleted untouched. The given id is returned
        /// whether or not any row changed, and 0 skips both updates.
        /// </summary>
        public int DeleteCAT(int cat_group_id)
        {
            string cmdtext = string.Empty;
            if (cat_group_id != 0)
            {
                cmdtext = string.Format("UPDATE cat_setting SET is_deleted = true WHERE id = {0} and is_deleted = false;", cat_group_id);
                base.ExecuteQuery(cmdtext);

                cmdtext = string.Format("UPDATE cat_assign_cat_to_entities SET is_deleted = true WHERE cat_to_assign = {0} and is_deleted = false;", cat_group_id);
                base.ExecuteQuery(cmdtext);

            }
            return cat_group_id;
        }

        /// <summary>
        /// Marks every attachment row whose cat_id equals the given id as deleted, and returns the
        /// id as given. An id of 0 does nothing.
        /// </summary>
        public int DeleteQuestionImage(int id)
        {
            string cmdtext = string.Empty;
            if (id != 0)
            {
                cmdtext = string.Format("UPDATE CAT_question_attachment SET is_deleted = true WHERE cat_id = {0} and is_deleted = false;", id);
               base.ExecuteQuery(cmdtext);
            }
            return id;
        }

        /// <summary>
        /// Maps each difficulty level of the company to a dropdown entry, with id as value and
        /// title as text. There is no is_deleted filter, so every level row of the company is
        /// listed.
        /// </summary>
        public List<POCOs.Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            List<POCOs.Generic_DropdownList> DifficultyLevelList = new List<POCOs.Generic_DropdownList>();
            string query = string.Format("SELECT id,title FROM cat_difficulty_level WHERE company_id = {0};", company_id);
            List<POCOs.CAT.DifficultyLevelDetail> lstData = QueryContext<DifficultyLevelDetail>(query).ToList();
            foreach (var data in lstData)
            {
                DifficultyLevelList.Add(new POCOs.Generic_DropdownList() { value = data.id, text = data.title });
            }
            return DifficultyLevelList;
        }

        /// <summary>
        /// Only settings with cat_manual_input false are read. The returned number is the next one
        /// to use, and it is not stored here. If no row matches, the result is null.
        /// </summary>
        public CATSetting Get_Reference_Code()
        {
            string query = string.Format(@"SELECT cat_prefix as cat_code_prefix,(cat_last_seq_no + 1) as cat_last_seq_no FROM cat_code_generation_setting WHERE cat_manual_input = false;");

            return QueryContext<CATSetting>(query).FirstOrDefault();
        }

        /// <summary>
        /// Reads the stored counter and has the database add 1 to it, so 41 becomes 42 on every
        /// non-deleted row. The id argument is not used in the SQL and is returned as given.
        /// </summary>
        public string UpdateCodeGenerationSetting_SeqNo(string id)
        {
            string cmdTextone = string.Format(@"SELECT cat_last_seq_no  FROM cat_code_generation_setting ;");
            List<CATSetting> lstData = QueryContext<CATSetting>(cmdTextone).ToList();
            string upqury = string.Empty;
            upqury = string.Format("UPDATE cat_code_generation_setting SET cat_last_seq_no = '" + lstData[0].cat_last_seq_no + "'+1 WHERE is_deleted = false;", id);
            base.ExecuteQuery(upqury);
            return id;
        }
        /// <summary>
        /// A catid of 0 or less returns an empty detail object. A missing row gives null from
        /// FirstOrDefault, and an exception is logged and also gives null. companyID is not used in
        /// the query.
        /// </summary>
        public CATSettingDetail GetData(int catid, int companyID)
        {
            try
            {
                CATSettingDetail Data = new CATSettingDetail();
                if (catid > 0)
                {
                    string cmdText = "SELECT * FROM cat_setting c WHERE id = " + catid;
                    Data = QueryContext<CATSettingDetail>(cmdText).FirstOrDefault();
                }
                return Data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:CATRepository:GetData", "id: " + catid);
                return null;
            }
        }
        /// <summary>
        /// Returns the question's combination_score flag. A missing question also ends as false,
        /// because the null result throws inside the try and the catch returns false.
        /// </summary>
        public bool GetData(int questionid)
        {
            try
            {
                CATQuestionDetail Data = new CATQuestionDetail();
                string cmdText = "SELECT * FROM cat_question c WHERE id = " + questionid;
                Data = QueryContext<CATQuestionDetail>(cmdText).FirstOrDefault();

                // true when it was combiniation question 
                if(Data.combination_score == true)
                {
                    return true;
                }
                    // if no combination question return false
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Counts the cat_answer rows of this person, setting and company, one row per attempt.
        /// Errors are logged and reported as 0 attempts.
        /// </summary>
        public int GetDatanoofattempt(int catid, int companyID,int personid)
        {
            try
            {
                List<CATAnswer> Data = new List<CATAnswer>();
                string cmdText = string.Format("select id from cat_answer where cat_setting_id  ={0} and person_id = {1} and company_id = {2} ; ", catid, personid , companyID);
                Data = this.QueryContext<CATAnswer>(cmdText).ToList();
                return Data.Count();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:CATRepository:GetData", "id: " + catid);
                return 0;
            }
        }

        /// <summary>
        /// Lists only settings of the company that are active and not soft-deleted, with id as
        /// value and title as text.
        /// </summary>
        public List<POCOs.Generic_DropdownList> GetCATList(int company_id)
        {
            List<POCOs.Generic_DropdownList> CATList = new List<POCOs.Generic_DropdownList>();
            string query = string.Format("SELECT id,title FROM cat_setting WHERE company_id = {0} and is_deleted = false and is_active = true;", company_id);
            List<POCOs.CAT.CATSettingDetail> lstData = QueryContext<CATSettingDetail>(query).ToList();
            foreach (var data in lstData)
            {
                CATList.Add(new POCOs.Generic_DropdownList() { value = data.id, text = data.title });
            }
            return CATList;
        }

        /// <summary>
        /// A user's tests are the union of direct targets (type 10), role targets (type 20,
        /// resolved through person_company_role) and type 30 targets, plus matches on the person's
        /// attributes. Only assignments valid through today or later are included. The company ids
        /// are taken from the person's rows in company_people, and storeid is not used.
        /// </summary>
        public List<CATSetting> Get_CAT_List_UserWise(int Id, int storeid)
        {
            CATSetting competency = new CATSetting();
            // DISTINCT merges duplicates when the person is reached by more than one route, for
            // example directly and through a role. valid_from and valid_to are cast to dates, so
            // an assignment ending today still counts.
            string query = String.Format(@"select distinct cat_assign_cat_to_entities.cat_to_assign as id,  cat_assign_cat_to_entities.assignment_title as title, 
                                           cat_assign_cat_to_entities.valid_from::date,  cat_assign_cat_to_entities.valid_to::date,  cat_assign_cat_to_entities.assignment_title  
                                           from cat_assign_cat_to_entities  inner join cat_setting on cat_setting.id = cat_assign_cat_to_entities.cat_to_assign
                                           inner join (select assign_cat_to_entities_id, users_target_id from cat_assign_entities_users_target where users_target_type = 10 and company_id in (select company_id from company_people where person_id = {0})
                                           union
                                           select distinct assign_cat_to_entities_id, person_id as users_target_id from person_company_role
                                           inner join cat_assign_entities_users_target on cat_assign_entities_users_target.users_target_id = person_company_role.role_id where person_company_role.company_id in (select company_id from company_people where person_id = {0}) 
                                           and cat_assign_entities_users_target.users_target_type = 20 UNION SELECT	assign_cat_to_entities_id,users_target_id FROM cat_assign_entities_users_target WHERE users_target_type = 30 AND company_id in (select company_id from company_people where person_id = {0})) as Users on Users.assign_cat_to_entities_id = cat_assign_cat_to_entities.id  where cat_assign_cat_to_entities.is_deleted = false and  
                                           cat_assign_cat_to_entities.valid_to::date >= CURRENT_DATE and (Users.users_target_id = {0} OR Users.users_target_id in (SELECT DISTINCT(users_target_id) FROM cat_assign_entities_users_target WHERE	users_target_id IN (SELECT	attribute_id FROM person_company_attribute	WHERE person_id = {0})))", Id);
            return QueryContext<CATSetting>(query).ToList();
        }

        /// <summary>
        /// Returns null when no setting has the id, and SingleOrDefault throws if more than one row
        /// matches.
        /// </summary>
        public CATSetting GetCATById(int Id)
        {
            string query = String.Format(@"select * from cat_setting where id = {0} ;", Id);
            return QueryContext<CATSetting>(query).SingleOrDefault();
        }

        /// <summary>
        /// Finds the non-deleted level of setting id whose title equals the title of level
        /// starting_level. So a starting level stored from another setting still resolves to this
        /// setting's level with the same title. The call throws if several levels share that title.
        /// </summary>
        public CATSettingLevel GetCATStartingLevelID(int id,int starting_level)
        {
            string query = String.Format(@"select * from cat_setting_level where cat_setting_id = {0} and title = (select title from cat_setting_level where id = {1})  and is_deleted = false;", id, starting_level);
            return QueryContext<CATSettingLevel>(query).SingleOrDefault();
        }
    }
}
