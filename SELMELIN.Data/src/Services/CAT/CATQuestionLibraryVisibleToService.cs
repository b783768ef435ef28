/*
 * Maintains which questions belong to a library and in what order. UpsertQuestionsToLibrary
 * renumbers the incoming list to a gapless 1..n display order and then writes each entry through
 * UpsertquestionGroup. UpsertquestionGroup wraps the repository call and turns any failure into a
 * logged null result. UpdateCATLibraryQuestionOrder swaps one entry with its neighbour in the
 * library's list and writes both new positions, and DeleteCATLibraryQuestion removes entries one
 * id at a time. Every method goes through the single repository held by the instance, so the
 * constructor chosen decides which connection is used.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SELMELIN.Data.Services.CAT
{
    public class CATQuestionLibraryVisibleToService
    {
        #region Private Properites
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private CATQuestionLibraryVisibleToRepository questionlibraryaddRepo { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// The four-argument form also builds a NotificationService over the second connection; the
        /// two-argument form leaves it unset.
        /// </summary>
        public CATQuestionLibraryVisibleToService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            questionlibraryaddRepo = new CATQuestionLibraryVisibleToRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATQuestionLibraryVisibleToService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            questionlibraryaddRepo = new CATQuestionLibraryVisibleToRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repository as is and leaves both connection strings unset.
        /// </summary>
        public CATQuestionLibraryVisibleToService(CATQuestionLibraryVisibleToRepository questionlibraryaddRepo)
        {
            this.questionlibraryaddRepo = questionlibraryaddRepo;
        }
        public List<CATQuestionLibraryVisibleTo> UpsertQuestionsToLibrary(List<CATQuestionLibraryVisibleTo> list, int library_id, int personID, int companyID)
        {
            List<CATQuestionLibraryVisibleTo> jsonData = new List<CATQuestionLibraryVisibleTo>();
            // Entries with no order go after the numbered ones. The count is taken again on each
            // pass, so [3,0,1,0] becomes [3,3,1,4].
            foreach (CATQuestionLibraryVisibleTo question in list)
            {
                if (question.display_order == 0)
                {
                    question.display_order = (list.Where(x => x.display_order > 0).Count()) + 1;
                }
            }
            var order = 1;
            // OrderBy is stable, so ties keep their list order: [3,3,1,4] is rewritten as 2,3,1,4,
            // leaving the list numbered 1..n with no gaps or repeats.
            foreach (CATQuestionLibraryVisibleTo que in list.OrderBy(x => x.display_order))
            {
                que.display_order = order;
                order++;
            }

            // cat_question_add_library_id is the row key sent to the repository and question.id is
            // the question it points at. A failed write yields null, which this loop ignores, so
            // the remaining entries are still written.
            foreach (CATQuestionLibraryVisibleTo question in list)
            {
                var data = new CATQuestionLibraryVisibleToDetail
                {
                    id = question.cat_question_add_library_id,
                    cat_que_id = question.id,
                    library_id = library_id,
                    display_order = question.display_order,
                };

                UpsertquestionGroup(data, personID, companyID);
            }


            return jsonData;
        }
        /// <summary>
        /// Returns the row from the repository, or null after logging if the repository throws.
        /// </summary>
        public POCOs.CAT.CATQuestionLibraryVisibleToDetail UpsertquestionGroup(POCOs.CAT.CATQuestionLibraryVisibleToDetail data, int personID, int companyID)
        {
            try
            {
                return questionlibraryaddRepo.UpsertQuestionToLibrary(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:questionGroupService:UpsertquestionGroup", "Company ID |" + companyID);
                return null;
            }
        }

        public bool UpdateCATLibraryQuestionOrder(int id, string movement)
        {
            try
            {

                // The row is read only to learn its library_id. An unknown id leaves library null,
                // the next line throws, and the method returns false.
                var  library = questionlibraryaddRepo.GetData("id = " + id,null).FirstOrDefault();
                CATQuestionLibraryVisibleToDetail question = new CATQuestionLibraryVisibleToDetail();
                CATQuestionLibraryVisibleToDetail fromquestion = new CATQuestionLibraryVisibleToDetail();

                List<CATQuestionLibraryVisibleToDetail> library_question = questionlibraryaddRepo.GetAll(library.library_id);
                    question = library_question.Where(x => x.id == id).FirstOrDefault();

                   // Positions in the list from GetAll become the stored orders. Moving the entry
                   // at index 2 UP swaps it with index 1, so it is written as order 2 and its
                   // neighbour as order 3.
                   var fromIndex = library_question.IndexOf(question);  
                var toIndex =0;

                if (movement == "UP")
                {
                    // Moving the first entry UP or the last DOWN indexes outside the list; the
                    // exception is logged, false is returned, and nothing is written.
                    fromquestion = library_question[fromIndex - 1];
                     toIndex = fromIndex - 1;
                }  
                else if(movement == "DOWN")
                {
                    fromquestion = library_question[fromIndex+ 1];
                    toIndex = fromIndex+1;
                }


                // These are two separate writes, so if the second throws, the first is already
                // stored.
                questionlibraryaddRepo.UpdateCATLibraryQuestionOrder(question.id, toIndex + 1);
                questionlibraryaddRepo.UpdateCATLibraryQuestionOrder(fromquestion.id, fromIndex + 1);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATQuestionLibraryVisibleToService:UpdateCATLibraryQuestionOrder", "CAT Library Question ID |" + id);
                return false;
            }
        }

        public void DeleteCATLibraryQuestion(List<int> deleted_ids)
        {
            // With no try here, a repository exception stops the loop and reaches the caller, and
            // earlier ids stay deleted.
            foreach (int id in deleted_ids)
            {
                questionlibraryaddRepo.DeletDeleteCATLibraryQuestion(id);
            }
          
        }
        #endregion
    }
}
