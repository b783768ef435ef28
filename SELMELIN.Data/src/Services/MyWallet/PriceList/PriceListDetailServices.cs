/*
 * Wraps a price list detail repository so that most calls catch any exception, log it through
 * ErrorHandler and return a fallback value (null, 0 or false) instead of throwing. Most methods
 * hand their arguments straight to the repository. SearchPriceListDetail adds company and deletion
 * filters and builds paging and sort settings before querying. UpsertMultipalPriceListDetails
 * first checks the reward type date range when one is given, then looks for a record with the same
 * item, dates and header, and saves only when none is found. Rejected records are appended to a
 * text file whose path is fixed once per instance, and the input comes back with errorurl set to
 * that file name.
 */
using Microsoft.CSharp.RuntimeBinder;
using SELMELIN.Data.Repositories.Classes.MyWallet.PriceList;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.PriceList;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using SELMELIN.Utilities;
using System.IO;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Data.Entity;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet.PriceList
{
    public class PriceListDetailServices
    {
        /// <summary>
        /// Price List Details Import Error Logging
        /// </summary>
        private string filepath = HttpContext.Current.Request.MapPath("/Files/PricelistDetailserror/ImportDetailErrorList_" + DateTime.Now.Day + "" + DateTime.Now.Month + "" + DateTime.Now.Year + "_" + DateTime.Now.TimeOfDay.Hours + "" + DateTime.Now.TimeOfDay.Minutes + "" + DateTime.Now.TimeOfDay.Seconds + ".txt");


        #region CONSTRUCTOR
        private string dbconnstr
        { get; set; }
        private string dbprovider
        { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private PriceListDetailsRepsitory PricelistdetailRepo { get; set; }



        /// <summary>
        /// The first connection pair builds the repository and the second pair builds the
        /// NotificationService.
        /// </summary>
        public PriceListDetailServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            PricelistdetailRepo = new PriceListDetailsRepsitory(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Builds only the repository, so notificationsSrv stays null for instances made this way.
        /// </summary>
        public PriceListDetailServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            PricelistdetailRepo = new PriceListDetailsRepsitory(dbconnstr, dbprovider, "id");

        }

        /// <summary>
        /// Uses a repository supplied by the caller; dbconnstr, dbprovider and notificationsSrv all
        /// stay null here.
        /// </summary>
        public PriceListDetailServices(PriceListDetailsRepsitory questionGroupRepo)
        {
            this.PricelistdetailRepo = questionGroupRepo;
        }
        #endregion

        #region PriceListDetail Transaction Methods

        /// <summary>
        /// A null result means the repository threw and the error was logged with the company ID,
        /// so callers must check for null before using the saved record.
        /// </summary>
        public PriceListDetail_Detail UpsertPriceListDetails(PriceListDetail_Detail data, int personID, int companyID)
        {
            try
            {
                return PricelistdetailRepo.UpsertpricelistDetail(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PriceListDetailServices:UpsertPriceListDetails", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the repository throws; otherwise whatever value the repository's delete
        /// returns.
        /// </summary>
        public int DeletePriceListDeatil(int id)
        {
            try
            {
                return PricelistdetailRepo.DeletePriceListDetails(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:PriceListDetailServices:DeletePriceListDeatil", "ID : " + id);
                return 0;
            }
        }
        public List<PriceListDetail> IsExist_List(string title)
        {
            try
            {
                // Single quotes in the title are doubled before it goes into the literal, so a'b
                // becomes 'a''b'; a null title becomes an empty string and so matches rows with an
                // empty description. Rows marked deleted are excluded.
                return PricelistdetailRepo.GetData("pricelist_description = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                // Returning null here, rather than an empty list, lets callers tell a failed
                // lookup from one with no matches.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:PriceListDetailServices:IsExist_List", "");
                return null;
            }
        }
        public List<Generic_DropdownList> GetPriceListHeaderList(int company_id)
        {
            try
            {
                // Dropdown entries for one company, passed through from the repository, or null on
                // failure.
                return PricelistdetailRepo.GetPriceListDetailsList(company_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:PriceListDetailServices:GetPriceListHeaderList", "Company ID : " + company_id);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Has no try/catch, so repository errors and non-numeric pageIndex or pageSize values
        /// reach the caller. Returns an anonymous object holding pageCount, recordsTotal and data
        /// for a paged grid.
        /// </summary>
        public object SearchPriceListDetail(PagingQuery Paging, int companyID)
        {
            string whereCondition = string.Empty;
            dynamic data = 0;
            dynamic filterValues = new ExpandoObject();
            int recordsTotal = 0;

            // These nodes are appended to the caller's own filter list, limiting every search to
            // the given company and to rows not marked deleted; passing the same PagingQuery in
            // again appends them a second time.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // orderByDesc is true when sortOrder is null, empty or exactly "DESC"; any other
            // value, including "desc" or "ASC", sorts ascending. The sort column goes through
            // SortColumn.
            BTInfra.Data.PagingParams<string> pagingParams = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { SortColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills filterValues and whereCondition by reference from Paging.
                // The same pair then feeds both the page query and the total count, so the two
                // agree on which rows are counted.
                CAT.CATFilterAndWhere.FiltersAndWhere(ref filterValues, ref whereCondition, Paging);
                data = PricelistdetailRepo.GetData(filterValues, whereCondition, pagingParams: pagingParams);
                recordsTotal = PricelistdetailRepo.GetTotalCount(filterValues, whereCondition, pagingParams: pagingParams);
            }
            else
            {
                recordsTotal = PricelistdetailRepo.GetTotalCount(null, pagingParams);
                data = PricelistdetailRepo.GetData(null, pagingParams).ToList();

            }

            // This is a ceiling division: 45 records with a page size of 10 give (45 + 9) / 10 = 5
            // pages, and 0 records give 0 pages.
            int pageCount = (recordsTotal + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new { pageCount, recordsTotal, data };
        }

        /// <summary>
        /// Restricts the sort column to a property name declared on PriceListDetail.
        /// </summary>
        private static string SortColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField))
                return "id";
            // Matches the name case-insensitively but returns the property's declared spelling. An
            // empty sortField, or one with no matching property, falls back to "id".
            var property = typeof(PriceListDetail).GetProperties()
                .FirstOrDefault(p => string.Equals(p.Name, sortField, StringComparison.OrdinalIgnoreCase));
            return property != null ? property.Name : "id";
        }


        /// <summary>
        /// False comes back both when the repository reports false and when it throws; in the
        /// second case the exception is only logged.
        /// </summary>
        public bool UpdateStatus()
        {
            try
            {

                return PricelistdetailRepo.StatusUpdate();

            }
            catch (Exception Excep)
            {
                ErrorHandler.ErrorLog(Excep.Message, "SELMELIN.Data.Services:PriceListDetailServices:UpdateStatus", " ");
                return false;
            }

        }

        public PriceListDetail_Detail GetDetails(int id, int companyID)
        {
            try
            {
                // An id of zero or below returns null without calling the repository, the same
                // result as a failure.
                if (id > 0)
                {
                    return PricelistdetailRepo.GetEntries(id, companyID);
                }
                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.PriceListDetailServices:GetDetails:GetRule", "queid: " + id);
                return null;
            }
        }


        public List<PriceListDetail_Detail> GetAll(int cat_setting_id, string sortby, string order)
        {
            try
            {
                // cat_setting_id, sortby and order reach the repository unchanged.
                return PricelistdetailRepo.GetAll(cat_setting_id, sortby, order);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PriceListDetailServices:GetAll", "ID |" + cat_setting_id);
                return null;
            }
        }
        public RewardTypeDetDetail GetDateandtime(int id)
        {
            try
            {
                if (id > 0)
                {
                    return PricelistdetailRepo.GetrewardtypedetailsBytodatefromdate(id);
                }
                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.PriceListDetailServices:GetDateandtime", "id: " + id);
                return null;
            }
        }

        public RewardTypeDetDetail GetRewardDateandtime(int id, DateTime todate, DateTime fromdate)
        {
            try
            {
                if (id > 0)
                {
                    // Arguments go to the repository in the order id, todate, fromdate, matching
                    // this method's own parameters.
                    return PricelistdetailRepo.GetrewardBytodatefromdate(id, todate, fromdate);
                }
                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.PriceListDetailServices:GetDateandtime", "id: " + id);
                return null;
            }
        }

        public List<PriceListDetail_Detail> GetSamerecords(int itemid, DateTime fromdate, DateTime todate, int headerid)
        {
            try
            {
                // Looks for stored records with the same item, date range and header; an itemid of
                // zero or below returns null without a query.
                if (itemid > 0)
                {
                    return PricelistdetailRepo.GetpricelistBysamedata(itemid, fromdate, todate, headerid);
                }
                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.PriceListDetailServices:GetSamerecords", "id: " + itemid);
                return null;
            }
        }

        public PriceListDetail_Detail GetPricedata(int id, string type)
        {
            try
            {
                PriceListDetail_Detail data = new PriceListDetail_Detail();
                // An id of zero or below returns null; otherwise the repository's result for this
                // id and type is returned.
                if (id > 0)
                {
                    data = PricelistdetailRepo.Getprice(id, type);
                    return data;
                }
                return null;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.PriceListDetailServices:GetPricedata", "id: " + id);
                return null;
            }
        }


        /// <summary>
        /// Insert the data to database
        /// </summary>
        /// <param name="data"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>

        public PriceListDetail_Detail UpsertMultipalPriceListDetails(PriceListDetail_Detail data, int personID, int companyID)
        {
            // filepath was fixed when the instance was created, from HttpContext.Current and the
            // clock at that moment, so every rejection from one instance appends to the same file.
            // Its day, month, year and time parts are not zero-padded. Only the file name, not the
            // server path, is returned to callers through errorurl.
            var filename = Path.GetFileName(filepath);
            string newLine = Environment.NewLine + Environment.NewLine;
            var DataSaved = new List<PriceListDetail_Detail>();
            var getreward = new RewardTypeDetDetail();
            try
            {
                // A positive Reward_type_id ties the record to a reward type whose date range is
                // checked first; zero or below goes straight to the duplicate check.
                if (data.Reward_type_id > 0)
                {
                    // The repository receives date_to before date_from. A null result is treated
                    // as a date range mismatch, and the record is rejected in the else branch
                    // below.
                    getreward = PricelistdetailRepo.GetrewardBytodatefromdate(data.Reward_type_id, data.date_to, data.date_from);

                    if (getreward != null)
                    {

                        // Looks up records with the same item, date range and price list header;
                        // any match means the record is not saved.
                        DataSaved = PricelistdetailRepo.GetpricelistBysamedata(data.Item_ID, data.date_from, data.date_to, data.pricelist_header_id);
                        if (DataSaved.Count == 0)
                        {
                            DataSaved.Clear();
                            // This and the matching call further down are the only places where
                            // this method writes to the database; the saved record from the
                            // repository is returned.
                            return PricelistdetailRepo.UpsertpricelistDetail(data, personID, companyID);
                        }
                        else
                        {
                            // File.AppendText creates the file on first use and appends
                            // afterwards, so repeated rejections collect in one log per instance.
                            using (StreamWriter writer = File.AppendText(filepath))
                            {
                                var msg = "Log Written Date: " + (DateTime.Now).ToString() + newLine +
                                   "Error Message: This record already existed" +
                                 "From Date: " + data.date_from + newLine +
                                 "To date : " + data.date_to + newLine +
                                 "Item: " + data.title + newLine +
                                  "Reward Type: " + data.titlename + newLine;
                                writer.WriteLine("-----------Exception Details on  " + DateTime.Now.ToString() + "-----------------");
                                writer.WriteLine("-------------------------------------------------------------------------------------");
                                writer.WriteLine(newLine);
                                writer.WriteLine(msg);
                                writer.WriteLine("--------------------------------*End*------------------------------------------");
                                writer.WriteLine(newLine);
                                writer.Flush();
                                writer.Close();
                            };

                            // The caller gets its own input back with errorurl set, which is how a
                            // rejection is told apart from a successful save; no exception is
                            // thrown.
                            data.errorurl = filename;
                            return data;
                        }


                    }

                    else
                    {

                        // Records the date range mismatch with the item, reward type and both
                        // dates before the input is returned.
                        using (StreamWriter writer = File.AppendText(filepath))
                        {
                            var msg = "Log Written Date: " + (DateTime.Now).ToString() + newLine +
                               "Error Message: Pricelist date range is mismatched with reward type date range" + newLine +
                               "Item Type: " + data.title + newLine +
                               "Reward Type : " + data.titlename + newLine +
                               "From date: " + data.date_from + newLine +
                               "To date: " + data.date_to + newLine;

                            writer.WriteLine("-----------Exception Details on  " + DateTime.Now.ToString() + "-----------------");
                            writer.WriteLine("-------------------------------------------------------------------------------------");
                            writer.WriteLine(newLine);
                            writer.WriteLine(msg);
                            writer.WriteLine("--------------------------------*End*------------------------------------------");
                            writer.WriteLine(newLine);
                            writer.Flush();
                            writer.Close();
                        };

                        data.errorurl = filename;
                        return data;
                    }

                }

                else
                {
                    // Without a reward type, only the duplicate check decides whether the record
                    // is saved.
                    DataSaved = PricelistdetailRepo.GetpricelistBysamedata(data.Item_ID, data.date_from, data.date_to, data.pricelist_header_id);
                    if (DataSaved.Count == 0)
                    {

                        DataSaved.Clear();
                        return PricelistdetailRepo.UpsertpricelistDetail(data, personID, companyID);
                    }
                    else
                    {
                        using (StreamWriter writer = File.AppendText(filepath))
                        {
                            var msg = "Log Written Date: " + (DateTime.Now).ToString() + newLine +
                               "Error Message: This record already existed" +
                             "From Date: " + data.date_from + newLine +
                             "To date : " + data.date_to + newLine +
                             "Item: " + data.title + newLine +
                              "Reward Type: " + data.titlename + newLine;
                            writer.WriteLine("-----------Exception Details on  " + DateTime.Now.ToString() + "-----------------");
                            writer.WriteLine("-------------------------------------------------------------------------------------");
                            writer.WriteLine(newLine);
                            writer.WriteLine(msg);
                            writer.WriteLine("--------------------------------*End*------------------------------------------");
                            writer.WriteLine(newLine);
                            writer.Flush();
                            writer.Close();
                        };
                        data.errorurl = filename;
                        return data;
                    }


                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failure to write the log file, ends with a null
                // result after logging.
                ErrorHandler.ErrorLog(ex.Message, "Data:PriceListDetailServices:UpsertPriceListDetails", "Company ID |" + companyID);
                return null;
            }
        }

    }
}
