/*
 * Keeps computer-assisted-test questions in two places: a live question repository and a set of
 * temporary staging repositories for questions, the libraries that may see them, and their
 * choices. Most public methods hand one call to a repository, log any exception through
 * ErrorHandler and return null, 0 or false. AddQuestionChoice compares the choice ids a client
 * sends with the choices already stored and writes each one as a removal, update or insert record.
 * ImportQuestions reads an Excel workbook with C1XLBook and checks the header and each looked-up
 * column, stopping at the first invalid value. It then stages each data row as a question, an
 * optional library link and up to five choices. The two search methods add company and deletion
 * filters to the caller's paging query and return one page plus counts.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Web;
using SELMELIN.Data.Repositories.Classes.CAT;
using SynoTo.Data;
using Newtonsoft.Json.Linq;
using SELMELIN.POCOs.CAT;
using C1.C1Excel;
using System.Text;
using Newtonsoft.Json;
using SELMELIN.POCOs;
using Binarytree.Data.Extenders;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Services.CAT
{
    public class Temp_QuestionService
    {
       
        /// <summary>
        /// Connection string and provider given to every repository the string constructors build;
        /// the repository-injecting constructor leaves both null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor creates this service; the other two constructors
        /// leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private CATQuestionRepository questionRepo { get; set; }
        private CATQuestionLibraryVisibleToRepository quelibraryrpo { get; set; }
        private Temp_CATQuestionRepository temp_catQuestionRepo { get; set; }
        private Temp_CATQuestionLibraryVisibleToRepository temp_catquestionlibraryvisibletouser { get; set; }
        private Temp_CATQuestionChoiceRepository temp_questionchoicerepo { get; set; }
        /// <summary>
        /// Every deserialization in AddQuestionChoice passes this converter, so date strings in the
        /// request are read and written as day/month/year without leading zeros ("d/M/yyyy").
        /// </summary>
        Newtonsoft.Json.Converters.IsoDateTimeConverter DateOnlyConvert = new Newtonsoft.Json.Converters.IsoDateTimeConverter
        {
            DateTimeFormat = "d/M/yyyy",
        };
        /// <summary>
        /// Builds every repository on the main connection, each with the literal "id" as its third
        /// argument; the separate files connection and provider go only to the NotificationService.
        /// </summary>
        public Temp_QuestionService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            questionRepo = new CATQuestionRepository(dbconnstr, dbprovider, "id");
            quelibraryrpo = new CATQuestionLibraryVisibleToRepository(dbconnstr, dbprovider, "id");
            temp_catQuestionRepo = new Temp_CATQuestionRepository(dbconnstr, dbprovider, "id");
            temp_catquestionlibraryvisibletouser = new Temp_CATQuestionLibraryVisibleToRepository(dbconnstr, dbprovider, "id");
            temp_questionchoicerepo = new Temp_CATQuestionChoiceRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Builds the same five repositories as the four-argument constructor but no
        /// NotificationService, so notificationsSrv stays null.
        /// </summary>
        public Temp_QuestionService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            questionRepo = new CATQuestionRepository(dbconnstr, dbprovider, "id");
            quelibraryrpo = new CATQuestionLibraryVisibleToRepository(dbconnstr, dbprovider, "id");
            temp_catQuestionRepo = new Temp_CATQuestionRepository(dbconnstr, dbprovider, "id");
            temp_catquestionlibraryvisibletouser = new Temp_CATQuestionLibraryVisibleToRepository(dbconnstr, dbprovider, "id");
            temp_questionchoicerepo = new Temp_CATQuestionChoiceRepository(dbconnstr, dbprovider, "id");

        }


        /// <summary>
        /// Uses repositories the caller supplies, for example in tests; dbconnstr, dbprovider and
        /// notificationsSrv are not set and stay null.
        /// </summary>
        public Temp_QuestionService(CATQuestionRepository questionRepo, CATQuestionLibraryVisibleToRepository queLibraryRpo,Temp_CATQuestionRepository temp_catQuestionRepo,
                                    Temp_CATQuestionLibraryVisibleToRepository temp_catquestionlibraryvisibletouser, Temp_CATQuestionChoiceRepository temp_questionchoicerepo)
        {
            this.questionRepo = questionRepo;
            this.quelibraryrpo = queLibraryRpo;
            this.temp_catQuestionRepo = temp_catQuestionRepo;
            this.temp_catquestionlibraryvisibletouser = temp_catquestionlibraryvisibletouser;
            this.temp_questionchoicerepo = temp_questionchoicerepo;
        }

        /// <summary>
        /// The repository saves the question for the given person and company; any exception is
        /// logged with the company id and null is returned, so callers must treat null as failure.
        /// </summary>
        public CATQuestionDetail Upsertquestion(CATQuestionDetail data, int personID, int companyID)
        {
            try
            {
                return questionRepo.UpsertCATQuestion(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:Temp_QuestionService:Upsertquestion", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's count, or 0 after a logged exception, so a 0 result alone can't
        /// tell a failure from a delete that changed nothing.
        /// </summary>
        public int Deletequestion(int questionGroupId)
        {
            try
            {
                return questionRepo.DeleteCATQuestion(questionGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Temp_QuestionService:Deletequestion", "question Group ID : " + questionGroupId);
                return 0;
            }
        }
        /// <summary>
        /// Unlike its neighbours this wrapper has no try/catch, so a repository exception reaches
        /// the caller.
        /// </summary>
        public bool Check_Que_Choices(string description)
        {
            return temp_catQuestionRepo.Check_Que_Choices(description);
        }

        /// <summary>
        /// Expects an indexable dynamic collection with Count (such as a JSON array) whose elements
        /// each serialize to one Temp_CATQuestionChoice. Stored choices missing from the request
        /// are written with type 3, those in both with type 2, and request ids not yet stored with
        /// type 1. Example: stored ids {5, 6}, request ids {6, 9} gives 5 as type 3, 6 as type 2
        /// and 9 as type 1. Every record goes through temp_catQuestionRepo.AddQuestionChoice.
        /// </summary>
        public bool AddQuestionChoice(dynamic request)
        {
            try
            {
                // An empty request returns false at once and nothing is read or written.
                if (request.Count > 0)
                {
                    Temp_CATQuestionChoice question;
                    // Only the first element is read here: its question_id picks the set of stored
                    // choices the whole request is compared against, so every element is expected
                    // to share that question.
                    question = JsonConvert.DeserializeObject<Temp_CATQuestionChoice>(Convert.ToString(request[0]), DateOnlyConvert);

                    List<Temp_CATQuestionChoice> existingSuggestions = new List<Temp_CATQuestionChoice>();
                    // The company comes from CurrentProfile.LoginUser, not from a parameter, so a
                    // logged-in profile must exist or the call throws and ends in the catch below.
                    existingSuggestions = temp_catQuestionRepo.GetExistingQueChoice(CurrentProfile.LoginUser.company, question.question_id);
                    // When the repository returns null nothing is written, yet the method still
                    // reaches the "return true" below.
                    if (existingSuggestions != null)
                    {
                        List<Temp_CATQuestionChoice> newSuggestions = new List<Temp_CATQuestionChoice>();
                        // This list holds only choice ids; it is used just to compare against the
                        // stored ids, while the full field values are read from the request again
                        // later.
                        for (int i = 0; i < request.Count; i++)
                        {
                            var modul = JsonConvert.DeserializeObject<Temp_CATQuestionChoice>(Convert.ToString(request[i]), DateOnlyConvert);
                            newSuggestions.Add(new Temp_CATQuestionChoice
                            {
                                choice_id = modul.choice_id
                            });
                        }

                        // Rebuilds the list from the projected ids; the entries still carry
                        // nothing but choice_id.
                        var ids = newSuggestions.Select(x => x.choice_id).ToList();
                        newSuggestions = new List<Temp_CATQuestionChoice>();
                        foreach (int id in ids)
                        {
                            newSuggestions.Add(new Temp_CATQuestionChoice
                            {
                                choice_id = id
                            });
                        }
                        List<Temp_CATQuestionChoice> updateSuggestions;
                        List<Temp_CATQuestionChoice> insertSuggestions;
                        // Stored choices whose id is also in the request become updates; request
                        // ids with no stored match become inserts.
                        updateSuggestions = existingSuggestions.Where(ea => newSuggestions.Any(na => na.choice_id == ea.choice_id)).ToList();
                        insertSuggestions = newSuggestions.Where(na => !existingSuggestions.Any(ea => ea.choice_id == na.choice_id)).ToList();
                        // The stored record itself is resent with type 3, so its other fields stay
                        // as read from the repository.
                        foreach (var s in existingSuggestions.Where(ea => !newSuggestions.Any(na => na.choice_id == ea.choice_id)).ToList())
                        {
                            s.type = 3;
                            temp_catQuestionRepo.AddQuestionChoice(s);
                        }
                        //update
                        for (var i = 0; i < updateSuggestions.Count; i++)
                        {
                            var choice = new Temp_CATQuestionChoice();
                            // The request is deserialized again for each pair, so the work grows
                            // as stored matches times request size. The one choice object is
                            // refilled and written once for each request element whose id matches.
                            for (var j = 0; j < request.Count; j++)
                            {
                                var data = JsonConvert.DeserializeObject<Temp_CATQuestionChoice>(Convert.ToString(request[j]), DateOnlyConvert);
                                //update
                                if (data.choice_id == updateSuggestions[i].choice_id)
                                {
                                    choice.comment = data.comment;
                                    choice.correct_flag = data.correct_flag;
                                    choice.default_point = data.default_point;
                                    choice.description = data.description;
                                    choice.question_id = data.question_id;
                                    // Both the create and last-update stamps are set to now and to
                                    // the current person, even on an update record.
                                    choice.last_update = DateTime.Now;
                                    choice.last_user = CurrentProfile.LoginUser.person_id;
                                    choice.create_user = CurrentProfile.LoginUser.person_id;
                                    choice.create_date = DateTime.Now;
                                    choice.company_id = CurrentProfile.LoginUser.company;
                                    choice.type = 2;
                                    // The id comes from the stored match, which equals the request
                                    // element's id by the condition above.
                                    choice.choice_id = updateSuggestions[i].choice_id;
                                    choice.is_deleted = false;
                                    var response = temp_catQuestionRepo.AddQuestionChoice(choice);
                                }
                            }
                        }
                        //insert
                        insertSuggestions = insertSuggestions.DistinctBy(x => x.choice_id).ToList();
                        // After DistinctBy keeps one entry per id, an id sent twice, for example
                        // two new rows both carrying id 0, still matches both request elements in
                        // the inner loop and so is written twice.
                        for (var i = 0; i < insertSuggestions.Count; i++)
                        {
                            var choice = new Temp_CATQuestionChoice();
                            for (var j = 0; j < request.Count; j++)
                            {
                                var data = JsonConvert.DeserializeObject<Temp_CATQuestionChoice>(Convert.ToString(request[j]), DateOnlyConvert);
                                //insert
                                if (data.choice_id == insertSuggestions[i].choice_id)
                                {
                                    choice.comment = data.comment;
                                    choice.correct_flag = data.correct_flag;
                                    choice.default_point = data.default_point;
                                    choice.description = data.description;
                                    choice.question_id = data.question_id;
                                    choice.last_update = DateTime.Now;
                                    choice.last_user = CurrentProfile.LoginUser.person_id;
                                    choice.create_user = CurrentProfile.LoginUser.person_id;
                                    choice.create_date = DateTime.Now;
                                    choice.company_id = CurrentProfile.LoginUser.company;
                                    // Type 1 marks an insert; choice_id is not copied here, so the
                                    // new record keeps the default value of a fresh
                                    // Temp_CATQuestionChoice.
                                    choice.type = 1;
                                    choice.is_deleted = false;
                                    var response = temp_catQuestionRepo.AddQuestionChoice(choice);
                                }
                            }
                        }
                    }
                    // Reached whether or not stored choices were found; the return value reports
                    // only that the request had elements and nothing threw.
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Logs with an empty context string, so the log entry does not say which question
                // failed.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Temp_QuestionService:AddQuestionChoice", "");
                return false;
            }
        }
        //********* Get Question Group List Service Start **********//
        public List<POCOs.Generic_DropdownList> GetquestionGroupList(int company_id,int type)
        {
            // Passes the type value straight to the repository; null on any exception, with the
            // company id logged.
            try
            {
                return questionRepo.GetCATQuestionGroupList(company_id, type);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Temp_QuestionService:GetquestionGroupList", "Company ID : " + company_id);
                return null;
            }
        }
        //************* Get Question Group List Service End **************//

        //*************Get Library List Service Start ******************//
        public List<POCOs.Generic_DropdownList> GetLibraryList(int company_id)
        {
            try
            {
                // Dropdown entries for the company's libraries; null after a logged exception.
                return questionRepo.GetLibraryList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Temp_QuestionService:GetLibraryList", "Company ID : " + company_id);
                return null;
            }
        }
        //****************Get Library List Service End ******************//

        //*************Get Difficulty Level List Service Start ******************//
        public List<POCOs.Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            try
            {
                // Dropdown entries for the company's difficulty levels; null after a logged
                // exception.
                return questionRepo.GetDifficultyLevelList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Temp_QuestionService:GetDifficultyLevelList", "Company ID : " + company_id);
                return null;
            }
        }
        //*************Get Difficulty Level List Service End ******************//

        public List<CATQuestion> IsExist_List(string que_description,string Ref_Code)
        {
            try
            {
                // Builds a raw where-clause. Doubling single quotes keeps the description inside
                // its string literal, so "it's" becomes 'it''s'. A null description becomes an
                // empty string and matches only empty descriptions among non-deleted rows.
                string query2 = "que_description = '" + (que_description ?? string.Empty).Replace("'", "''") + "' and Is_Deleted = false ";
                return questionRepo.GetData(query2, null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GoogleReviewsService:IsExist_List", "");
                return null;
            }
        }

        public List<CATQuestion> IsExist_Code()
        {
            try
            {
                // Returns whatever the repository's Get_Code yields as a list, or null after a
                // logged exception.
                return questionRepo.Get_Code().ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GoogleReviewsService:IsExist_Code", "");
                return null;
            }
        }

        public List<CATQuestion> Get_CAT_QuestionChoice(int id)
        {
            try
            {
                // Passes the id through and materializes the result; null after a logged
                // exception.
                return questionRepo.Get_CAT_QuestionChoice(id).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GoogleReviewsService:Get_CAT_QuestionChoice", "");
                return null;
            }
        }

        public string UpdateCodeGenerationSetting_SeqNo(string questionGroupId)
        {
            try
            {
                // The id is passed on as a string; the repository's string result is returned as
                // is, or null after a logged exception.
                return questionRepo.UpdateCodeGenerationSetting_SeqNo(questionGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Temp_QuestionService:UpdateCodeGenerationSetting_SeqNo", "question Group ID : " + questionGroupId);
                return null;
            }
        }

        /// <summary>
        /// Maps a requested sort field to a column name for paging. Empty or null gives "id".
        /// Otherwise the text is kept only if it matches a public property of T ignoring case, and
        /// the caller's spelling is returned rather than the property's. Example: a field that
        /// names no property, such as "xyz", becomes "id".
        /// </summary>
        private static string OrderByColumn<T>(string sortField)
        {
            if (String.IsNullOrEmpty(sortField))
            {
                return "id";
            }
            bool known = typeof(T).GetProperties().Any(p => String.Equals(p.Name, sortField, StringComparison.OrdinalIgnoreCase));
            return known ? sortField : "id";
        }

        //********** Search Question Start ***********
        public dynamic Searchquestion(PagingQuery Paging, int companyID)
        {
            // Paging.filter belongs to the caller and is changed in place, so reusing one
            // PagingQuery for two calls adds the company and is_deleted filters twice.
            var param_filter = string.Empty;
            dynamic data;
            dynamic Obj_Param = new System.Dynamic.ExpandoObject();
            // After these two adds the filter list has at least two entries, so the filtered
            // branch below is the one this method takes.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            int totalCount;

            // Int32.Parse throws on a missing or non-numeric page index or size, and nothing here
            // catches it. An empty sort order or exactly "DESC" sorts descending; any other text,
            // including "desc", sorts ascending.
            SynoTo.Data.PagingParams<string> pagingParams = new SynoTo.Data.PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderByColumn<CATQuestion>(Paging.sortField) },
                orderByDesc = String.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC") ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                // Fills Obj_Param with parameter values and param_filter with the where-clause
                // text from the filter nodes; both go unchanged to the data and count queries so
                // the page and the total agree.
                CATFilterAndWhere.FiltersAndWhere(ref Obj_Param, ref param_filter, Paging);
                data = questionRepo.GetData(Obj_Param, param_filter, pagingParams: pagingParams);
                totalCount = questionRepo.GetTotalCount(Obj_Param, param_filter, pagingParams: pagingParams);
            }
            else
            {
                totalCount = questionRepo.GetTotalCount(null, pagingParams);
                data = questionRepo.GetData(null, pagingParams).ToList();
            }
            // TotalPages rounds up by integer division: totalCount 45 with pageSize 10 gives (45 +
            // 9) / 10 = 5, and totalCount 0 gives 0. A pageSize of 0 throws DivideByZeroException
            // here.
            return new
            {
                TotalPages = (totalCount + Int32.Parse(Paging.pageSize) - 1) / (Int32.Parse(Paging.pageSize)),
                totalCount,
                data
            };
        }
        //********** Search Question End ***********

        public CATQuestionDetail GetQuestion(int queid, int companyID)
        {
            try
            {
                // For queid 0 or less an empty CATQuestionDetail is returned rather than null;
                // null is returned only after an exception.
                var response = new CATQuestionDetail();

                if (queid > 0)
                {
                    response = questionRepo.GetQuestion(queid, companyID);
                    // Attaches the libraries that may see this question, read through the live
                    // visibility repository.
                    response.LibraryVisibleToUser = quelibraryrpo.GetExistingVisibleTo(companyID, queid);
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Temp_QuestionService:GetQuestion", "queid: " + queid);
                return null;
            }
        }

        public List<POCOs.Generic_DropdownList> GetQuestionList(int company_id)
        {
            try
            {
                // Dropdown entries for the company's questions; null after a logged exception.
                return questionRepo.GetQuestionList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:GetCATList", "Company ID : " + company_id);
                return null;
            }
        }
        public void DeleteAssignedLibraryToQuestion(List<int> deleted_ids)
        {
           
                // One repository call per id with no catch; if a later call throws, earlier
                // deletions stay done. A null list throws at the foreach.
                foreach (var id in deleted_ids)
                {
                    questionRepo.DeleteAssignedLibraryToQuestion(id);
                }
        }
        public List<CATQuestionLibraryVisibleTo> AddAssignedLibraryToQuestion(List<CATQuestionLibraryVisibleTo> users, int libraryID, int companyID, int personID)
        {
            // Passes straight through with no try/catch, so repository exceptions reach the
            // caller.
            return questionRepo.AddAssignedLibraryToQuestion(users, libraryID, companyID, personID);
        }
        //Import
        public QuestionExcelImportResult ImportQuestions(int company_id, int person_id, HttpPostedFile currentFile)
        {
            // The batch guid is created once per call and returned in every result, including
            // early failures; the shown code does not write it to the staged rows.
            QuestionExcelImportResult questionExcelImportResults = new QuestionExcelImportResult();
            Guid batch_guid = System.Guid.NewGuid();
            int error = 0;
            int inserted_rows = 0;
            string message = "";

            //Get Data Table
            C1XLBook excelSheet = new C1XLBook();

            // Loaded from the upload stream as is; the stream is neither rewound nor closed here.
            Stream stream = currentFile.InputStream;

            // The extension test is case-sensitive, so a name ending in ".XLSX" reaches the
            // "Required Upload File type" result.
            if (currentFile.FileName.EndsWith(".xlsx"))// 2007 to 2013 formats
            {
                excelSheet.Load(stream, FileFormat.OpenXml);

            }
            else if (currentFile.FileName.EndsWith(".xls"))// 97 to 2003 formats
            {
                excelSheet.Load(stream);
            }
            else
            {
                return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "Fail", message = "Required Upload File type: Excel" };
            }

            // Reads the sheet at index 1 of the book's sheet collection; if it is null, nothing is
            // validated or stored and the "Success" result with zero rows is returned.
            XLSheet sheet = excelSheet.Sheets[1];

            if (sheet != null)
            {
                // The row count includes the header at row 0, so data rows are 1 to rows - 1, and
                // every loop below starts at 1.
                int rows = sheet.Rows.Count;
                int columns = sheet.Columns.Count;

                // The header row must match these 25 names exactly, cell by cell from column 0;
                // columns after the 25th are not checked.
                string[] tempHeader = {
                                           "Question Reference Code",
                                           "Question Description",
                                           "Question Hint",
                                           "Question Type",
                                           "Group A",
                                           "Group B",
                                           "Group C",
                                           "Difficulty Level",
                                           "Active Flag",
                                           "Library (Optional)",
                                           "Choice 1 Description",
                                           "Choice 1 Points",
                                           "Choice 1 Correct Flag",
                                           "Choice 2 Description",
                                           "Choice 2 Points",
                                           "Choice 2 Correct Flag",
                                           "Choice 3 Description",
                                           "Choice 3 Points",
                                           "Choice 3 Correct Flag",
                                           "Choice 4 Description",
                                           "Choice 4 Points",
                                           "Choice 4 Correct Flag",
                                           "Choice 5 Description",
                                           "Choice 5 Points",
                                           "Choice 5 Correct Flag",
                                       };

                //****Error Handling Start*****
                string filepath = @"C:\Question Import Error File\Import_Questions_ErrorList.txt";
                // The error list lives in a fixed folder on the C drive, created if missing.
                if (!Directory.Exists(@"C:\Question Import Error File"))
                {
                    Directory.CreateDirectory(@"C:\Question Import Error File");
                }
                // Any earlier error file is deleted so the file describes only this import.
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                // The using block closes the file on every return inside it, so each written error
                // line is flushed before the result goes back.
                using (FileStream fs = File.Create(filepath))
                {
                    // Stops at the first header cell that differs: one numbered line is written,
                    // and the result carries response "ErrorTemplate" with zero rows.
                    for (int j = 0; j < tempHeader.Count(); j++)
                    {
                        if (sheet.GetCell(0, j).Text != tempHeader[j].ToString())
                        {
                            error++;
                            byte[] info = new System.Text.UTF8Encoding(true).GetBytes("(" + error + ") Error at Row(s):1 , Column(s):" + (j + 1) + " - Invalid column name - (" + sheet.GetCell(0, j).Text + ")" + Environment.NewLine);
                            fs.Write(info, 0, info.Length);
                            
                            return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "ErrorTemplate", message = "Wrong Template!<br> Find Error List File from<br> C:\\Question Import\\Import_Questions_ErrorList.txt" };
                        }
                    }
                    // Question Type
                    for (int q = 1; q < rows; q++)
                    {
                        // Each check below walks one column over all data rows, and the first
                        // invalid value anywhere in that column ends the import. A bad value in a
                        // later column is therefore reported only when every earlier column is
                        // valid. The row written is q + 1, the sheet's one-based row, so q = 4 is
                        // reported as row 5. An empty question type passes.
                        if (!string.IsNullOrEmpty(sheet.GetCell(q, 3).Text))
                        {
                            // Only the exact, case-sensitive texts "Single Choice" and "Multiple
                            // Choice" are accepted.
                            if (sheet.GetCell(q, 3).Text != "Single Choice")
                            {
                                if (sheet.GetCell(q, 3).Text != "Multiple Choice")
                                {
                                    error++;
                                    byte[] info = new System.Text.UTF8Encoding(true).GetBytes("(" + error + ") Error at Row(s): " + (q + 1) + " , Column(s):2 - Invalid column value (" + sheet.GetCell(q, 3).Text + ")" + Environment.NewLine);
                                    fs.Write(info, 0, info.Length);
                                    return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "ErrorTemplate", message = "Wrong Template!<br> Find Error List File from<br> C:\\Question Import\\Import_Questions_ErrorList.txt" };

                                }
                            }
                        }
                    }

                    // Question Group A
                    for (int k = 1; k < rows; k++)
                    {
                        if (!string.IsNullOrEmpty(sheet.GetCell(k, 4).Text))
                        {
                            // A value is valid when the repository finds at least one Group A
                            // entry for the cell text; empty cells pass.
                            if (questionRepo.CAT_Question_Group_A(sheet.GetCell(k, 4).Text).Count == 0)
                            {
                                error++;
                                byte[] info = new System.Text.UTF8Encoding(true).GetBytes("(" + error + ") Error at Row(s): " + (k + 1) + " , Column(s):3 - Invalid column value (" + sheet.GetCell(k, 4).Text + ")" + Environment.NewLine);
                                fs.Write(info, 0, info.Length);
                                return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "ErrorTemplate", message = "Wrong Template!<br> Find Error List File from<br> C:\\Question Import\\Import_Questions_ErrorList.txt" };

                            }

                        }
                    }
                    //Question Group B
                    for (int l = 1; l < rows; l++)
                    {
                        if (!string.IsNullOrEmpty(sheet.GetCell(l, 5).Text))
                        {
                            // Same rule as Group A, looked up through the Group B method.
                            if (questionRepo.CAT_Question_Group_B(sheet.GetCell(l, 5).Text).Count == 0)
                            {
                                error++;
                                byte[] info = new System.Text.UTF8Encoding(true).GetBytes("(" + error + ") Error at Row(s): " + (l + 1) + " , Column(s):4 - Invalid column value (" + sheet.GetCell(l, 5).Text + ")" + Environment.NewLine);
                                fs.Write(info, 0, info.Length);
                                return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "ErrorTemplate", message = "Wrong Template!<br> Find Error List File from<br> C:\\Question Import\\Import_Questions_ErrorList.txt" };

                            }

                        }
                    }
                    //Question Group C
                    for (int m = 1; m < rows; m++)
                    {
                        if (!string.IsNullOrEmpty(sheet.GetCell(m, 6).Text))
                        {
                            // Same rule as Group A, looked up through the Group C method.
                            if (questionRepo.CAT_Question_Group_C(sheet.GetCell(m, 6).Text).Count == 0)
                            {
                                error++;
                                byte[] info = new System.Text.UTF8Encoding(true).GetBytes("(" + error + ") Error at Row(s): " + (m + 1) + " , Column(s):5 - Invalid column value (" + sheet.GetCell(m, 6).Text + ")" + Environment.NewLine);
                                fs.Write(info, 0, info.Length);
                                return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "ErrorTemplate", message = "Wrong Template!<br> Find Error List File from<br> C:\\Question Import\\Import_Questions_ErrorList.txt" };

                            }

                        }
                    }

                    //Difficult Level

                    for (int n = 1; n < rows; n++)
                    {
                        if (!string.IsNullOrEmpty(sheet.GetCell(n, 7).Text))
                        {
                            // A difficulty level is valid when the repository finds at least one
                            // level for the cell text.
                            if (questionRepo.Difficulty_Level(sheet.GetCell(n, 7).Text).Count == 0)
                            {
                                error++;
                                byte[] info = new System.Text.UTF8Encoding(true).GetBytes("(" + error + ") Error at Row(s): " + (n + 1) + " , Column(s):6 - Invalid column value (" + sheet.GetCell(n, 7).Text + ")" + Environment.NewLine);
                                fs.Write(info, 0, info.Length);
                                return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "ErrorTemplate", message = "Wrong Template!<br> Find Error List File from<br> C:\\Question Import\\Import_Questions_ErrorList.txt" };
                            }
                        }
                    }

                    //Active Flag

                    for (int z = 1; z < rows; z++)
                    {
                        if (!string.IsNullOrEmpty(sheet.GetCell(z, 8).Text))
                        {
                            // Here only "1" or "0" pass. The insert step below maps only "1" and
                            // "0" to is_active.
                            if (sheet.GetCell(z, 8).Text.ToLower() != "1")
                            {
                                if (sheet.GetCell(z, 8).Text.ToLower() != "0")
                                {
                                    error++;
                                    // The error line shows the cell's Value rather than its Text.
                                    byte[] info = new System.Text.UTF8Encoding(true).GetBytes("(" + error + ") Error at Row(s): " + (z + 1) + " , Column(s):7 - Invalid column value (" + sheet.GetCell(z, 8).Value + ")" + Environment.NewLine);
                                    fs.Write(info, 0, info.Length);
                                    return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "ErrorTemplate", message = "Wrong Template!<br> Find Error List File from<br> C:\\Question Import\\Import_Questions_ErrorList.txt" };

                                }
                            }
                        }
                    }

                    //Library(Optional)
                    for (int r = 1; r < rows; r++)
                    {
                        if (!string.IsNullOrEmpty(sheet.GetCell(r, 9).Text))
                        {
                            // The library column is optional: empty cells pass, while any text
                            // must match at least one library.
                            if (questionRepo.QuestionLibrary(sheet.GetCell(r, 9).Text).Count == 0)
                            {
                                error++;
                                byte[] info = new System.Text.UTF8Encoding(true).GetBytes("(" + error + ") Error at Row(s): " + (r + 1) + " , Column(s):8 - Invalid column value (" + sheet.GetCell(r, 9).Text + ")" + Environment.NewLine);
                                fs.Write(info, 0, info.Length);
                                return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "ErrorTemplate", message = "Wrong Template!<br> Find Error List File from<br> C:\\Question Import\\Import_Questions_ErrorList.txt" };
                            }
                        }
                    }
                } 

                //*****Error Handling End******


                if (error == 0)
                {


                    //*******Inserting Data**********
                    for (var i = 1; i < rows; )
                    {
                        // Every validation failure above returns, so only files that passed all
                        // checks reach this loop. Each row has its own try, so a failing row is
                        // logged and counted and later rows still run. Writes made for that row
                        // before the failure stay in place.
                        try
                        {

                            // Rebuilt for each row; temp_catQuestionGroups holds exactly one
                            // question, so the j loop below runs once with j = 0.
                            var temp_catQuestionGroups = new List<Temp_CATQuestionDetail>();
                            var temp_catQuestionLibraryVisibleTo = new List<Temp_CATQuestionLibraryVisibleToDetail>();
                            var temp_catQuestionChoice = new List<Temp_CATQuestionChoiceDetail>();
                            var code = sheet.GetCell(i, 0);
                            // Reference code, description and hint are copied from the cell text
                            // without checks.
                            var tempCatQuestionGroup = new Temp_CATQuestionDetail
                            {
                                reference_code = sheet[i, 0].Text,
                                que_description = sheet[i, 1].Text,
                                que_hint_text = sheet[i, 2].Text
                            };
                            // Maps the two accepted type texts to enum values A and B; an empty
                            // cell leaves que_type at its default.
                            if (!string.IsNullOrEmpty(sheet[i, 3].Text))
                            {
                                if (sheet[i, 3].Text == "Single Choice")
                                {
                                    tempCatQuestionGroup.que_type = Convert.ToInt32(POCOs.Enums.CAT_Question_Type.A);

                                }
                                else if (sheet[i, 3].Text == "Multiple Choice")
                                {
                                    tempCatQuestionGroup.que_type = Convert.ToInt32(POCOs.Enums.CAT_Question_Type.B);

                                }
                            }
                            //Question Group A
                            if (!string.IsNullOrEmpty(sheet[i, 4].Text))
                            {
                                // Looked up again because validation kept no ids; the first
                                // match's id is used.
                                var primCategory = questionRepo.CAT_Question_Group_A(sheet[i, 4].Text);
                                if (primCategory.Count > 0)
                                {
                                    tempCatQuestionGroup.que_group_a = primCategory[0].id;
                                }

                            }
                            //Question Group B
                            if (!string.IsNullOrEmpty(sheet[i, 5].Text))
                            {
                                var primCategory = questionRepo.CAT_Question_Group_B(sheet[i, 5].Text);
                                if (primCategory.Count > 0)
                                {
                                    tempCatQuestionGroup.que_group_b = primCategory[0].id;
                                }

                            }
                            //Question Group C
                            if (!string.IsNullOrEmpty(sheet[i, 6].Text))
                            {
                                var primCategory = questionRepo.CAT_Question_Group_C(sheet[i, 6].Text);
                                if (primCategory.Count > 0)
                                {
                                    tempCatQuestionGroup.que_group_c = primCategory[0].id;
                                }

                            }

                            //Difficulty Level
                            if (!string.IsNullOrEmpty(sheet[i, 7].Text))
                            {
                                var primCategory = questionRepo.Difficulty_Level(sheet[i, 7].Text);
                                if (primCategory.Count > 0)
                                {
                                    tempCatQuestionGroup.difficulty_level = primCategory[0].id;
                                }

                            }
                            //Active Flag
                            if (!string.IsNullOrEmpty(sheet[i, 8].Text))
                            {
                                // "1" sets is_active true and "0" false; an empty cell leaves the
                                // default.
                                if (sheet[i, 8].Text == "1")
                                {
                                    tempCatQuestionGroup.is_active = true;

                                }
                                else if (sheet[i, 8].Text == "0")
                                {
                                    tempCatQuestionGroup.is_active = false;

                                }
                            }


                            //Library (Optional)
                            if (!string.IsNullOrEmpty(sheet[i, 9].Text))
                            {
                                // A library link is staged only when the column has text;
                                // library_id 0 stands for no match and is skipped at the write
                                // below.
                                var primCategory = questionRepo.QuestionLibrary(sheet[i, 9].Text);
                                var temp_CATQuestionLibraryVisibleTo = new Temp_CATQuestionLibraryVisibleToDetail();

                                if (primCategory.Count > 0)
                                {
                                    temp_CATQuestionLibraryVisibleTo.library_id = primCategory[0].id;

                                }
                                if (primCategory.Count == 0)
                                {
                                    temp_CATQuestionLibraryVisibleTo.library_id = 0;

                                }
                                temp_catQuestionLibraryVisibleTo.Add(temp_CATQuestionLibraryVisibleTo);

                            }
                            // Up to five choices sit in fixed groups of three columns starting at
                            // 10, 13, 16, 19 and 22: description, points, correct flag. A choice
                            // is staged only when its description has text. Convert.ToInt32 on
                            // points text such as "two" throws FormatException, the row catch
                            // counts it, and no question is stored for that row. A flag other than
                            // "1" or "0" leaves correct_flag at its default.
                            if (!string.IsNullOrEmpty(sheet[i, 10].Text))
                            {
                                var choices = new Temp_CATQuestionChoiceDetail();
                                choices.description = sheet[i, 10].Text;
                                choices.default_point = Convert.ToInt32(sheet[i, 11].Text);
                                if (sheet[i, 12].Text == "1")
                                {
                                    choices.correct_flag = true;
                                }
                                else if (sheet[i, 12].Text == "0")
                                {
                                    choices.correct_flag = false;
                                }
                                temp_catQuestionChoice.Add(choices);
                            }
                            if (!string.IsNullOrEmpty(sheet[i, 13].Text))
                            {
                                var choices = new Temp_CATQuestionChoiceDetail();
                                choices.description = sheet[i, 13].Text;
                                choices.default_point = Convert.ToInt32(sheet[i, 14].Text);
                                if (sheet[i, 15].Text == "1")
                                {
                                    choices.correct_flag = true;
                                }
                                else if (sheet[i, 15].Text == "0")
                                {
                                    choices.correct_flag = false;
                                }
                                temp_catQuestionChoice.Add(choices);
                                
                            }
                            if (!string.IsNullOrEmpty(sheet[i, 16].Text))
                            {
                                var choices = new Temp_CATQuestionChoiceDetail();
                                choices.description = sheet[i, 16].Text;
                                choices.default_point = Convert.ToInt32(sheet[i, 17].Text);
                                if (sheet[i, 18].Text == "1")
                                {
                                    choices.correct_flag = true;
                                }
                                else if (sheet[i, 18].Text == "0")
                                {
                                    choices.correct_flag = false;
                                }
                                temp_catQuestionChoice.Add(choices);

                            }
                            if (!string.IsNullOrEmpty(sheet[i, 19].Text))
                            {
                                var choices = new Temp_CATQuestionChoiceDetail();
                                choices.description = sheet[i, 19].Text;
                                choices.default_point = Convert.ToInt32(sheet[i, 20].Text);
                                if (sheet[i, 21].Text == "1")
                                {
                                    choices.correct_flag = true;
                                }
                                else if (sheet[i, 21].Text == "0")
                                {
                                    choices.correct_flag = false;
                                }
                                temp_catQuestionChoice.Add(choices);

                            }
                            if (!string.IsNullOrEmpty(sheet[i, 22].Text))
                            {
                                var choices = new Temp_CATQuestionChoiceDetail();
                                choices.description = sheet[i, 22].Text;
                                choices.default_point = Convert.ToInt32(sheet[i, 23].Text);
                                if (sheet[i, 24].Text == "1")
                                {
                                    choices.correct_flag = true;
                                }
                                else if (sheet[i, 24].Text == "0")
                                {
                                    choices.correct_flag = false;
                                }
                                temp_catQuestionChoice.Add(choices);

                            }
                            temp_catQuestionGroups.Add(tempCatQuestionGroup);
                            if (temp_catQuestionGroups.Count > 0)
                            {
                                for (var j = 0; j < temp_catQuestionGroups.Count; j++)
                                {
                                    var response = new Temp_CATQuestionDetail();

                                    // Fetched for each row. The code is the prefix text joined to
                                    // the last sequence number, so prefix "Q" and number 17 give
                                    // "Q17". Nothing is written when the repository returns no
                                    // rows.
                                    var response_catQuestionGroups_count = temp_catQuestionRepo.Get_Code();
                                    if (response_catQuestionGroups_count.Count > 0)
                                    {
                                        temp_catQuestionGroups[j].auto_generate_code = response_catQuestionGroups_count[0].question_code_prefix + response_catQuestionGroups_count[0].question_last_seq_no;
                                    }
                                    // The staging writes take person and company from
                                    // CurrentProfile.LoginUser; a null response throws on the id
                                    // check and ends in the row catch.
                                    response = temp_catQuestionRepo.UpsertCATQuestion(temp_catQuestionGroups[j], CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                                    if (response.id > 0)
                                    {
                                        // The bound check is needed because the library list is
                                        // empty when the column was blank.
                                        if (j < temp_catQuestionLibraryVisibleTo.Count && temp_catQuestionLibraryVisibleTo[j].library_id != 0)
                                        {
                                            //question id
                                            temp_catQuestionLibraryVisibleTo[j].cat_que_id = response.id;
                                            temp_catquestionlibraryvisibletouser.UpsertquestionGroup(temp_catQuestionLibraryVisibleTo[j], CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                                        }

                                        if (response.id > 0)
                                        {
                                            for (var k = 0; k < temp_catQuestionChoice.Count; k++)
                                            {
                                                // Each staged choice is tied to the newly saved
                                                // question id, with que_flag 1 and choice_id 0,
                                                // before the upsert.
                                                temp_catQuestionChoice[k].question_id = response.id;
                                                temp_catQuestionChoice[k].que_flag = 1;
                                                temp_catQuestionChoice[k].choice_id = 0;
                                                temp_questionchoicerepo.UpsertCATQuestionChoice(temp_catQuestionChoice[k], CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                                            }
                                            // Counts a question once its id is positive, whether
                                            // or not it had choices or a library.
                                            inserted_rows++;
                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Here error counts failed data rows, not template problems, and each
                            // failure is logged with its one-based row.
                            error++;
                            ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Temp_QuestionService:ImportQuestions", "Row : " + (i + 1));
                        }
                        finally
                        {
                            i++;
                        }
                    }

                    //***************Inserting data End***************
                    if (error > 0)
                    {
                        // Two failed rows give "2 row(s) could not be imported."
                        message = error + " row(s) could not be imported.";
                    }
                }
            }
            // The response is "Success" even when some rows failed, with the failures reported
            // only in the message; updated_rows is always 0.
            return new QuestionExcelImportResult { batch_guid = batch_guid, inserted_rows = inserted_rows, updated_rows = 0, response = "Success", message = message };
        }

        public dynamic SearchTempUploadedquestion(PagingQuery Paging, int companyID)
        {
            // Works like Searchquestion, but reads the staging repository and checks sort fields
            // against Temp_CATQuestion properties; the caller's filter list is changed in the same
            // way.
            var param_filter = string.Empty;
            dynamic data;
            dynamic Obj_Param = new System.Dynamic.ExpandoObject();
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            int totalCount;
            // Parsing and sort direction follow the same rules as in Searchquestion: an empty sort
            // order or exactly "DESC" gives descending.
            SynoTo.Data.PagingParams<string> pagingParams = new SynoTo.Data.PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderByColumn<Temp_CATQuestion>(Paging.sortField) },
                orderByDesc = String.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC") ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                CATFilterAndWhere.FiltersAndWhere(ref Obj_Param, ref param_filter, Paging);
                data = temp_catQuestionRepo.GetData(Obj_Param, param_filter, pagingParams: pagingParams);
                totalCount = temp_catQuestionRepo.GetTotalCount(Obj_Param, param_filter, pagingParams: pagingParams);
            }
            else
            {
                totalCount = temp_catQuestionRepo.GetTotalCount(null, pagingParams);
                data = temp_catQuestionRepo.GetData(null, pagingParams).ToList();
            }
            // Same rounded-up page count: 21 rows with pageSize 20 gives 2 pages.
            return new
            {
                TotalPages = (totalCount + Int32.Parse(Paging.pageSize) - 1) / (Int32.Parse(Paging.pageSize)),
                totalCount,
                data
            };
        }

        public List<Temp_CATQuestion> IsExist_TempQue_List()
        {
            try
            {
                // Fixed filter with no parameters: every non-deleted, active staged question the
                // repository returns.
                string query2 = "Is_Deleted = false and is_active = true";
                return temp_catQuestionRepo.GetData(query2, null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GoogleReviewsService:IsExist_List", "");
                return null;
            }
        }

        public int DeleteCATQuestion(int id)
        {
            // Deletes through the staging repository with no try/catch, so exceptions reach the
            // caller.
            return temp_catQuestionRepo.DeleteCATQuestion(id);
        }

        public Temp_CATQuestionDetail Temp_GetQuestion(int queid, int companyID)
        {
            try
            {
                // As in GetQuestion, queid 0 or less gives an empty detail object, and null means
                // an exception was logged.
                var response = new Temp_CATQuestionDetail();

                if (queid > 0)
                {
                   response = temp_catQuestionRepo.GetQuestion(queid, companyID);

                    // The visibility list is read through the live visibility repository's
                    // Temp_GetExistingVisibleTo method, not through
                    // temp_catquestionlibraryvisibletouser.
                    response.LibraryVisibleToUser = quelibraryrpo.Temp_GetExistingVisibleTo(companyID, queid);
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Temp_QuestionService:GetQuestion", "queid: " + queid);
                return null;
            }
        }
    }
}
