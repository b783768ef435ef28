/*
 * Makes the categories stored for a marketplace item match a requested list, comparing only
 * item_category_id. Stored rows not in the request are deleted, stored rows that are requested are
 * upserted again, and requested ids with no stored row are added. Audit users come from
 * CurrentProfile.LoginUser. The saved set is then reloaded and returned, or null on error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Messaging;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using SELMELIN.Data;
using BTInfra.Data;
using SELMELIN.POCOs.MarketPlaceItem;
using Npgsql;
using Microsoft.AspNet.Identity.EntityFramework;

namespace SELMELIN.Data.Services.MarketPlaceItem
{
    public class ItemMultipleCategoryService
    {
        #region Objects, Local Variables, Other Initializations
        string dbconnstr { get; set; }
        string dbprovider { get; set; }
        NotificationService notificationsSrv { get; set; }
        ItemMultipleCategoryRepository itemMultipleCategoryRepo { get; set; }
        /// <summary>
        /// The four-argument constructor also builds a notification service on the files
        /// connection.
        /// </summary>
        public ItemMultipleCategoryService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            itemMultipleCategoryRepo = new ItemMultipleCategoryRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public ItemMultipleCategoryService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            itemMultipleCategoryRepo = new ItemMultipleCategoryRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes a ready-made repository; the connection fields and notificationsSrv stay null.
        /// </summary>
        public ItemMultipleCategoryService(ItemMultipleCategoryRepository itemMultipleCategoryRepo)
        {
            this.itemMultipleCategoryRepo = itemMultipleCategoryRepo;
        }


        #endregion
        /// <summary>
        /// Example: stored categories {1, 2} and requested {2, 3} give kept {2}, add {3} and delete
        /// {1}, and the reload returns rows for 2 and 3.
        /// </summary>
        public List<ItemMultipleCategory> SaveItemMultipleCategory(List<ItemMultipleCategory> itemMultipleCategory, int ItemID, int personID, int companyID)
        {
            try
            {
                var existingSuggestions = new List<ItemMultipleCategory>();

                existingSuggestions = itemMultipleCategoryRepo.GetExistingItemCategory(companyID, ItemID);

                if (existingSuggestions != null)
                {
                    // Only item_category_id is taken from the caller's objects. The new objects
                    // below carry nothing else, so other fields the caller set are dropped.
                    var newSuggestionIds = itemMultipleCategory.Select(x => x.item_category_id).ToList();

                    var newSuggestions = new List<ItemMultipleCategory>();

                    foreach (var suggestion in newSuggestionIds)
                    {
                        newSuggestions.Add(new ItemMultipleCategory { item_category_id = suggestion });
                    }

                    // Kept entries are the stored objects themselves, with their ids, so the
                    // upsert below updates those rows. A requested id that appears twice is still
                    // matched once here, but it would produce two entries in addList if it is new.
                    var keptList = existingSuggestions.Where(ea => newSuggestions.Any(na => na.item_category_id == ea.item_category_id)).ToList();
                    var addList = newSuggestions.Where(na => !existingSuggestions.Any(ea => ea.item_category_id == na.item_category_id)).ToList();


                    // Deletes run before any upsert, for each stored row whose category is absent
                    // from the request.
                    foreach (var data in existingSuggestions.Where(ea => !newSuggestions.Any(na => na.item_category_id == ea.item_category_id)).ToList())
                    {
                        itemMultipleCategoryRepo.Delete(data);
                    }
                    foreach (var lstObjCategory in keptList)
                    {
                        lstObjCategory.item_id = ItemID;
                        lstObjCategory.company_id = companyID;
                        lstObjCategory.last_update = System.DateTime.Now;
                        // Both audit users come from the logged-in profile, not from personID, so
                        // a current login user must be present. create_date and create_user are
                        // reset on kept rows as well.
                        lstObjCategory.last_user = CurrentProfile.LoginUser.person_id;
                        lstObjCategory.create_user = CurrentProfile.LoginUser.person_id;
                        lstObjCategory.create_date = System.DateTime.Now;
                        itemMultipleCategoryRepo.UpsertItemMultipleCategory(lstObjCategory, personID, companyID);
                    }

                    // New rows get the item, company and audit fields here because the objects
                    // built above hold only item_category_id.
                    foreach (var lstObj in addList)
                    {
                        lstObj.item_id = ItemID;
                        lstObj.company_id = companyID;
                        lstObj.last_update = System.DateTime.Now;
                        lstObj.last_user = CurrentProfile.LoginUser.person_id;
                        lstObj.create_user = CurrentProfile.LoginUser.person_id;
                        lstObj.create_date = System.DateTime.Now;
                        itemMultipleCategoryRepo.UpsertItemMultipleCategory(lstObj, personID, companyID);
                    }

                }
                else
                {
                    foreach (var data in existingSuggestions.ToList())
                    {
                        itemMultipleCategoryRepo.Delete(data);
                    }

                }

                // Reloads from the repository so the caller sees the stored rows, including ids
                // given to new rows.
                return itemMultipleCategoryRepo.GetExistingItemCategory(companyID, ItemID);

            }
            catch (Exception e)
            {
                // The log entry records both the company id and the item id; the method then
                // returns null.
                ErrorHandler.ErrorLog(e.Message, "Data:ItemMultipleCategoryService:SaveItemMultipleCategory", "Company ID: " + companyID + " Item ID: " + ItemID);
                return null;
            }
        }

    }
}
