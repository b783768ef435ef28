/*
 * Passes shopping cart operations through to a cart repository. These cover adding or updating a
 * cart line, removing it, changing its quantity, listing a company's cart, cart totals, a lookup
 * of one cart product and an account check. Every wrapper except placeorder catches any exception,
 * logs it with a method tag and key argument, and returns a neutral value (null, 0 or false).
 * Callers therefore cannot tell a failure from an empty or zero result. placeorder lets exceptions
 * reach its caller.
 */
using SynoTo.Data;
using System;
using System.Collections.Generic;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using SELMELIN.POCOs.MyWallet.Product;
using System.Dynamic;
using SELMELIN.Data.Services.CAT;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using log4net;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    public class MyWalletProductCartService
    {

         private string dbconnstr { get; set; }

         private string dbprovider { get; set; }

         private NotificationService notificationsSrv { get; set; }

         private MyWalletProductCartRepository productCartRepo { get; set; }

         /// <summary>
         /// The repository uses the first connection string and provider; the second pair is used
         /// only for the notification service.
         /// </summary>
         public MyWalletProductCartService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
         {
             this.dbconnstr = dbConnString;
             this.dbprovider = DbProvider;
             productCartRepo = new MyWalletProductCartRepository(dbconnstr, dbprovider, "id");
             notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
         }

         public MyWalletProductCartService(string dbConnString, string dbProvider)
         {
             dbconnstr = dbConnString;
             dbprovider = dbProvider;
             productCartRepo = new MyWalletProductCartRepository(dbconnstr, dbprovider, "id");

         }

         /// <summary>
         /// Uses the given repository as the cart repository; the connection string and provider
         /// fields stay unset.
         /// </summary>
         public MyWalletProductCartService(MyWalletProductCartRepository questionGroupRepo)
         {
             productCartRepo = questionGroupRepo;

         }

         public MyWalletProductCartDetail UpsertProductInCart(MyWalletProductCartDetail data, int personID, int companyID)
         {
             try
             {
                 return productCartRepo.UpsertProductInCart(data, personID, companyID);
             }
             catch (Exception ex)
             {
                 ErrorHandler.ErrorLog(ex.Message, "Data: MyWalletProductCartService:UpsertProductInCart", "Company ID |" + companyID);
                 return null;
             }
         }



         public int DeleteProductFromCart(int id)
         {
             try
             {
                 return productCartRepo.DeleteProductFromCart(id);

             }
             catch (Exception ex)
             {

                 ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: MyWalletProductCartService:DeleteProductFromCart", "ID : " + id);
                 return 0;
             }
         }


         /// <summary>
         /// On an exception the result is 0, the same value a caller sees when the repository
         /// itself returns 0, so 0 alone does not show a failure.
         /// </summary>
         public int UpdateProductQtyInCart(int id, int value)
         {
             try
             {
                 return productCartRepo.UpdateProductQtyInCart(id, value);

             }
             catch (Exception ex)
             {

                 ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: MyWalletProductCartService:UpdateProductQtyInCart", "ID : " + id);
                 return 0;
             }
         }

         public List<MyWalletProductCart> GetMarketplaceProductCartList(int CompanyID)
         {
             try
             {
                return productCartRepo.GetMarketplaceProductCartList(CompanyID);
             }
             catch (Exception ex)
             {

                 ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetMarketplaceProductCartList", "");
                 return null;
             }
         }
         /// <summary>
         /// Returns the repository's int for this product, company and person, or 0 after a logged
         /// exception; the log context records only the product id.
         /// </summary>
         public int GetCartProductByID(int productid, int companyid,int personID)
         {
             try
             {
                 return productCartRepo.GetCartProductByID(productid, companyid,personID);

             }
             catch (Exception ex)
             {

                 ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: MyWalletProductService:GetCartProductByID", "ID : " + productid);
                 return 0;
             }
         }

         /// <summary>
         /// Like GetMarketplaceProductCartList, a failure returns null rather than an empty list,
         /// so callers must check for null.
         /// </summary>
         public List<MyWalletProductCart> GetTotalCartPrice(int CompanyID)
         {
             try
             {
                return productCartRepo.GetTotalCartPrice(CompanyID);
             }
             catch (Exception ex)
             {

                 ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetTotalCartPrice", "");
                 return null;
             }
         }
         /// <summary>
         /// A logged exception yields false, so false can mean either a negative repository answer
         /// or a failure.
         /// </summary>
         public bool GetAccountDetailByID(int CompanyID)
         {
             try
             {
                return productCartRepo.GetAccountDetailByID(CompanyID);
             }
             catch (Exception ex)
             {

                 ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletProductService:GetAccountDetailByID", "");
                 return false;
             }
         }
         /// <summary>
         /// There is no try here, so an exception from placing the order propagates, unlike every
         /// other method of this service.
         /// </summary>
         public bool placeorder(int companyid, int personid)
         {
             return productCartRepo.placeorder(companyid, personid);
         }
         

    }
}
