/*
 * Stores and reads the rows that link questions to CAT setting levels in cat_level_question. It
 * builds on the generic Dapper repository, overriding its select, count, insert, update and delete
 * templates. Upserts go through the base Insert or Update. Most other methods format PostgreSQL
 * text with String.Format and run it through QueryContext or ExecuteQuery. A group of selectors
 * returns the next question to show, either at random or by display_order, within one level or
 * across every level of a setting, and some skip level questions already recorded in
 * cat_answer_details for an answer. The simulation variants hand the same choice to database
 * functions, and the choice loader applies each question's is_randomize flag and an optional flat
 * point value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.CAT;
namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATLevelQuestionRepository: DapperRepository<CATLevelQuestion>
    {
        public CATLevelQuestionRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn){}
        public CATLevelQuestionRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn){}

        /// <summary>
        /// The braced tokens are placeholders left in the text for the base repository to fill when
        /// it builds generic selects and counts.
        /// </summary>
        public override string selectSql { get { return @"SELECT * from cat_level_question {where} {orderby} {page_offset} {page_limit};"; } }
        public override string countSql{get { return @"SELECT count(id) FROM cat_level_question {where};"; } }
        /// <summary>
        /// Named parameters use the colon prefix, and RETURNING sends the stored row back,
        /// including its generated id, so Insert can return it.
        /// </summary>
        public override string insertSql { get{ return @"INSERT INTO cat_level_question(cat_question_id, scoring_type, create_date, create_user, last_update, last_user, company_id, is_deleted, cat_setting_level_id, display_order)
						VALUES (:cat_question_id, :scoring_type, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :cat_setting_level_id, :display_order)
                        RETURNING id, cat_question_id, scoring_type, create_date, create_user, last_update, last_user, company_id, is_deleted, cat_setting_level_id, display_order;"; } }
        /// <summary>
        /// create_date and create_user are left out of SET, so an update keeps the values written
        /// at insert time whatever the entity carries.
        /// </summary>
        public override string updateSql { get { return @"UPDATE cat_level_question 
                            SET 
                                cat_question_id=:cat_question_id, 
                                scoring_type=:scoring_type, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id, 
                                is_deleted=:is_deleted,
                                cat_setting_level_id=:cat_setting_level_id,
                                display_order=:display_order
                         WHERE id=:id
                            RETURNING id, cat_question_id, scoring_type, create_date, create_user, last_update, last_user, company_id, is_deleted, cat_setting_level_id, display_order;"; }}
        public override string deleteSql { get { return @"DELETE FROM cat_level_question WHERE id=:id;";}}

        // CUSTOM METHODS

        public CATLevelQuestionDetail UpsertCATLevelQuestion(CATLevelQuestionDetail data, int personID, int companyID)
        {
            CATLevelQuestion returnValue = new CATLevelQuestion();
            // An id of 0 marks a new row. Any other id is treated as an existing row and goes to
            // Update.
            if (data.id == 0)//Insert 
            {
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                // The detail is copied into the plain entity type the base Insert works with. The
                // returned row replaces it so the generated id reaches the caller.
                returnValue = new CATLevelQuestion(data);
                returnValue = Insert(returnValue);
            }
            else //Update 
            {
                // The company is forced to the caller's company on every update. Creation fields
                // are not stamped here because updateSql does not write them.
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;

                returnValue = new CATLevelQuestion(data);
                returnValue = Update(returnValue);
            }
            // The saved row, as returned by RETURNING, is wrapped back into the detail type for
            // the caller.
            return new CATLevelQuestionDetail(returnValue);
        }
        //Deleting Question and all the choices
        public void DeletDeleteCATLevelQuestion(int id)
        {
            string questionSql = string.Empty;
            string choiceSql = string.Empty;
            // An id of 0 is ignored and nothing is deleted.
            if(id!=0)
            {
                choiceSql = String.Format(@"DELETE FROM cat_level_question_choice WHERE cat_level_question_id = {0};", id);
                questionSql = String.Format(@"DELETE FROM cat_level_question WHERE id = {0};", id);
                // Choices go first, so that no choice row is left referring to a question id that
                // has already been removed.
                ExecuteQuery(choiceSql);
                ExecuteQuery(questionSql);
            }
        }
        //Deleting Question and all the choices
        public void DeleteCATLevelQuestions(int cat_level_id)
        {
            string questionSql = string.Empty;
            string choiceSql = string.Empty;
            if (cat_level_id != 0)
            {
                // The subquery finds the level's questions. This must run before the next delete,
                // because once the questions are gone the subquery returns nothing and their
                // choices would stay.
                choiceSql = String.Format(@"DELETE FROM cat_level_question_choice WHERE cat_level_question_id IN (SELECT id FROM cat_level_question WHERE cat_setting_level_id = {0});", cat_level_id);
                questionSql = String.Format(@"DELETE FROM cat_level_question WHERE cat_setting_level_id = {0};", cat_level_id);
                ExecuteQuery(choiceSql);
                ExecuteQuery(questionSql);
            }
        }


        /// <summary>
        /// Sets scoring_type to 1 when the summed level choice points differ from the summed
        /// default points of the same choices, and to 0 otherwise. Only totals are compared: points
        /// 2 and 3 against defaults 1 and 4 both sum to 5, so the result is 0.
        /// </summary>
        public bool UpdateScoringMethod(int id)
        {
            int update = 0;
            string scoring_sql = String.Format(@"SELECT (SUM(clqc.point) <> SUM(cqc.default_point)) is_modified FROM cat_level_question_choice clqc INNER JOIN cat_question_choice cqc ON cqc.choice_id = clqc.cat_question_choice_id WHERE cat_level_question_id = {0}", id);
            string sql = String.Format(@"SELECT * FROM cat_level_question WHERE id = {0};", id);
            bool isModified = QueryContext<bool>(scoring_sql).SingleOrDefault();
            // The update runs only when a level question row with this id exists. The result is
            // true either way.
            if(QueryContext<CATLevelQuestion>(sql).FirstOrDefault()!=null)
            {
                if(isModified)
                {
                    update = 1;
                    string scoring_update_sql = String.Format(@"UPDATE cat_level_question SET scoring_type = {0} WHERE id = {1}", update, id);
                    ExecuteQuery(scoring_update_sql);
                }
                else
                {
                    update = 0;
                    string scoring_update_sql = String.Format(@"UPDATE cat_level_question SET scoring_type = {0} WHERE id = {1}", update, id);
                    ExecuteQuery(scoring_update_sql);
                }
            }
            return true;
        }


        /// <summary>
        /// Returns every row of the level in display_order, without filtering on is_deleted.
        /// </summary>
        public List<CATLevelQuestionDetail> GetAll(int cat_setting_level_id)
        {
            string levelSql = String.Format(@"SELECT * FROM cat_level_question WHERE cat_setting_level_id = {0} ORDER BY display_order;", cat_setting_level_id);
            return QueryContext<CATLevelQuestionDetail>(levelSql).ToList();
        }


        public void UpdateCATSettingLevelQuestionOrder(int id,int order)
        {
            string questionSql = string.Empty;
            // An id of 0 is ignored and no order is written.
            if(id!=0)
            {
                questionSql = String.Format(@"UPDATE cat_level_question SET display_order = {0} WHERE id = {1};", order,id);
                ExecuteQuery(questionSql);
            }
        }

        /// <summary>
        /// Picks one question at random from the level's active, not deleted questions that have no
        /// cat_answer_details row for this answer. OFFSET floor(random() * count) LIMIT 1 does the
        /// picking: with 4 candidates, random() in [0,1) times 4 floors to 0 through 3, giving one
        /// of the four rows.
        /// </summary>
        public CATQuestionDto Pick_a_RANDOM_Question_from_a_level(int cat_setting_level_id, int cat_answer_id)
        {
            CATQuestionDto returnvalue = new CATQuestionDto();
            
            // A non-positive level id returns an empty dto. A level with no remaining candidates
            // has a count of 0, so the query returns no row and FirstOrDefault gives null.
            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT 
	                                cat_level_question.id as cat_level_question_id, 
	                                cat_question_id, 
	                                cat_setting_level_id 
                                FROM cat_level_question  join cat_question ca on ca.id = cat_level_question.cat_question_id WHERE ca.is_active=true and cat_level_question.is_deleted=false
                                And cat_setting_level_id = {0} AND cat_level_question.id NOT IN (SELECT cat_level_question_id FROM cat_answer_details WHERE cat_answer_id = {1}) OFFSET floor(
	                            random() * (
		                            SELECT COUNT(*) FROM cat_level_question join cat_question ca on ca.id = cat_level_question.cat_question_id WHERE ca.is_active=true
                                And cat_level_question.is_deleted=false And cat_setting_level_id = {0} AND cat_level_question.id NOT IN (SELECT cat_level_question_id FROM cat_answer_details WHERE cat_answer_id = {1}))) LIMIT 1;", cat_setting_level_id, cat_answer_id);
                returnvalue = QueryContext<CATQuestionDto>(sql).FirstOrDefault();
            }
            return returnvalue;
        }

        /// <summary>
        /// Uses the same random offset, but only over active questions of the level. It does not
        /// exclude answered questions or check is_deleted.
        /// </summary>
        public CATQuestionDto select_first_question(int cat_setting_level_id)
        {
            CATQuestionDto returnvalue = new CATQuestionDto();
            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT cat_level_question.id as cat_level_question_id, cat_question_id, cat_setting_level_id FROM cat_level_question join cat_question ca on ca.id = cat_level_question.cat_question_id WHERE  ca.is_active=true and cat_setting_level_id = {0} OFFSET floor(random() * (SELECT COUNT(*) FROM cat_level_question join cat_question ca on ca.id = cat_level_question.cat_question_id WHERE ca.is_active=true and cat_level_question.cat_setting_level_id = {0})) LIMIT 1;", cat_setting_level_id);
                returnvalue = QueryContext<CATQuestionDto>(sql).FirstOrDefault();
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns the active question with the lowest display_order. The result is null if the
        /// level has none.
        /// </summary>
        public CATQuestionDto select_first_question_first_of_level(int cat_setting_level_id)
        {
            CATQuestionDto returnvalue = new CATQuestionDto();
            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT cat_level_question.id as cat_level_question_id, cat_question_id, cat_setting_level_id FROM cat_level_question join cat_question ca on ca.id = cat_level_question.cat_question_id WHERE  ca.is_active=true and cat_setting_level_id = {0} ORDER BY display_order ASC LIMIT 1;", cat_setting_level_id);
                returnvalue = QueryContext<CATQuestionDto>(sql).FirstOrDefault();
            }
            return returnvalue;
        }
        /// <summary>
        /// OFFSET 1 returns the second active question by display_order, whatever has been
        /// answered. It returns null when the level has fewer than two.
        /// </summary>
        public CATQuestionDto select_first_question_next_of_level(int cat_setting_level_id)
        {
            CATQuestionDto returnvalue = new CATQuestionDto();
            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT cat_level_question.id as cat_level_question_id, cat_question_id, cat_setting_level_id FROM cat_level_question join cat_question ca on ca.id = cat_level_question.cat_question_id WHERE  ca.is_active=true and cat_setting_level_id = {0} ORDER BY display_order ASC OFFSET 1 LIMIT 1;", cat_setting_level_id);
                returnvalue = QueryContext<CATQuestionDto>(sql).FirstOrDefault();
            }
            return returnvalue;
        }
        /// <summary>
        /// Lists every level question of the level with no active or deleted filter. A non-positive
        /// id gives an empty list.
        /// </summary>
        public List<CATQuestionDto> Select_Question_For_Copy(int cat_setting_level_id)
        {
            var returnValue = new List<CATQuestionDto>();
            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT id as cat_level_question_id, cat_question_id, cat_setting_level_id FROM cat_level_question WHERE cat_setting_level_id = {0};", cat_setting_level_id);
                returnValue = QueryContext<CATQuestionDto>(sql).ToList();
            }
            return returnValue;
        }

        

        /// <summary>
        /// Picks at random across all levels belonging to the setting, skipping questions already
        /// answered under cat_answer_id. The same floor(random() * count) offset is used, with no
        /// active or deleted checks.
        /// </summary>
        public CATQuestionDto Pick_a_RANDOM_Question_from_all_Level(int cat_setting_id, int cat_answer_id)
        {
            CATQuestionDto returnvalue = new CATQuestionDto();
            if (cat_setting_id > 0)
            {
                string sql = String.Format(@"SELECT id as cat_level_question_id, cat_question_id, cat_setting_level_id FROM cat_level_question WHERE cat_setting_level_id IN(SELECT id FROM cat_setting_level WHERE cat_setting_id = {0}) AND id NOT IN (SELECT cat_level_question_id FROM cat_answer_details WHERE cat_answer_id = {1}) OFFSET floor(random() * (SELECT COUNT(*) FROM cat_level_question WHERE cat_setting_level_id IN (SELECT id FROM cat_setting_level WHERE cat_setting_id = {0}) AND id NOT IN (SELECT cat_level_question_id FROM cat_answer_details WHERE cat_answer_id = {1}) )) LIMIT 1;", cat_setting_id, cat_answer_id);
                returnvalue = QueryContext<CATQuestionDto>(sql).FirstOrDefault();
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns the lowest display_order row of the level, with no check on the question being
        /// active.
        /// </summary>
        public CATQuestionDto Pick_FIRST_Question_based_on_Question_Ordering_Level_Question(int cat_setting_level_id)
        {
            CATQuestionDto returnvalue = new CATQuestionDto();

            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT id as cat_level_question_id, cat_question_id, cat_setting_level_id FROM cat_level_question WHERE cat_setting_level_id = {0} ORDER BY display_order LIMIT 1;", cat_setting_level_id);
                returnvalue = QueryContext<CATQuestionDto>(sql).FirstOrDefault();
            }
            return returnvalue;
        }

        /// <summary>
        /// The next question is the lowest display_order among active ones not yet answered. With
        /// orders 1, 2 and 3 and order 1 answered, the order 2 question is returned.
        /// </summary>
        public CATQuestionDto Pick_NEXT_Question_based_on_Question_Ordering_Level_Question(int cat_setting_level_id, int cat_answer_id)
        {
            CATQuestionDto returnvalue = new CATQuestionDto();

            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT 
	                                            cat_level_question.id as cat_level_question_id, 
	                                            cat_question_id, 
	                                            cat_setting_level_id 
                                            FROM cat_level_question join cat_question ca on ca.id = cat_level_question.cat_question_id WHERE ca.is_active=true
                                            and cat_setting_level_id = {0} AND cat_level_question.id NOT IN (SELECT 
						                                                                               cat_level_question_id 
						                                                                               FROM cat_answer_details 
						                                                                               WHERE cat_answer_id = {1}) 
                                            ORDER BY display_order LIMIT 1;", cat_setting_level_id, cat_answer_id);
                returnvalue = QueryContext<CATQuestionDto>(sql).FirstOrDefault();

            }
            return returnvalue;
        }

        /// <summary>
        /// The LEFT JOIN keeps a question that has no attachment, with a null image. When there are
        /// several attachments, sorting by last_update descending with LIMIT 1 returns the newest
        /// one. An inactive or missing question gives null.
        /// </summary>
        public CATQuestionDto Get_CatQuestionDetailByQuestionId(int question_id)
        {
            CATQuestionDto returnValue = new CATQuestionDto();

            if (question_id > 0)
            {
                string sql = String.Format(@"select cq.id as cat_question_id,que_description as cat_question_title, que_type as cat_question_type, que_hint_text as cat_question_hint, ca.file_data as image ,cq.reference_code,cq.que_comment
                from  cat_question cq LEFT join CAT_question_attachment ca 
                on ca.cat_id = cq.id where cq.id={0} and cq.is_active = true order by ca.last_update desc limit 1", question_id);
                returnValue = QueryContext<CATQuestionDto>(sql).FirstOrDefault();
            }
            return returnValue;
        }

        /// <summary>
        /// A positive cat_level_question_id takes precedence and reads points stored per level
        /// choice. Otherwise the library question id is used, and default_point is exposed as
        /// point. Every row starts with is_checked false.
        /// </summary>
        public List<CATQuestionChoicesDto> Get_CatQuestionChoicesQuestionId(int cat_level_question_id, int cat_question_add_library_question_id,bool is_reference_max_points,int reference_max_points,int weight)
        {
            var returnValue = new List<CATQuestionChoicesDto>();
            string sql = string.Empty;
            if (cat_level_question_id > 0)
            {
                // The question's is_randomize flag decides whether the choices come back shuffled
                // by ORDER BY random().
                if(GetRandomizeOption(cat_level_question_id))
                {
                    sql = String.Format(@"SELECT 
                                                cqc.correct_flag, 
                                                clqc.id as cat_level_question_choice_id, 
                                                clqc.point, 
                                                cqc.choice_id as choice_id, 
                                                cqc.description as choice_title, 
                                                false as is_checked 
                                        FROM cat_level_question_choice clqc
                                        INNER JOIN cat_question_choice cqc
                                        ON cqc.choice_id = clqc.cat_question_choice_id
                                        WHERE cat_level_question_id={0} ORDER BY random ( )  ", cat_level_question_id);
                }
                else
                {
                    sql = String.Format(@"SELECT 
                                                cqc.correct_flag, 
                                                clqc.id as cat_level_question_choice_id, 
                                                clqc.point, 
                                                cqc.choice_id as choice_id, 
                                                cqc.description as choice_title, 
                                                false as is_checked 
                                        FROM cat_level_question_choice clqc
                                        INNER JOIN cat_question_choice cqc
                                        ON cqc.choice_id = clqc.cat_question_choice_id
                                        WHERE cat_level_question_id={0} ", cat_level_question_id);
                }
                
            }
            else if (cat_question_add_library_question_id > 0)
            {
                if (GetLibraryRandomizeOption(cat_question_add_library_question_id))
                {
                    sql = String.Format(@"SELECT 
	                                        cqc.correct_flag, 
	                                        choice_id AS cat_question_choice_id, 
	                                        cqc.default_point AS point, 
	                                        cqc.choice_id AS choice_id, 
	                                        cqc.description AS choice_title, 
	                                        false as is_checked 
                                        FROM cat_question_choice cqc
                                        INNER JOIN cat_question_add_library cqalq
                                        ON cqalq.cat_que_id = cqc.question_id
                                        WHERE cqalq.id = {0} ORDER BY random ( )  ;", cat_question_add_library_question_id);
                }
                else
                {
                    sql = String.Format(@"SELECT 
	                                        cqc.correct_flag, 
	                                        choice_id AS cat_question_choice_id, 
	                                        cqc.default_point AS point, 
	                                        cqc.choice_id AS choice_id, 
	                                        cqc.description AS choice_title, 
	                                        false as is_checked 
                                        FROM cat_question_choice cqc
                                        INNER JOIN cat_question_add_library cqalq
                                        ON cqalq.cat_que_id = cqc.question_id
                                        WHERE cqalq.id = {0} ;", cat_question_add_library_question_id);
                }
          
                
            }
            returnValue = QueryContext<CATQuestionChoicesDto>(sql).ToList();
            // When is_reference_max_points is set, every choice gets the same value. For example,
            // choices with points 0, 1 and 2 and a reference_max_points of 5 all become 5.
            if(returnValue != null && returnValue.Count > 0 && is_reference_max_points)
            {
                foreach(CATQuestionChoicesDto data in returnValue)
                {
                    data.point = reference_max_points;
                }
            }
            
            return returnValue;
        }

        #region "FOR SIMULATION"
        /// <summary>
        /// Delegates the pick to the database function cat_sim_get_first_question. String.Format
        /// writes the bool as True or False, which PostgreSQL reads as boolean keywords. A
        /// non-positive level id returns an empty dto.
        /// </summary>
        public CATQuestionPointDTO select_first_question_for_simulation(bool is_entire_library,int cat_setting_level_id,int library_id)
        {
            CATQuestionPointDTO returnvalue = new CATQuestionPointDTO();
            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT * FROM cat_sim_get_first_question({0}, {1}, {2});", is_entire_library, cat_setting_level_id, library_id);
                returnvalue = QueryContext<CATQuestionPointDTO>(sql).FirstOrDefault();
            }
            return returnvalue;
        }

        public CATQuestionPointDTO select_first_question_of_a_level_for_simulation(bool is_entire_library, int cat_setting_level_id, int library_id)
        {
            CATQuestionPointDTO returnvalue = new CATQuestionPointDTO();
            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT * FROM cat_sim_get_first_question_first_of_level({0}, {1}, {2});", is_entire_library, cat_setting_level_id, library_id);
                returnvalue = QueryContext<CATQuestionPointDTO>(sql).FirstOrDefault();
            }
            return returnvalue;
        }
        public CATQuestionPointDTO select_next_question_of_a_level_for_simulation(bool is_entire_library, int cat_setting_level_id,int library_id)
        {
            CATQuestionPointDTO returnvalue = new CATQuestionPointDTO();
            if (cat_setting_level_id > 0)
            {
                string sql = @"SELECT * FROM cat_sim_get_first_question_next_of_level(@is_entire_library, @cat_setting_level_id, @library_id);";
                // Unlike its neighbours, this method passes the values to Dapper as parameters on
                // context.conn instead of formatting them into the text.
                returnvalue = context.conn.Query<CATQuestionPointDTO>(sql, new { is_entire_library, cat_setting_level_id, library_id }).FirstOrDefault();
            }
            return returnvalue;
        }

        public CATQuestionPointDTO Pick_a_RANDOM_Question_from_a_level_for_simulation(bool is_entire_library, int cat_setting_level_id, int library_id, List<int> cat_answer_ids)
        {
            CATQuestionPointDTO returnvalue = new CATQuestionPointDTO();
            if (cat_setting_level_id > 0)
            {
                // The answer ids are joined into one quoted text argument. For example, [4, 7, 9]
                // becomes '4,7,9', and an empty list becomes ''.
                string sql = String.Format(@"SELECT * FROM cat_sim_get_random_question_from_a_level({0}, {1}, {2}, '{3}');", is_entire_library, cat_setting_level_id, library_id, string.Join(",", cat_answer_ids));
                returnvalue = QueryContext<CATQuestionPointDTO>(sql).FirstOrDefault();
            }
            return returnvalue;
        }
        
        /// <summary>
        /// Takes no library arguments and only the setting id and the answered ids. A non-positive
        /// setting id returns an empty dto.
        /// </summary>
        public CATQuestionPointDTO Pick_a_RANDOM_Question_from_all_Level_for_simulation(int cat_setting_id,List<int> cat_answer_ids)
        {
            CATQuestionPointDTO returnvalue = new CATQuestionPointDTO();
            if (cat_setting_id > 0)
            {
                string sql = String.Format(@"SELECT * FROM cat_sim_pick_a_random_question_from_all_level({0}, '{1}');", cat_setting_id, string.Join(",", cat_answer_ids));
                returnvalue = QueryContext<CATQuestionPointDTO>(sql).FirstOrDefault();
            }
            return returnvalue;
        }

        public CATQuestionPointDTO Pick_FIRST_Question_based_on_Question_Ordering_Level_Question_for_simulation(bool is_entire_library, int cat_setting_level_id, int library_id)
        {
            CATQuestionPointDTO returnvalue = new CATQuestionPointDTO();

            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT * FROM cat_sim_pick_first_que_based_on_que_order({0}, {1}, {2});", is_entire_library, cat_setting_level_id, library_id);
                returnvalue = QueryContext<CATQuestionPointDTO>(sql).FirstOrDefault();
            }
            return returnvalue;
        }

        public CATQuestionPointDTO Pick_NEXT_Question_based_on_Question_Ordering_Level_Question_for_simulation(bool is_entire_library, int cat_setting_level_id, int library_id, List<int> cat_answer_ids)
        {
            CATQuestionPointDTO returnvalue = new CATQuestionPointDTO();

            if (cat_setting_level_id > 0)
            {
                string sql = String.Format(@"SELECT * FROM cat_sim_pick_next_que_based_on_que_order({0}, {1}, {2}, '{3}');", is_entire_library, cat_setting_level_id, library_id, string.Join(",", cat_answer_ids));
                returnvalue = QueryContext<CATQuestionPointDTO>(sql).FirstOrDefault();

            }
            return returnvalue;
        }

        #endregion

        /// <summary>
        /// The argument is matched against cat_level_question_id. The flag is reached through the
        /// level's choices back to cat_question, so a level question with no choices yields no row
        /// and the result is false.
        /// </summary>
        public Boolean GetRandomizeOption(int questionID)
        {
            CATQuestionDetail catSettingLevel = new CATQuestionDetail();
            bool is_randomize;
            string sql = String.Format(@"select distinct cq.is_randomize from cat_question  cq
                                            join cat_question_choice cqc ON cq.id = cqc.question_id
                                            join cat_level_question_choice caqc ON cqc.choice_id = caqc.cat_question_choice_id
                                            where caqc.cat_level_question_id = {0};", questionID);
            catSettingLevel = QueryContext<CATQuestionDetail>(sql).FirstOrDefault();
            if (catSettingLevel == null)
            {
                is_randomize = false;
            }
            else
            {
                is_randomize = catSettingLevel.is_randomize;
            }
            return is_randomize;
        }

        /// <summary>
        /// Finds the flag through the library link row. An unknown id gives false.
        /// </summary>
        private bool GetLibraryRandomizeOption(int libraryQuestionID)
        {
            string sql = String.Format(@"select cq.is_randomize from cat_question cq
                                            join cat_question_add_library cqalq ON cqalq.cat_que_id = cq.id
                                            where cqalq.id = {0};", libraryQuestionID);
            CATQuestionDetail detail = QueryContext<CATQuestionDetail>(sql).FirstOrDefault();
            return detail != null && detail.is_randomize;
        }


    }
}
