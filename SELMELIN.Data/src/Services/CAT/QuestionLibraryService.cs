/*
 * Wraps a QuestionLibraryRepository so callers can create, delete, list and search question
 * libraries and the questions linked to them. Most public methods forward to the repository inside
 * try/catch, log the exception message with a context string through ErrorHandler, and return null
 * (0 for delete) instead of throwing. SearchquestionLibrary adds company and not-deleted
 * conditions to the caller's paging query, turns it into a where clause through CATFilterAndWhere,
 * and returns page count, total and rows. SearchQuestion assembles raw SQL from the filter fields,
 * quoting text through EscapeSql and reducing ORDER BY parts through SanitizeIdentifier, then runs
 * a row query and a count query that share the same filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BTInfra.Data;
using SELMELIN.Data.Repositories;
using SELMELIN.Data.Repositories.Classes;
using Dapper;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using SELMELIN.POCOs;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class QuestionLibraryService
    {
        #region Global Variables
        /// <summary>
        /// Set only by the string constructors; the repository-injecting constructor leaves both
        /// connection fields null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor creates this; with the other constructors it stays
        /// null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private QuestionLibraryRepository questionLibraryRepo { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// The main connection pair builds the repository with "id" as its key column, and the
        /// second pair goes to the notification service.
        /// </summary>
        public QuestionLibraryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.questionLibraryRepo = new QuestionLibraryRepository(dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public QuestionLibraryService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.questionLibraryRepo = new QuestionLibraryRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Only the repository is set here, so the connection fields and notification service
        /// remain null.
        /// </summary>
        public QuestionLibraryService(QuestionLibraryRepository questionLibraryRepo)
        {
            this.questionLibraryRepo = questionLibraryRepo;
        }
        #endregion

        #region Public Functions
        #region Create and Update
        /// <summary>
        /// A null result means the repository call threw and the error was logged, so callers must
        /// check for null before using the result.
        /// </summary>
        public QuestionLibraryDetail UpsertquestionLibrary(QuestionLibraryDetail data, int personID, int companyID)
        {
            try
            {
                return questionLibraryRepo.UpsertquestionLibrary(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionLibraryService:UpsertquestionLibrary", "Company ID |" + companyID);
                return null;
            }
        }
        #endregion
        #region Delete

        /// <summary>
        /// Returns the repository's int result, or 0 after logging a failure, so a caller cannot
        /// tell a failure apart from a repository result of 0.
        /// </summary>
        public int DeletequestionLibrary(int Id)
        {
            try
            {
                return questionLibraryRepo.DeletequestionLibrary(Id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:QuestionLibraryService:DeletequestionLibrary", "ID : " + Id);
                return 0;
            }
        }

        /// <summary>
        /// The type argument is passed to the repository unchanged and is not included in the
        /// logged context.
        /// </summary>
        public List<Generic_DropdownList> GetquestionlibraryList(int company_id, int type)
        {
           
            try
            {
                return questionLibraryRepo.GetquestionLibraryList(company_id, type);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:QuestionLibraryService:GetquestionlibraryList", "Company ID : " + company_id);
                return null;
            }
        }

        public List<Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            try
            {
                return questionLibraryRepo.GetDifficultyLevelList(company_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:QuestionLibraryService:GetDifficultyLevelList", "Company ID : " + company_id);
                return null;
            }
        }
        public List<QuestionLibrary> IsExist_List(string title)
        {
            try
            {
                // Matches the exact title among non-deleted rows; EscapeSql doubles quotes so
                // "it's" is sent as 'it''s'. A null title becomes title = '' because C#
                // concatenation treats null as empty.
                return questionLibraryRepo.GetData("title = '" + EscapeSql(title) + "' and Is_Deleted = false ").ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:QuestionLibraryService:IsExist_List", "");
                return null;
            }
        }

        public List<QuestionLibrary> IsExist_Code()
        {
            try
            {
                // ToList runs inside the try, so any exception raised while the repository result
                // is enumerated is logged here as well.
                return questionLibraryRepo.Get_Code().ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:QuestionLibraryService:IsExist_Code", "");
                return null;
            }
        }

        public List<QuestionLibrary> Question_Get_Code()
        {
            try
            {
                return questionLibraryRepo.Question_Get_Code().ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:QuestionLibraryService:Question_Get_Code", "");
                return null;
            }
        }


        public String UpdateCodeGenerationSetting_SeqNo(string Id)
        {
            try
            {
                // The Id string goes to the repository as is; a null return means the call failed
                // and was logged.
                return questionLibraryRepo.UpdateCodeGenerationSetting_SeqNo(Id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:QuestionLibraryService:UpdateCodeGenerationSetting_SeqNo", "ID : " + Id);
                return null;
            }
        }
        #endregion
        #region Get
        /// <summary>
        /// Has no try/catch, so parse errors and repository exceptions reach the caller.
        /// </summary>
        public dynamic SearchquestionLibrary(PagingQuery Paging, int companyID)
        {
            var filter = string.Empty;
            dynamic filter_object = new System.Dynamic.ExpandoObject();

            // These two nodes are appended to the caller's own filter list, so calling twice with
            // the same PagingQuery adds them twice.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Int32.Parse throws on a missing or non-numeric page index or size. An empty
            // sortOrder or exactly "DESC" gives descending order; any other value, including
            // "desc", gives ascending.
            var pagingParams = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 1
            };

            int totalCount;
            dynamic result;

            if (Paging.filter.Count > 0)
            {
                // Fills filter_object and filter by ref from Paging; both go to GetData and
                // GetTotalCount, so the page and the total share the same conditions.
                CATFilterAndWhere.FiltersAndWhere(ref filter_object, ref filter, Paging);

                result = questionLibraryRepo.GetData(filter_object, filter, pagingParams: pagingParams);
                totalCount = questionLibraryRepo.GetTotalCount(filter_object, filter, pagingParams: pagingParams);
            }
            else
            {
                totalCount = questionLibraryRepo.GetTotalCount(null, pagingParams);
                result = questionLibraryRepo.GetData(null, pagingParams).ToList();
            }

            // Ceiling division: 45 rows with page size 10 give (45 + 9) / 10 = 5 pages, and 0 rows
            // give 0; a page size of 0 throws DivideByZeroException.
            return new
            {
                totalPages = ((totalCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize)),
                totalElements = totalCount,
                content = result
            };
        }
        #endregion
        #region Question
        /// <summary>
        /// No try/catch here, unlike the other methods, so repository exceptions propagate.
        /// </summary>
        public List<CATQuestionDetail> SearchQuestionsByLibraryID(int id)
        {
            return questionLibraryRepo.SearchQuestionsByLibraryID(id);
        }

        public dynamic SearchQuestion(CATQuestionDetail searchFilter, int companyID)
        {
            try
            {
                // Collects " AND ..." clauses that are appended to the fixed where clause of both
                // the row and count queries.
                string filter_type2 = "";

                #region Filters
                if (!String.IsNullOrEmpty(searchFilter.que_description))
                {
                    // Input is lowercased and trimmed and the column is wrapped in LOWER, so the
                    // LIKE '%...%' match is a case-insensitive substring search.
                    filter_type2 += " AND LOWER(que_description) LIKE '%" + EscapeSql(searchFilter.que_description.ToLower().Trim()) + "%'";
                }

                if (!String.IsNullOrEmpty(searchFilter.code))
                {
                    filter_type2 += " AND LOWER(code) LIKE '%" + EscapeSql(searchFilter.code.ToLower().Trim()) + "%'";
                }

                if (!String.IsNullOrEmpty(searchFilter.reference_code))
                {
                    filter_type2 += " AND LOWER(reference_code) LIKE '%" + EscapeSql(searchFilter.reference_code.ToLower().Trim()) + "%'";
                }

                // A value of 0 means no filter for this and the group ids below.
                if (searchFilter.difficulty_level != 0)
                {
                    filter_type2 += " AND difficulty_level = " + searchFilter.difficulty_level;
                }

                if (searchFilter.que_group_a != 0)
                {
                    filter_type2 += " AND que_group_a = " + searchFilter.que_group_a;
                }

                if (searchFilter.que_group_b != 0)
                {
                    filter_type2 += " AND que_group_b = " + searchFilter.que_group_b;
                }

                if (searchFilter.que_group_c != 0)
                {
                    filter_type2 += " AND que_group_c = " + searchFilter.que_group_c;
                }

                if (searchFilter.correct_flag)
                {
                    // Tests the left-joined link subquery, whose columns are null for questions
                    // not linked to the selected library.
                    filter_type2 += " AND cat_question_add_library IS NOT NULL";
                }


                #endregion
                string order = "";
                // Both sort parts pass through SanitizeIdentifier; a null order_dir leaves "ORDER
                // BY col " with no direction, which the database treats as ascending.
                string orderBy = SanitizeIdentifier(searchFilter.order_by);
                if (!String.IsNullOrEmpty(orderBy))
                    order = " ORDER BY " + orderBy + " " + SanitizeIdentifier(searchFilter.order_dir);

                // The library id is written into a quoted literal inside the join subquery, which
                // limits links to non-deleted, active records of that library.
                string library_id = EscapeSql(Convert.ToString(searchFilter.library_id));

                // Because the link subquery is left joined, every active, non-deleted question is
                // returned; correct_flag is true for questions linked to the library and false
                // otherwise.
                String query = @"select cat_question.id,
                                    cat_question.que_description,
                                    cat_question.code,
                                    cat_question.que_type,
                                    cat_question.que_group_a,
                                    cat_question_group_a.title as groupname_a,
                                    cat_question.que_group_b,
                                    cat_question_group_b.title as groupname_b,
                                    cat_question.que_group_c,
                                    cat_question_group_c.title as groupname_c,
                                    cat_question.difficulty_level,
                                    cat_difficulty_level.title,
                                    cat_question_add_library.library_id,
                                    case when cat_question_add_library.is_check = true then cat_question_add_library.is_check else false end as correct_flag,
                                    cat_question_add_library.display_order,
                                    cat_question_add_library.id AS cat_question_add_library_id
                                    from cat_question
                                    left join cat_question_group_a
                                    on cat_question_group_a.id = cat_question.que_group_a
                                    left join cat_question_group_b 
                                    on cat_question.que_group_b = cat_question_group_b.id
                                    left join cat_question_group_c 
                                    on cat_question.que_group_c = cat_question_group_c.id
                                    left join cat_difficulty_level 
                                    on cat_question.difficulty_level = cat_difficulty_level.id
                                    left join (select id, true as is_check, cat_que_id, library_id,display_order from cat_question_add_library where is_deleted = false and is_active_record = true and library_id = '" + library_id + @"') as cat_question_add_library 
                                    on cat_question_add_library.cat_que_id = cat_question.id
                                    where cat_question.is_deleted = false
                                    and is_active = true " + filter_type2 + @" " + order;

                // Repeats the row query's select, joins and filters without ORDER BY and counts
                // its rows, so any change to the joins or filters must be made in both strings.
                string query_count = @"select count(*) from (select cat_question.id,
                                    cat_question.que_description,
                                    cat_question.code,
                                    cat_question.que_type,
                                    cat_question.que_group_a,
                                    cat_question_group_a.title as groupname_a,
                                    cat_question.que_group_b,
                                    cat_question_group_b.title as groupname_b,
                                    cat_question.que_group_c,
                                    cat_question_group_c.title as groupname_c,
                                    cat_question.difficulty_level,
                                    cat_difficulty_level.title,
                                    cat_question_add_library.library_id,
                                    case when cat_question_add_library.is_check = true then cat_question_add_library.is_check else false end as correct_flag,
                                    cat_question_add_library.display_order,
                                    cat_question_add_library.id AS cat_question_add_library_id
                                    from cat_question
                                    left join cat_question_group_a
                                    on cat_question_group_a.id = cat_question.que_group_a
                                    left join cat_question_group_b 
                                    on cat_question.que_group_b = cat_question_group_b.id
                                    left join cat_question_group_c 
                                    on cat_question.que_group_c = cat_question_group_c.id
                                    left join cat_difficulty_level 
                                    on cat_question.difficulty_level = cat_difficulty_level.id
                                    left join (select id, true as is_check, cat_que_id, library_id,display_order from cat_question_add_library where is_deleted = false and is_active_record = true and library_id = '" + library_id + @"') as cat_question_add_library 
                                    on cat_question_add_library.cat_que_id = cat_question.id
                                    where cat_question.is_deleted = false
                                    and is_active = true " + filter_type2 + @") AS CountTable";

                // No paging is applied, so every matching row is loaded.
                List<CATQuestionDetail> content = questionLibraryRepo.QueryContext<CATQuestionDetail>(query).ToList();

                // The count query returns one row, read at index 0; without paging it equals
                // content's count unless the data changes between the two queries.
                return new
                {
                    totalElements = questionLibraryRepo.QueryContext<int>(query_count).ToList()[0],
                    content = content
                };
            }
            catch(Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionLibraryService:SearchQuestion", "Filters" + searchFilter);
                return null;
            }

            
        }

        #endregion
        #endregion

        #region Private Functions
        /// <summary>
        /// Doubles each single quote so the value stays inside a single-quoted SQL literal; null
        /// passes through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only \w characters (letters, digits, underscore) and dots, so "a.b, c" becomes
        /// "a.bc" and spaces, commas and parentheses are dropped; null passes through.
        /// </summary>
        private static string SanitizeIdentifier(string value)
        {
            if (value == null)
            {
                return null;
            }
            return Regex.Replace(value, @"[^\w\.]", "");
        }
        #endregion
    }
}
