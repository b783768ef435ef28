/*
 * Wraps a gift repository and a gift-attachment repository for marketplace code, adding company
 * scoping, soft-delete filtering, paging and error logging. Most methods catch exceptions, log
 * them through ErrorHandler.ErrorLog with a location tag and some context, and return null or 0
 * instead of throwing. The two search methods append company and is_deleted filters to the
 * caller's PagingQuery, let CATFilterAndWhere turn the filters into a where clause plus parameter
 * object, and run one data query and one count query with them. GetIGiftListdata combines gift
 * rows, a person's default name, reward totals and the delivery-option enum into one GiftDto.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.Marketplacenew.Giftrepo;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Extenders;
// Marketplacenew
namespace SELMELIN.Data.Services.Marketplacenew.GiftsServ
    {
    public class GiftsServices
        {
        // Private Property

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor sets this, using the separate file connection string
        /// and provider.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private Giftsrepository GiftsRepo { get; set; }
        private GiftAttachmentRepository GiftsAttachRepo { get; set; }
        //Constructor
        public GiftsServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
            {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            GiftsRepo = new Giftsrepository(dbconnstr, dbprovider, "id");
            GiftsAttachRepo = new GiftAttachmentRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
            }

        public GiftsServices(string dbConnString, string dbProvider)
            {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            GiftsRepo = new Giftsrepository(dbconnstr, dbprovider, "id");
            GiftsAttachRepo = new GiftAttachmentRepository(dbconnstr, dbprovider, "id");

            }

        /// <summary>
        /// Takes ready-made repositories; the connection string and provider fields stay unset on
        /// this path.
        /// </summary>
        public GiftsServices(Giftsrepository questionGroupRepo, GiftAttachmentRepository GiftsAttachRepo)
            {
            this.GiftsRepo = questionGroupRepo;
            this.GiftsAttachRepo = GiftsAttachRepo;
            }



        /// <summary>
        /// Passes straight to the repository; any exception is logged with the company ID and
        /// turned into null, so callers must check for null.
        /// </summary>
        public GiftsDetail UpsertGifts(GiftsDetail data, int personID, int companyID)
            {
            try
                {
                return GiftsRepo.UpsertGifts(data, personID, companyID);
                }
            catch (Exception ex)
                {
                ErrorHandler.ErrorLog(ex.Message, "Data:GiftsServices:UpsertGifts", "Company ID |" + companyID);
                return null;
                }
            }

        /// <summary>
        /// Returns the repository's count-like result, but 0 is also returned when the call throws,
        /// so a 0 alone does not tell the two apart.
        /// </summary>
        public int DeleteGifts(int id)
            {
            try
                {
                return GiftsRepo.DeleteGifts(id);
                }
            catch (Exception ex)
                {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GiftsServices:DeleteGifts", " ID : " + id);
                return 0;
                }
            }

        // check exist gift 
        public List<Gifts> IsExist_List(string title)
            {

            try
                {
                // The title goes into the parameter object and is bound as @title in the where
                // clause below.
                dynamic titleParam = new System.Dynamic.ExpandoObject();
                titleParam.title = title;
                // Exact name match, excluding soft-deleted rows and with no company filter, so a
                // gift of any company counts. No match gives an empty list; an exception gives
                // null.
                IEnumerable<Gifts> rows = GiftsRepo.GetData(titleParam, "name = @title and is_deleted = false ", pagingParams: (PagingParams<string>)null);
                return rows.ToList();
                }
            catch (Exception ex)
                {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:GiftsServices:IsExist_List", "");
                return null;
                }
            }

        /// <summary>
        /// Allows a sort column only if it matches a public property of Gifts, ignoring case,
        /// otherwise falls back to "id". For example "Name" is returned as "Name", "foo" becomes
        /// "id", and null or "" becomes "id". The caller's spelling is returned, not the
        /// property's.
        /// </summary>
        private static string OrderColumn(string sortField)
            {
            if (string.IsNullOrEmpty(sortField))
                {
                return "id";
                }
            return typeof(Gifts).GetProperties().Any(p => string.Equals(p.Name, sortField, StringComparison.OrdinalIgnoreCase)) ? sortField : "id";
            }

        /// <summary>
        /// Same flow as SearchGifts, with an extra "in" filter on id when ids is given.
        /// </summary>
        public dynamic SearchPriceListHeader(PagingQuery Paging, int companyID, string ids)
            {
            string whereClause = string.Empty;
            dynamic data = 0;

            dynamic objSearch = new System.Dynamic.ExpandoObject();
            int count = 0;

            // These filters go into the caller's own list, so reusing the same PagingQuery for
            // another call adds them a second time.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode(("false").ToString(), "is_deleted", "equals", ""));
            if (ids != null)
                {
                Paging.filter.Add(new FilterNode(ids.ToString(), "id", "in", ""));
                }

            // Int32.Parse throws on a non-numeric page index or size, and nothing here catches it.
            // An empty sortOrder sorts descending; any value other than exactly "DESC", such as
            // "desc", sorts ascending.
            PagingParams<string> pagingParams = new PagingParams<string>
                {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC"
                };

            if (Paging.filter.Count > 0)
                {
                // Fills objSearch and whereClause by reference; the same pair feeds both queries
                // below, so the count matches the filtered rows.
                CAT.CATFilterAndWhere.FiltersAndWhere(ref objSearch, ref whereClause, Paging);
                data = GiftsRepo.GetData(objSearch, whereClause, pagingParams: pagingParams);

                count = GiftsRepo.GetTotalCount(objSearch, whereClause, pagingParams: pagingParams);
                }
            else
                {
                count = GiftsRepo.GetTotalCount(null, pagingParams);
                data = GiftsRepo.GetData(null, pagingParams).ToList();
                }


            // Ceiling division for the page count: 45 rows with pageSize 10 gives (45 + 9) / 10 =
            // 5 pages, and 0 rows gives 0.
            return new
                {
                totalpages = ((count + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize)),
                totalRows = count,
                pageRows = data
                };

            }


        /// <summary>
        /// Paged search of one company's non-deleted gifts, returning an anonymous object with
        /// totalpages, totalRows and pageRows.
        /// </summary>
        public dynamic SearchGifts(PagingQuery Paging, int companyID)
            {
            string whereClause = string.Empty;
            dynamic data = 0;

            dynamic objSearch = new System.Dynamic.ExpandoObject();
            int count = 0;

            // Appended to the caller's filter list before the where clause is built, so client
            // filters and these two are combined.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode(("false").ToString(), "is_deleted", "equals", ""));

            PagingParams<string> pagingParams = new PagingParams<string>
                {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC"
                };

            if (Paging.filter.Count > 0)
                {
                CAT.CATFilterAndWhere.FiltersAndWhere(ref objSearch, ref whereClause, Paging);
                data = GiftsRepo.GetData(objSearch, whereClause, pagingParams: pagingParams);

                count = GiftsRepo.GetTotalCount(objSearch, whereClause, pagingParams: pagingParams);
                }
            else
                {
                count = GiftsRepo.GetTotalCount(null, pagingParams);
                data = GiftsRepo.GetData(null, pagingParams).ToList();
                }


            return new
                {
                totalpages = ((count + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize)),
                totalRows = count,
                pageRows = data
                };

            }

        public GiftsDetail GetIGiftdata(int id, int companyID)
            {
            try
                {

                GiftsDetail supplieritem = new GiftsDetail();
                // An id of 0 or below returns null without querying.
                if (id > 0)
                    {
                    return GiftsRepo.Getgiftsdata(id, companyID);

                    }
                else
                    {
                    return null;
                    }
                }
            catch (Exception ex)
                {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.GiftsServices:GetIGiftdata", "id: " + id);
                return null;
                }
            }

        /// <summary>
        /// Keeps at most one live attachment per gift and company by update: if a non-deleted one
        /// exists, its id is copied onto the incoming attachment so it is updated rather than
        /// inserted. The same object passed in is returned, and exceptions are not caught here.
        /// </summary>
        public GiftAttachment UpsertGiftImage(GiftAttachment attachment, int personID, int companyID)
            {

            GiftAttachment imageData =
                this.GiftsAttachRepo.GetData("is_deleted = false and gift_id=" + attachment.gift_id + " and company_id=" + companyID + ""
                ).FirstOrDefault();

            if (imageData != null)
                {
                attachment.id = imageData.id;
                }
            // When nothing was found but the incoming attachment already has a nonzero id, it is
            // updated under that id.
            if (attachment.id == 0)
                {
                this.GiftsAttachRepo.Insert(attachment);

                }
            else
                {
                this.GiftsAttachRepo.Update(attachment);

                }

            return attachment;
            }
        /// <summary>
        /// Filters by gift_id and company, not by the attachment's own id; returns the first
        /// non-deleted match or null.
        /// </summary>
        public GiftAttachment GetGiftAttachmentByID(int gift_id, int companyID)
            {
            return this.GiftsAttachRepo.GetData("is_deleted = false and gift_id=" + gift_id + " and company_id=" + companyID + "").FirstOrDefault();
            }




        /// <summary>
        /// Inserts directly without looking for an existing attachment; personID is used only in
        /// the log message.
        /// </summary>
        public GiftAttachment UploadImageForUnsavedGift(GiftAttachment attachment, int personID, int companyID)
            {
            try
                {

                return this.GiftsAttachRepo.Insert(attachment);
                }
            catch (Exception ex)
                {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:GiftService:UploadImageForUnsavedGift", string.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
                }


            }

        public GiftDto GetIGiftListdata(int companyID, int person_id)
            {
            try
                {

                // The default name is fetched before the company check; a null result becomes an
                // empty string.
                var getitem1 = GiftsRepo.GetdefaltPerson(person_id);
                string itemName;
                if (getitem1 == null)
                    {
                    itemName = "";
                    }
                else
                    {
                    itemName = getitem1;
                    }

                GiftDto result1 = new GiftDto();

                var deliverylist = new List<deliveryoptDTO>();

                // A companyID of 0 or below returns null instead of a GiftDto.
                if (companyID > 0)
                    {

                    // Builds one delivery option per enum value, with the enum's description as
                    // name and its numeric value as id.
                    foreach (POCOs.Enums.MarketPlaceOrderDeliveryOption item in Enum.GetValues(typeof(POCOs.Enums.MarketPlaceOrderDeliveryOption)))
                        {
                        deliveryoptDTO data = new deliveryoptDTO();
                        data.name = POCOs.Enums.GetEnumDescription(item);
                        data.id = (int)item;
                        deliverylist.Add(data);
                        }

                    result1.giftlist = GiftsRepo.GetgiftsList(companyID);
                    result1.poidefalt_name = itemName;
                    // Two separate reward queries for the person: loyalty_points from
                    // Getrewardbyuser and total_loyalty_points from GetAllrewardbyuser.
                    result1.loyalty_points = GiftsRepo.Getrewardbyuser(person_id);
                    result1.total_loyalty_points = GiftsRepo.GetAllrewardbyuser(person_id);
                    result1.delivery_options_list = deliverylist;
                    return result1;
                    }
                else
                    {
                    return null;
                    }
                }
            catch (Exception ex)
                {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.GiftsServices:GetIGiftListdata", "companyID: " + companyID);
                return null;
                }
            }
        }
    }
