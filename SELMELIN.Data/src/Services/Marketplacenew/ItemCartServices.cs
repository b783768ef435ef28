/*
 * Wraps an item-cart repository so that callers get null, 0 or false instead of an exception, and
 * each caught failure is logged through ErrorHandler with a context string. The string
 * constructors build the repository from a connection string and provider with "id" as the key
 * column; another constructor takes a ready-made repository. The search method appends company and
 * not-deleted filters to the caller's paging query, turns them into a where clause, and returns
 * one page with its total and page counts. The API methods scope their work to the person and
 * company they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SynoTo.Data;
using SELMELIN.POCOs.MarketplaceNew;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class ItemCartServices
    {

        /// <summary>
        /// Set only by the string constructors, so it stays null when the repository is injected.
        /// </summary>
        private string dbconnstr { get; set; }

        /// <summary>
        /// The database provider for the connection string.
        /// </summary>
        private string dbprovider { get; set; }


        /// <summary>
        /// Notifications Service instance.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private SELMELIN.Data.Repositories.Classes.Marketplacenew.ItemCartRepository itemCartRepo { get; set; }

        /// <summary>
        /// Only this form also creates a NotificationService on the second connection; the other
        /// constructors leave notificationsSrv null.
        /// </summary>
        public ItemCartServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            itemCartRepo = new SELMELIN.Data.Repositories.Classes.Marketplacenew.ItemCartRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        

        public ItemCartServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            itemCartRepo = new SELMELIN.Data.Repositories.Classes.Marketplacenew.ItemCartRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// The repository is used as given, so dbconnstr and dbprovider stay null.
        /// </summary>
        public ItemCartServices(Repositories.Classes.Marketplacenew.ItemCartRepository questionGroupRepo)
        {
            itemCartRepo = questionGroupRepo;
        }

        /// <summary>
        /// Returns the repository's result, or null after logging with the company ID if the call
        /// throws.
        /// </summary>
        public ItemCartDetail UpsertItemCart(ItemCartDetail data, int personID, int companyID)
        {
            try
            {
                return itemCartRepo.UpsertItemCart(data, personID, companyID);
               
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCartServices:UpsertItemCart", "Company ID |" + companyID);
                return null;
            }
        }


        /// <summary>
        /// A 0 comes back both on exception and whenever the repository itself returns 0, so
        /// callers cannot tell the two apart.
        /// </summary>
        public int DeleteItemcart(int id)
        {
            try
            {
                return itemCartRepo.DeletItemcart(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemCartServices:DeleteItemcart", "ID : " + id);
                return 0;
            }
        }


     
        public List<ItemCart> IsExist_List(string code)
        {
            try
            {
                // Single quotes are doubled so the code stays inside the SQL literal (O'Neil
                // becomes 'O''Neil'), and a null code is searched as an empty string; only rows
                // not marked deleted match.
                return itemCartRepo.GetData("code = '" + (code ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ").ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemCartServices:IsExist_List", "");
                return null;
            }
        }


        public object SearchItemCart(PagingQuery Paging, int companyID)
        {
            var filters = string.Empty;
            object itemcart = 0;
            dynamic whereClause = new System.Dynamic.ExpandoObject();
            var t = 0;

            // Both filters are added to the caller's own Paging.filter list, so passing the same
            // object twice adds them twice.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
           
            // pageIndex and pageSize are parsed with int.Parse, which throws on non-numeric text
            // that nothing here catches; an empty sortOrder or exactly "DESC" sorts descending,
            // and any other value, including "desc", sorts ascending.
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : Paging.sortOrder == "DESC" ? 1 : 0) == 1 ? true : false
            };


            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills whereClause and filters by ref, and the same pair goes to
                // GetData and GetTotalCount so the count matches the filtered rows.
                CAT.CATFilterAndWhere.FiltersAndWhere(ref whereClause, ref filters, Paging);
                itemcart = itemCartRepo.GetData(whereClause, filters, pagingParams: pagingParams);
                t = itemCartRepo.GetTotalCount(whereClause, filters, pagingParams: pagingParams);
            }
            else
            {
                t = itemCartRepo.GetTotalCount(pagingParams: pagingParams);
                itemcart = itemCartRepo.GetData(pagingParams: pagingParams).ToList();
            }

            // Ceiling division: t = 45 and pageSize = 10 give (45 + 9) / 10 = 5 pages; t = 0 gives
            // 0. A pageSize of 0 throws DivideByZeroException.
            var totalPages = (t + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);

            // In the filtered branch itemcart holds GetData's result without ToList.
            return new
            {
                totalPages = totalPages,
                totalCount = t,
                itemcart = itemcart
            };
        }

        public int UpdateItemReview(int id)
        {
            try
            {
                return itemCartRepo.UpdateItemCart(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemCartServices:SearchItemCart", " ID : " +  id);
                return 0;
            }
        }

        /// <summary>
        /// Builds a cart row from the DTO for this person; if CheckByItemid finds the item for the
        /// person, its quantity is updated and the returned id kept in cart.id, otherwise the row
        /// is inserted. Returns true unless something throws; the insert's result is not checked.
        /// </summary>
        public bool UpsertItemCartbyApi(itemcartDTO data, int personID, int companyID)
        {
            ItemCartDetail cart = new ItemCartDetail();
            try
            {
                  cart.item_id = data.item_id;
                  cart.person_id = personID;
                  cart.quantity = data.quantity;
                   
                if (itemCartRepo.CheckByItemid(data.item_id, cart.person_id) == true)
                {
                    int newid = itemCartRepo.UpdateItemQuantity(data.item_id, data.quantity, personID, companyID);
                    cart.id = newid;
                }
                else
                {
                    itemCartRepo.UpsertItemCart(cart, personID, companyID);
                }
                 

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCartServices:UpsertItemCartbyApi", "Company ID |" + companyID);
                return false;
            }
        }
         

        public bool  DeleteItemcartByAPI(int id , int companyid, int person_id)
        {
            try
            {
                // Deletion happens only when a row matches the id, person and company together;
                // otherwise false is returned without deleting.
                var cartItem = itemCartRepo.GetData("id = " + id + " and person_id = " + person_id + " and company_id = " + companyid).FirstOrDefault();
                if (cartItem == null)
                {
                    return false;
                }

                return itemCartRepo.DeletItemcartByAPI(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ItemCartServices:DeleteItemcartByAPI", "ID : " + id);
                return false ;
            }
        }

     

        /// <summary>
        /// The list starts empty and is replaced by the repository's result; an exception yields
        /// null rather than an empty list.
        /// </summary>
        public List<itemcartView> GetItemCart(int Persion_Id,int company_id)
        {
            List<itemcartView> itemcart = new List<itemcartView>();
            try
            {
                itemcart = itemCartRepo.GetItemCart(Persion_Id, company_id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemCartServices:GetItemCart", "Persion_Id : " + Persion_Id);
                return null;
            }

            return itemcart;
        }
        
    }
}
