/*
 * Wraps a CAT group repository with save, delete, a duplicate-title lookup, a company dropdown
 * list and a paged search. Simple calls forward to the repository inside try blocks that log
 * through ErrorHandler and return null or 0 on failure. The paged search adds company and deletion
 * filters, builds a shared where clause and parameter object, then loads one page and a total
 * count. It checks the requested sort column itself before passing it on.
 */
using System;
using SELMELIN.Utilities;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data;
using System.Collections.Generic;
using CAT = SELMELIN.POCOs.CAT;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Dynamic;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Classes.CAT;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class CATGroup_B_Service
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor sets this; it stays null otherwise.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private CATGroup_B_Repository catGroupRepo { get; set; }


        public CATGroup_B_Service(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.catGroupRepo = new CATGroup_B_Repository(this.dbconnstr, this.dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATGroup_B_Service(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.catGroupRepo = new CATGroup_B_Repository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// Takes a ready repository, so the connection details and notification service remain
        /// null.
        /// </summary>
        public CATGroup_B_Service(CATGroup_B_Repository questionGroupRepo)
        {
            this.catGroupRepo = questionGroupRepo;
        }

        public POCOs.CAT.CATGroup_BDetail UpsertquestionGroup(POCOs.CAT.CATGroup_BDetail data, int personID, int companyID)
        {
            try
            {
                // A null result can come from the repository itself or from a logged exception.
                return catGroupRepo.UpsertquestionGroup(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATGroup_B_Service:UpsertquestionGroup", "Company ID |" + companyID);
                return null;
            }
        }

        public int DeletequestionGroup(int questionGroupId)
        {
            try
            {
                // Returns 0 after logging when the repository throws.
                return catGroupRepo.DeletequestionGroup(questionGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATGroup_B_Service:DeletequestionGroup", "question Group ID : " + questionGroupId);
                return 0;
            }
        }

        public List<POCOs.CAT.CATGroup_B> IsExist_List(string title)
        {
            try
            {
                // A null title becomes empty, and single quotes are doubled before the title is
                // placed between quotes in the where string; It's becomes It''s.
                string safeTitle = (title ?? string.Empty).Replace("'", "''");
                // Matches by exact title, and only rows not marked deleted.
                return catGroupRepo.GetData("title = '" + safeTitle + "' and is_deleted = false", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATGroup_B_Service:IsExist_List", "");
                return null;
            }
        }

        public List<POCOs.Generic_DropdownList> GetCATGroupList(int company_id)
        {
            try
            {
                return catGroupRepo.GetCATGroupList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLibraryBService:GetLibraryGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Not wrapped in try, so a parse failure of pageIndex or pageSize, or a pageSize of 0 in
        /// the page count, throws to the caller. The two filters below are added to the passed-in
        /// Paging, so the caller's list grows on every call.
        /// </summary>
        public dynamic SearchCATGroup(PagingQuery Paging,int companyID)
        {
            string wherestr = string.Empty;
            dynamic result = 0;
            dynamic paramlist = new ExpandoObject();
            int totalrecords = 0;

            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // The sort field is used only if it is a plain identifier (a letter or underscore
            // first, then letters, digits or underscores), because it is passed on as a column
            // name; created_at passes, while "title desc" or an empty value falls back to id.
            // Descending is the default unless sortOrder is set to something other than DESC.
            BTInfra.Data.PagingParams<string> pagingParams = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>
                {
                    (String.IsNullOrEmpty(Paging.sortField) || !Regex.IsMatch(Paging.sortField, "^[A-Za-z_][A-Za-z0-9_]*$")) ? "id" : Paging.sortField
                },
                orderByDesc = ((String.IsNullOrEmpty(Paging.sortOrder)) ? 1 : ((Paging.sortOrder == "DESC") ? 1 : 0)) == 1 ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // Builds the parameter object and where string that the page query and the count
                // both use.
                CATFilterAndWhere.FiltersAndWhere(ref paramlist, ref wherestr, Paging);
                result = catGroupRepo.GetData(paramlist, wherestr, pagingParams: pagingParams);
                totalrecords = catGroupRepo.GetTotalCount(paramlist, wherestr, pagingParams: pagingParams);
            }
            else
            {
                totalrecords = catGroupRepo.GetTotalCount(null, pagingParams);
                result = catGroupRepo.GetData(null, pagingParams).ToList();
            }

            // Rounds up: 41 records at pageSize 10 gives (41 + 9) / 10 = 5 pages.
            int totalpages = (totalrecords + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize);

            // Returned as dynamic, so callers read these members by name at run time.
            return new { TotalPages = totalpages, TotalRecords = totalrecords, Records = result };
        }
    }
}
