/*
 * Service over VatRepository for VAT records: upsert, delete, update by id, fetch one record or a
 * company's default, check whether a code is in use, and a paged company-scoped search. Apart from
 * the constructors and the search, each method catches exceptions, logs them and returns null or 0
 * instead. A null or 0 result can therefore mean either a failure or no data. The search adds
 * company and not-deleted filters, validates the sort field and returns the page with total and
 * page counts.
 */
using BTInfra.Data;
using Dapper;
using Newtonsoft.Json;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MarketplaceNew;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class VatServices
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.Marketplacenew.VatRepository vatRepo { get; set; }


        #region Constructors

        /// <summary>
        /// Also creates a notification service from the second connection pair; the other
        /// constructors leave notificationsSrv null.
        /// </summary>
        public VatServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.vatRepo = new VatRepository(dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public VatServices(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.vatRepo = new VatRepository(dbconnstr, dbprovider, "id");
        }

        public VatServices(SELMELIN.Data.Repositories.Classes.Marketplacenew.VatRepository questionGroupRepo)
        {
            this.vatRepo = questionGroupRepo;
        }

        #endregion


        /// <summary>
        /// A failure is logged with the company id and reported as null.
        /// </summary>
        public MarketplaceVat_Detail UpsertVat(MarketplaceVat_Detail data, int personID, int companyID)
        {
            try
            {
                return vatRepo.UpsertVat(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:VatServices:UpsertRewardType", "Company ID |" + companyID);
                return null;
            }
        }

        public int DeleteVat(int id)
        {
            try
            {
                return vatRepo.DeleteVat(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:VatServices:DeleteRewardType", "question Group ID : " + id);
                return 0;
            }
        }

        /// <summary>
        /// Finds non-deleted VAT rows whose code equals the argument, with no company condition and
        /// no paging, so codes from every company count. An empty list means the code is unused,
        /// while null means the query threw.
        /// </summary>
        public List<MarketplaceVat> IsExist_List(string code)
        {
            try
            {
                dynamic _values = new ExpandoObject();
                _values.code = code;
                // The null is cast to PagingParams<string> so the overload picked at run time,
                // where it is chosen because _values is dynamic, has a type to match.
                IEnumerable<MarketplaceVat> list = vatRepo.GetData(_values, "code = @code and is_deleted = false ", pagingParams: (PagingParams<string>)null);
                return list.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:VatServices:IsExist_List", "");
                return null;
            }
        }

        /// <summary>
        /// Same whitelist as elsewhere: "rate" or "v.rate" are kept, while "rate desc" or an empty
        /// value become "id".
        /// </summary>
        private static string SortColumn(string sortField)
        {
            return !string.IsNullOrEmpty(sortField) && Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$") ? sortField : "id";
        }

        public dynamic SearchVat(PagingQuery Paging,int companyID)
        {
            string _filter = string.Empty;
            dynamic data = 0;
            dynamic _values = new ExpandoObject();
            int TotalCount = 0;
            // Appended to the caller's PagingQuery filter list, so that object is changed by the
            // call.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // Non-numeric pageIndex or pageSize makes Int32.Parse throw out of this method. A
            // missing sortOrder or exactly "DESC" sorts descending, and anything else sorts
            // ascending.
            PagingParams<string> _pagingParams = new PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { SortColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // Fills _filter with the WHERE text and _values with its parameters, and the page
                // query and the count both use them.
                CATFilterAndWhere.FiltersAndWhere(ref _values, ref _filter, Paging);
                data = vatRepo.GetData(_values, _filter, pagingParams: _pagingParams);
                TotalCount = vatRepo.GetTotalCount(_values, _filter, pagingParams: _pagingParams);
            }
            else
            {
                TotalCount = vatRepo.GetTotalCount(null, _pagingParams);
                data = vatRepo.GetData(null, _pagingParams).ToList();

            }
            // Rounds pages up: 21 rows at 10 per page give (21 + 9) / 10 = 3.
            return new { TotalPages = (TotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), TotalCount = TotalCount, Data = data };
        }

        /// <summary>
        /// Only forwards the id to UpdateVat; an exception becomes a logged 0.
        /// </summary>
        public int UpdateAppconfiguration(int id)
        {
            try
            {
                return vatRepo.UpdateVat(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:VatServices:DeleteRewardType", "question Group ID : " + id);
                return 0;
            }
        }

        /// <summary>
        /// The choice of default record is left to GetDefaultVat; a failure returns null after
        /// logging.
        /// </summary>
        public MarketplaceVat_Detail GetDefaultConfiguration(int company_id)
        {
            try
            {
                return vatRepo.GetDefaultVat(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:VatServices:GetDefaultConfiguration", "Company ID : " + company_id);
                return null;
            }
        }

        public MarketplaceVat_Detail GetVat(int id, int companyID)
        {
            try
            {
                MarketplaceVat_Detail group = new MarketplaceVat_Detail();

                // An id of zero or less returns null without querying, so null covers a missing
                // id, a failed lookup and an exception.
                if (id > 0)
                {
                    return vatRepo.GetVat(id, companyID);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.VatServices:QuestionService:GetRule", "queid: " + id);
                return null;
            }
        }

    }
}
