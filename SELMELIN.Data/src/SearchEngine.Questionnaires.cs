using SELMELIN.Data.Data_Helpers;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using System.Configuration;
using BTInfra.Data;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        public dynamic SearchQuestionnaireQuestionTemplates(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                //Remove(Echo) the Folders Filter (from the Paging object) because the family node is no longer managed when the get function is used.
                //We will apply a filter on Company_id
                //Note that since we are using jqGrid both Local and remote families exist in the same list.
                Paging.filter = Paging.filter.Where(f => f.key != "folder").ToList();
                //Add the company_id Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                //Add the Sorting
                //In this case we MUST add a sort or return an Error (It will also be impossible to use the Tricks when using Postgres)
                List<SortNode> sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = "create_date", order = dbSortDirection.desc } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.desc : dbSortDirection.asc } };
                }

                //Set the paging
                PagingExtender pagingObj = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sNodes,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                //Get the Data
                dynamic questionnairePoolQuestionChoices = new ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnairePoolQuestionChoices = sqlExecute.Select<QuestionnaireQuestionTemplate>(pagingObj.GetExtender<QuestionnaireQuestionTemplate>(dbType.PGSQL));
                }
                return questionnairePoolQuestionChoices;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchquestionnaireQuestionTemplates", "");
                return null;
            }
        }

        public dynamic SearchQuestionnaireQuestionTemplateCategories(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                //Remove(Echo) the Folders Filter (from the Paging object) because the family node is no longer managed when the get function is used.
                //We will apply a filter on Company_id
                //Note that since we are using jqGrid both Local and remote families exist in the same list.
                Paging.filter = Paging.filter.Where(f => f.key != "folder").ToList();
                //Add the company_id Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                //Add the Sorting
                //In this case we MUST add a sort or return an Error (It will also be impossible to use the Tricks when using Postgres)
                List<SortNode> sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = "create_date", order = dbSortDirection.desc } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.desc : dbSortDirection.asc } };
                }

                //Set the paging
                PagingExtender pagingObj = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sNodes,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                //Get the Data
                dynamic questionnairePoolQuestionChoices = new ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnairePoolQuestionChoices = sqlExecute.Select<QuestionnaireQuestionTemplateCategory>(pagingObj.GetExtender<QuestionnaireQuestionTemplateCategory>(dbType.PGSQL));
                }
                return questionnairePoolQuestionChoices;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchQuestionnaireQuestionTemplateCategories", "");
                return null;
            }
        }

        public dynamic SearchQuestionnairePools(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                //Remove(Echo) the Folders Filter (from the Paging object) because the family node is no longer managed when the get function is used.
                //We will apply a filter on Company_id
                //Note that since we are using jqGrid both Local and remote families exist in the same list.
                Paging.filter = Paging.filter.Where(f => f.key != "folder").ToList();
                //Add the company_id Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                //Add the Sorting
                //In this case we MUST add a sort or return an Error (It will also be impossible to use the Tricks when using Postgres)
                List<SortNode> sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = "create_date", order = dbSortDirection.desc } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.desc : dbSortDirection.asc } };
                }

                //Set the paging
                PagingExtender pagingObj = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sNodes,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                //Get the Data
                dynamic questionnairePoolQuestionChoices = new ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnairePoolQuestionChoices = sqlExecute.Select<QuestionnairePool>(pagingObj.GetExtender<QuestionnairePool>(dbType.PGSQL));
                }
                return questionnairePoolQuestionChoices;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchquestionnairePools", "");
                return null;
            }
        }

        public dynamic SearchQuestionnairePoolQuestions(LoginInfo LoginUser, PagingQuery Paging, int id, string language = "en")
        {
            try
            {
                //Remove(Echo) the Folders Filter (from the Paging object) because the family node is no longer managed when the get function is used.
                //We will apply a filter on Company_id
                //Note that since we are using jqGrid both Local and remote families exist in the same list.
                Paging.filter = Paging.filter.Where(f => f.key != "folder").ToList();
                //Add the company_id Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });
                //Add the Pool Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "questionnaire_pool_question_id",
                    mark = "equals",
                    value = id.ToString()
                });

                //Add the Sorting
                //In this case we MUST add a sort or return an Error (It will also be impossible to use the Tricks when using Postgres)
                List<SortNode> sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = "create_date", order = dbSortDirection.desc } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.desc : dbSortDirection.asc } };
                }

                //Set the paging
                PagingExtender pagingObj = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sNodes,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                //Get the Data
                dynamic questionnairePoolQuestionChoices = new ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnairePoolQuestionChoices = sqlExecute.Select<QuestionnairePoolQuestionChoice>(pagingObj.GetExtender<QuestionnairePoolQuestionChoice>(dbType.PGSQL));
                }
                return questionnairePoolQuestionChoices;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchQuestionnairePoolQuestions", "");
                return null;
            }
        }

        public dynamic SearchQuestionnaireSubQuestions(int choice_id, LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                //Remove(Echo) the Folders Filter (from the Paging object) because the family node is no longer managed when the get function is used.
                //We will apply a filter on Company_id
                //Note that since we are using jqGrid both Local and remote families exist in the same list.
                Paging.filter = Paging.filter.Where(f => f.key != "folder").ToList();
                //Add the company_id Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });
                //Add the choice Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "parent_question_choice_id",
                    mark = "equals",
                    value = choice_id.ToString()
                });

                //Add the Sorting
                //In this case we MUST add a sort or return an Error (It will also be impossible to use the Tricks when using Postgres)
                List<SortNode> sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = "create_date", order = dbSortDirection.desc } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.desc : dbSortDirection.asc } };
                }

                //Set the paging
                PagingExtender pagingObj = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sNodes,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                //Get the Data
                dynamic questionnaireQuestions = new ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireQuestions = sqlExecute.Select<QuestionnaireQuestion>(pagingObj.GetExtender<QuestionnaireQuestion>(dbType.PGSQL));
                }
                return questionnaireQuestions;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchQuestionnaireSubQuestions", "");
                return null;
            }
        }

        public dynamic SearchQuestionnaireCategories(string des, PagingQuery Paging, string language = "en")
        {
            try
            {
                //Remove(Echo) the Folders Filter (from the Paging object) because the family node is no longer managed when the get function is used.
                //We will apply a filter on Company_id
                //Note that since we are using jqGrid both Local and remote families exist in the same list.
                Paging.filter = Paging.filter.Where(f => f.key != "folder").ToList();
                //Add the company_id Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });
                if (!string.IsNullOrEmpty(des))
                {
                    Paging.filter.Add(new FilterNode()
                    {
                        key = "description",
                        mark = "like",
                        value = des.ToString()
                    });
                }

                //Add the Sorting
                //In this case we MUST add a sort or return an Error (It will also be impossible to use the Tricks when using Postgres)
                List<SortNode> sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = "create_date", order = dbSortDirection.desc } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.desc : dbSortDirection.asc } };
                }

                //Set the paging
                PagingExtender pagingObj = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sNodes,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                //Get the Data
                dynamic questionnaireCategory = new ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaireCategory = sqlExecute.Select<QuestionnaireCategory>(pagingObj.GetExtender<QuestionnaireCategory>(dbType.PGSQL));
                }
                return questionnaireCategory;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchquestionnaireCategories", "");
                return null;
            }
        }

        public dynamic SearchQuestionnaireAnswers(PagingQuery Paging, int companyID)
        {
            try
            {
                #region Variable Declaration
                string QuestionnaireIteration = string.Empty;
                dynamic dynamicResult;
                dynamic whereParams = new ExpandoObject();
                #endregion

                //Add the company_id Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = companyID.ToString()
                });

                if (Paging.filter.Any(x => x.key == "is_advanced_search"))
                {
                    FilterNode filterNode = Paging.filter.First(x => x.key == "is_advanced_search");

                    if (filterNode.value == "true")
                    {
                        FilterNode getFilterNode2 = Paging.filter.FirstOrDefault(x => x.key == "is_deleted");
                        if (getFilterNode2 != null && getFilterNode2.value == "0")
                        {
                            Paging.filter.Remove(getFilterNode2);
                        }
                        else if (getFilterNode2 == null)
                        {
                            Paging.filter.Add(new FilterNode()
                            {
                                key = "is_deleted",
                                mark = "equals",
                                value = "false"
                            });
                        }
                        Paging.filter.Remove(filterNode);
                    }
                    else
                    {
                        FilterNode getFilterNode2 = Paging.filter.FirstOrDefault(x => x.key == "is_deleted");
                        if (getFilterNode2 != null)
                        {
                            getFilterNode2.value = "false";
                        }
                        else if (getFilterNode2 == null)
                        {
                            Paging.filter.Add(new FilterNode()
                            {
                                key = "is_deleted",
                                mark = "equals",
                                value = "false"
                            });
                        }
                        Paging.filter.RemoveAll(x => x.key == "questionnaire_iteration" || x.key == "completion_time" || x.key == "is_advanced_search");
                    }
                }
                else
                {
                    Paging.filter.Add(new FilterNode()
                    {
                        key = "is_deleted",
                        mark = "equals",
                        value = "false"
                    });
                }

                SearchQuestionnaireAnswerRepository dbContext = new SearchQuestionnaireAnswerRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "questionnaire_answer_id");

                var pagingParams = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string> { Paging.SortFieldOr("questionnaire_answer_id") },
                    orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder.ToUpper() == "DESC") ? 1 : 0) == 1
                };
                int totalRecords;
                #region Building Dynamic Where Clause
                if (Paging.filter.Count > 0)
                {
                    FiltersAndWhere(ref whereParams, ref QuestionnaireIteration, Paging);
                    dynamicResult = dbContext.GetData(whereParams, QuestionnaireIteration, pagingParams: pagingParams);
                    totalRecords = dbContext.GetTotalCount(whereParams, QuestionnaireIteration, pagingParams: pagingParams);
                }
                else
                {
                    totalRecords = dbContext.GetTotalCount(null, pagingParams);
                    dynamicResult = dbContext.GetData(null, pagingParams).ToList();
                }
                return new
                {
                    total = (totalRecords + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                    records = totalRecords,
                    data = dynamicResult
                };
                #endregion
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchquestionnaireAnswers", "");
                return null;
            }
        }


        public dynamic SearchIMEI(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                //Add the Sorting
                //In this case we MUST add a sort or return an Error (It will also be impossible to use the Tricks when using Postgres)
                List<SortNode> sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = "table_id", order = dbSortDirection.desc } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sNodes = new List<SortNode>() { new SortNode("", dbSortDirection.asc) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.desc : dbSortDirection.asc } };
                }

                //Add the company_id Filter
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "=",
                    value = LoginUser.company.ToString()
                });
                //Set the paging
                PagingExtender pagingObj = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sNodes,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                //Get the Data
                dynamic companyUsersMobileDevicesSearch = new ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    companyUsersMobileDevicesSearch = sqlExecute.Select<CompanyUsersMobileDevicesSearch>(pagingObj.GetExtender<CompanyUsersMobileDevicesSearch>(dbType.PGSQL));
                }
                return companyUsersMobileDevicesSearch;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchImei", "");
                return null;
            }
        }
    }
}
