/*
 * Manages the questions assigned to a CAT setting level and the per-level points of their choices,
 * handing storage to three repositories. The batch upsert renumbers display orders to 1..n, saves
 * each row, and for each newly created row copies the question's choices, with their default
 * points, into level-question choices. Search builds a SQL filter fragment and an ORDER BY clause
 * as text and passes both as quoted arguments to the database function cat_search_question.
 * Reordering either swaps one row with its neighbour or rewrites positions 1..n for a whole level.
 * Most methods log exceptions through ErrorHandler and return null or false; the delete methods
 * and the choice copying in the batch upsert let exceptions propagate.
 */
using SynoTo.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.CAT
{
    public class CATLevelQuestionService
    {
        #region Properties
        private string dbconnstr { get; set; }

        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        private CATLevelQuestionRepository catLevelQuestionRepo { get; set; }

        private CATQuestionChoiceRepository catQuestionChoiceRepo { get; set; }

        private CATLevelQuestionChoiceRepository catLevelQuestionChoiceRepo { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Builds all three repositories from the main connection string and provider, and a
        /// NotificationService from the separate files connection.
        /// </summary>
        public CATLevelQuestionService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            catLevelQuestionRepo = new CATLevelQuestionRepository(dbconnstr, dbprovider, "id");
            catQuestionChoiceRepo = new CATQuestionChoiceRepository(dbconnstr, dbprovider, "choice_id");
            catLevelQuestionChoiceRepo = new CATLevelQuestionChoiceRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATLevelQuestionService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            catLevelQuestionRepo = new CATLevelQuestionRepository(dbconnstr, dbprovider, "id");
            catQuestionChoiceRepo = new CATQuestionChoiceRepository(dbconnstr, dbprovider, "choice_id");
            catLevelQuestionChoiceRepo = new CATLevelQuestionChoiceRepository(dbconnstr, dbprovider, "id");

        }

        /// <summary>
        /// Takes ready-made repositories instead of building them from connection strings.
        /// </summary>
        public CATLevelQuestionService(CATLevelQuestionRepository catLevelQuestionRepo,
            CATLevelQuestionChoiceRepository catLevelQuestionChoiceRepo,
            CATQuestionChoiceRepository catQuestionChoiceRepo)
        {
            this.catLevelQuestionRepo = catLevelQuestionRepo;
            this.catQuestionChoiceRepo = catQuestionChoiceRepo;
            this.catLevelQuestionChoiceRepo = catLevelQuestionChoiceRepo;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Mutates the display_order of the caller's objects in place before saving, so after the
        /// call they hold the positions that were written.
        /// </summary>
        public List<CATLevelQuestionDetail> UpsertCATSettingLevelQuestion(List<CATLevelQuestionDetail> list, int personID, int companyID)
        {
            List<CATLevelQuestionDetail> AllNewList = new List<CATLevelQuestionDetail>();
            // For an empty list DefaultIfEmpty makes this 1, the loops do nothing and an empty
            // list is returned.
            var iUnorderedOrder = list.Select(x => x.display_order).DefaultIfEmpty(0).Max() + 1;
            foreach (CATLevelQuestionDetail oCATLevelQuestionDetail in list)
            {
                // Every unordered row gets the same value, the highest existing order plus one. For
                // example, with orders 1, 2, 5 and two zeros, both zeros become 6. The renumbering
                // below then resolves ties in list order, because OrderBy is a stable sort.
                if (oCATLevelQuestionDetail.display_order == 0)
                {
                    oCATLevelQuestionDetail.display_order = iUnorderedOrder;
                }
            }

            int iCounter = 1;

            // Positions are rewritten as consecutive numbers from 1 in sorted order, so gaps
            // disappear: orders 2, 5, 6, 6 become 1, 2, 3, 4.
            foreach (CATLevelQuestionDetail oCATLevelQuestionDetail in list.OrderBy(x => x.display_order))
            {
                oCATLevelQuestionDetail.display_order = iCounter;
                iCounter = iCounter + 1;
            }

            foreach (CATLevelQuestionDetail oCATLevelQuestionDetail in list)
            {
                // Newness is read from the input id before the upsert, and the choice links below
                // use the id of the returned row.
                Boolean IsNew = oCATLevelQuestionDetail.id == 0 ? true : false;
                CATLevelQuestionDetail _catLevelQuestionDetail = UpsertCATLevelQuestion(oCATLevelQuestionDetail, personID, companyID);
                // Only rows that were created and saved without error get choice links; existing
                // rows keep whatever choices they already have.
                if (_catLevelQuestionDetail != null && IsNew == true)
                {
                    List<CATQuestionChoice> AllCATChoices = catQuestionChoiceRepo.Get_CAT_QuestionChoice(oCATLevelQuestionDetail.cat_question_id);

                    foreach (CATQuestionChoice oCATQuestionChoice in AllCATChoices)
                    {
                        CATLevelQuestionChoiceDetail oCATLevelQuestionChoiceDetail = new CATLevelQuestionChoiceDetail();
                        oCATLevelQuestionChoiceDetail.cat_level_question_id = _catLevelQuestionDetail.id;
                        // A missing choice_id or default_point is stored as 0.
                        oCATLevelQuestionChoiceDetail.cat_question_choice_id = oCATQuestionChoice.choice_id.HasValue ? oCATQuestionChoice.choice_id.Value : 0;
                        oCATLevelQuestionChoiceDetail.point = oCATQuestionChoice.default_point.HasValue ? oCATQuestionChoice.default_point.Value : 0;
                        catLevelQuestionChoiceRepo.UpsertCATLevelQuestionChoice(oCATLevelQuestionChoiceDetail, personID, companyID);
                    }
                }
                // A failed upsert adds null here, so the result always has one entry per input
                // row, in input order.
                AllNewList.Add(_catLevelQuestionDetail);
            }
            return AllNewList;
        }

        /// <summary>
        /// Any repository exception is logged with the company id and turned into a null result,
        /// which the batch upsert uses to skip copying choices.
        /// </summary>
        public CATLevelQuestionDetail UpsertCATLevelQuestion(CATLevelQuestionDetail data, int personID, int companyID)
        {
            try
            {
                return catLevelQuestionRepo.UpsertCATLevelQuestion(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelQuestionService:UpsertCATLevelQuestion", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns an anonymous object whose iTotalDisplayRecords is the number of rows actually
        /// returned, or null if anything throws.
        /// </summary>
        public object SearchCATLevelQuestion(CATLevelQuestionSearch searchFilter, int companyID)
        {
            try
            {
                string countResultsQuery = "";

                // question_description, code, reference_code and sort_by must be non-null, because
                // ToLower on null throws and the whole search then returns null.
                if (!string.IsNullOrEmpty(searchFilter.question_description.ToLower().Trim()))
                {
                    // The LIKE literal uses doubled quotes because the fragment is itself passed
                    // inside a single-quoted argument, so each quote level is written twice.
                    countResultsQuery = countResultsQuery + " AND LOWER(cq.que_description) LIKE ''%" + EscapeLiteral(searchFilter.question_description.ToLower().Trim()) + "%''";
                }

                if (!string.IsNullOrEmpty(searchFilter.code.ToLower().Trim()))
                {
                    countResultsQuery = countResultsQuery + " AND LOWER(cq.code) LIKE ''%" + EscapeLiteral(searchFilter.code.ToLower().Trim()) + "%''";
                }

                if (!string.IsNullOrEmpty(searchFilter.reference_code.ToLower().Trim()))
                {
                    countResultsQuery = countResultsQuery + " AND LOWER(cq.reference_code) LIKE ''%" + EscapeLiteral(searchFilter.reference_code.ToLower().Trim()) + "%''";
                }

                if (searchFilter.difficulty_level != 0)
                {
                    countResultsQuery = countResultsQuery + " AND cq.difficulty_level = " + searchFilter.difficulty_level;
                }

                if (searchFilter.question_type != 0)
                {
                    countResultsQuery = countResultsQuery + " AND cq.que_type = " + searchFilter.question_type;
                }

                if (searchFilter.library != 0)
                {
                    countResultsQuery = countResultsQuery + " AND cqad.library_id = " + searchFilter.library;
                }

                if (searchFilter.question_group_a != 0)
                {
                    countResultsQuery = countResultsQuery + " AND cq.que_group_a = " + searchFilter.question_group_a;
                }

                if (searchFilter.question_group_b != 0)
                {
                    countResultsQuery = countResultsQuery + " AND cq.que_group_b = " + searchFilter.question_group_b;
                }

                if (searchFilter.question_group_c != 0)
                {
                    countResultsQuery = countResultsQuery + " AND cq.que_group_c = " + searchFilter.question_group_c;
                }

                // Only status 1 adds a condition; any other value leaves the csq row optional.
                if (searchFilter.status == 1)
                {
                    countResultsQuery = countResultsQuery + " AND csq IS NOT NULL";
                }

                // assign 1 keeps questions not yet used in any level of the same setting as
                // cat_setting_level_id, any other non-zero value keeps only questions already used
                // there; deleted level questions are ignored in both cases.
                if (searchFilter.assign != 0)
                {
                    if (searchFilter.assign == 1)
                    {
                        countResultsQuery = countResultsQuery + " AND cq.id not in (select distinct(cat_question_id) FROM cat_level_question LEFT JOIN cat_setting_level ON cat_setting_level. ID = cat_level_question.cat_setting_level_id WHERE  cat_setting_level.cat_setting_id =(SELECT cat_setting_id FROM cat_setting_level	WHERE ID = " + searchFilter.cat_setting_level_id + ") and cat_level_question.is_deleted=false)";
                    }
                    else
                    {
                        countResultsQuery = countResultsQuery + " AND cq.id in (select distinct(cat_question_id) FROM cat_level_question LEFT JOIN cat_setting_level ON cat_setting_level. ID = cat_level_question.cat_setting_level_id WHERE  cat_setting_level.cat_setting_id =(SELECT cat_setting_id FROM cat_setting_level	WHERE ID = " + searchFilter.cat_setting_level_id + ") and cat_level_question.is_deleted=false)";
                    }
                }

                countResultsQuery = countResultsQuery + " AND cq.is_active = true";

                countResultsQuery = countResultsQuery + " AND cq.is_deleted = false";

                // Questions without any row in cat_question_choice are always excluded.
                countResultsQuery = countResultsQuery + " AND (SELECT COUNT(*) FROM cat_question_choice WHERE question_id = cq.id) > 0";

                // Only letters, digits and underscores are kept, so "que code" becomes "quecode".
                string sortColumn = new string(searchFilter.sort_by.Where(ch => char.IsLetterOrDigit(ch) || ch == '_').ToArray());
                // Anything other than "desc" in any letter case, including null, sorts ascending.
                string sortOrder = string.Equals(Convert.ToString(searchFilter.order).Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";

                string orderByQ = "";
                // The check uses the raw sort_by, lower-cased, and picks the csq alias for
                // display_order and the cq alias for every other column.
                if (searchFilter.sort_by.ToLower() == "display_order")
                {
                    orderByQ = " ORDER BY csq." + sortColumn + " " + sortOrder;
                }
                else
                {
                    orderByQ = " ORDER BY cq." + sortColumn + " " + sortOrder;
                }

                string CountQuery = "";
                // For company 12 and level 4 the argument list reads 12,4,' AND ... AND
                // cq.is_deleted = false ...',' ORDER BY cq.code asc'.
                CountQuery = CountQuery + companyID.ToString() + "," + searchFilter.cat_setting_level_id;
                CountQuery = CountQuery + ",'" + countResultsQuery + "','" + orderByQ + "'";

                var lstCompanyRegion = catLevelQuestionRepo.QueryContext<DTOLevlQuestionDTO>("select * from cat_search_question(" + CountQuery + ")").ToList();

                return new
                {
                    iTotalDisplayRecords = lstCompanyRegion.Count,
                    aaData = lstCompanyRegion
                };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelQuestionService:SearchQuestions", "Filters" + searchFilter);
                return null;
            }
        }

        /// <summary>
        /// Each quote becomes four so that it survives both quoted levels: O'Neil is sent as
        /// O''''Neil, which becomes O''Neil inside the fragment and matches O'Neil in the LIKE
        /// pattern.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value.Replace("'", "''''");
        }

        /// <summary>
        /// Calls the repository once per id, with no exception handling, so a failure stops the
        /// loop and propagates to the caller.
        /// </summary>
        public void DeleteCATLevelQuestion(List<int> deleted_ids)
        {
            foreach (int ids in deleted_ids)
            {
                catLevelQuestionRepo.DeletDeleteCATLevelQuestion(ids);
            }
        }

        public void DeleteCATLevelQuestions(int cat_level_id)
        {
            catLevelQuestionRepo.DeleteCATLevelQuestions(cat_level_id);
        }

        public Boolean UpdateScoringMethod(int id)
        {
            try
            {
                return catLevelQuestionRepo.UpdateScoringMethod(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelQuestionService:UpdateScoringMethod", "CAT Level Question Id" + id);
                return false;
            }
        }

        /// <summary>
        /// Finds the row's level, loads all questions of that level and swaps the row with its
        /// neighbour by writing 1-based positions taken from the list index, not from the stored
        /// display_order values.
        /// </summary>
        public Boolean UpdateCATSettingLevelQuestionOrder(int id, string movement)
        {
            try
            {
                CATLevelQuestion _OldCATLevelQuestion = catLevelQuestionRepo.GetData(String.Concat("id = ", id), null).FirstOrDefault();
                CATLevelQuestionDetail _OldCATLevelQuestionDetail = new CATLevelQuestionDetail();
                CATLevelQuestionDetail _NewCATLevelQuestionDetail = new CATLevelQuestionDetail();
                List<CATLevelQuestionDetail> lstAllCATLevelQuestions = catLevelQuestionRepo.GetAll(_OldCATLevelQuestion.cat_setting_level_id);
                _OldCATLevelQuestionDetail = lstAllCATLevelQuestions.Where(x => x.id == id).FirstOrDefault();
                int iOldIndex = lstAllCATLevelQuestions.IndexOf(_OldCATLevelQuestionDetail);
                int iNewIndex = 0;
                // Moving the first row UP or the last row DOWN indexes outside the list; the
                // exception is caught and false is returned.
                if (movement == "UP")
                {
                    _NewCATLevelQuestionDetail = lstAllCATLevelQuestions[(iOldIndex - 1)];
                    iNewIndex = iOldIndex - 1;
                }
                else if (movement == "DOWN")
                {
                    _NewCATLevelQuestionDetail = lstAllCATLevelQuestions[iOldIndex + 1];
                    iNewIndex = iOldIndex + 1;
                }
                // For a row at index 2 moving UP, it gets position 2 and the neighbour at index 1
                // gets position 3.
                catLevelQuestionRepo.UpdateCATSettingLevelQuestionOrder(_OldCATLevelQuestionDetail.id, iNewIndex + 1);
                catLevelQuestionRepo.UpdateCATSettingLevelQuestionOrder(_NewCATLevelQuestionDetail.id, iOldIndex + 1);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelQuestionService:UpdateCATSettingLevelQuestionOrder", "Cat Setting Level Question ID |" + id);
                return false;
            }

        }

        /// <summary>
        /// The id is a setting level id, the same value that the swap method passes to GetAll, and
        /// every question of that level gets position 1..n in the order GetAll returns; an id of 0
        /// does nothing.
        /// </summary>
        public Boolean ReOrderCATSettingLevelQuestion(int id)
        {
            try
            {
                if (id != 0)
                {
                    List<CATLevelQuestionDetail> lstAllCATLevelQuestions = catLevelQuestionRepo.GetAll(id);
                    if (lstAllCATLevelQuestions != null && lstAllCATLevelQuestions.Count > 0)
                    {
                        for (int counter = 0; counter < lstAllCATLevelQuestions.Count; counter++)
                        {
                            CATLevelQuestionDetail oCATLevelQuestionDetail = lstAllCATLevelQuestions[counter];
                            int iOldIndex = counter + 1;
                            catLevelQuestionRepo.UpdateCATSettingLevelQuestionOrder(oCATLevelQuestionDetail.id, iOldIndex);
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelQuestionService:ReOrderCATSettingLevelQuestion", "Cat Setting Level Question ID |" + id);
                return false;
            }

        }
        #endregion
    }

}
