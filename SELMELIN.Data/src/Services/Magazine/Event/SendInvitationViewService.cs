/*
 * Serves a paged search over invitation view records through an InvitationViewRepository. The
 * search appends company and "not deleted" filters to the caller's PagingQuery and turns all
 * filters into a where clause and parameters with CATFilterAndWhere. That clause drives both the
 * page query and the total count, and the method returns the page with page and row totals.
 */
namespace SELMELIN.Data.Services.Magazine.Event
{
    #region using
    using System.Collections.Generic;
    using SELMELIN.POCOs;
    using System.Net.Mail;
    using System.Linq;
    using System;
    using System.Dynamic;
    using SELMELIN.Data.Repositories.Classes.Magazine;
    using SELMELIN.POCOs.CAT;
    using Binarytree.Data;
    using SELMELIN.Data.Services.CAT;
    using Binarytree.Data.Extenders;

    #endregion using

    /// <summary>
    /// Search service for invitation views. A notification service is created only when the
    /// four-argument constructor is used.
    /// </summary>
    public class SendInvitationViewService
    {
        #region [services]

        /// <summary>
        /// To get DB connection string,
        /// </summary>
        private string dbconnstr { get; set; }

        /// <summary>
        /// To get DB provider,
        /// </summary>
        private string dbprovider { get; set; }

        /// <summary>
        ///  notifications.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// repository.
        /// </summary>
        private InvitationViewRepository invitationViewRepo { get; set; }

        #endregion [services]

        #region [constructor]

        /// <summary>
        /// Constructor with essential parameters
        /// </summary>
        /// <param name="dbConnString"></param>
        /// <param name="DbProvider"></param>
        /// <param name="dbConnStringFiles"></param>
        /// <param name="dbProviderFiles"></param>
        public SendInvitationViewService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.invitationViewRepo = new InvitationViewRepository(dbconnstr, dbprovider, "id");
            // Only this constructor creates the notification service, from the file-store
            // connection and provider.
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public SendInvitationViewService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;

            this.invitationViewRepo = new InvitationViewRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Despite its name, the parameter is an InvitationViewRepository. Only the repository is
        /// set, and the connection fields stay unset.
        /// </summary>
        public SendInvitationViewService(InvitationViewRepository questionGroupRepo)
        {
            this.invitationViewRepo = questionGroupRepo;
        }

        #endregion [constructor]

        /// <summary>
        ///  search investation,
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public object SearcInvetationView(PagingQuery Paging, int companyID)
        {
            string filter = string.Empty;
            object searchResult = 0;
            dynamic dynamicObject3 = new ExpandoObject();
            int totalCount = 0;

            // Filters are appended to the caller's PagingQuery in place. Reusing the same
            // PagingQuery for another call therefore adds duplicate company and is_deleted
            // filters.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Int32.Parse throws on a non-numeric page index or size. Sorting falls back to "id",
            // and the order is descending unless sortOrder is given and differs from "DESC", so
            // "ASC" sorts ascending.
            BTInfra.Data.PagingParams<string> filterForResultsCount = new BTInfra.Data.PagingParams<string>
             {
                 pageIndex = Int32.Parse(Paging.pageIndex),
                 pageSize = Int32.Parse(Paging.pageSize),
                 orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                 orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) || Paging.sortOrder == "DESC") ? true : false
             };

            if (Paging.filter.Count > 0)

            {
                // FiltersAndWhere writes the where-clause text and its parameter object through
                // ref. Data and count then use the same pair, so the count matches the filtered
                // rows.
                CATFilterAndWhere.FiltersAndWhere(ref dynamicObject3, ref filter, Paging);
                searchResult = invitationViewRepo.GetData(dynamicObject3, filter, pagingParams: filterForResultsCount);
                totalCount = (invitationViewRepo.GetTotalCount(dynamicObject3, filter, pagingParams: filterForResultsCount));
            }
            else
            {
                totalCount = invitationViewRepo.GetTotalCount(null, filterForResultsCount);

                searchResult = invitationViewRepo.GetData(null, filterForResultsCount).ToList();
            }
            // totalPages rounds up. For example, 45 rows at page size 20 gives (45 + 19) / 20 = 3
            // pages, and a page size of 0 throws DivideByZeroException.
            return new { totalPages = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), totalCount, searchresults = searchResult };
        }
    }
}
