/*
 * Manages a company's product custom field settings and the roles allowed to see each one. It
 * holds two repositories: one for the settings and one for visibility rows keyed by setting id and
 * role id. Reading and single upserts go straight to the settings repository. The list upsert
 * seeds a fixed default set when it is given an empty list, and it grants each new setting to all
 * roles. The visibility methods read or reconcile the role rows of one setting. Every public
 * method catches exceptions, logs them and returns null or false instead of throwing.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    public class MyWalletProductCustomFieldSettingService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private MyWalletProductCustomFieldSettingRepository ProductCustomFieldSettingRepo { get; set; }
        private MyWalletProductCustomFieldRoleVisibleRepository ProductCustomFieldRoleVisibleRepo { get; set; }
        /// <summary>
        /// Both repositories share the main connection string and provider, and the notification
        /// service uses the files connection. The two-argument overload leaves the notification
        /// service null, and the repository overload leaves the connection fields null.
        /// </summary>
        public MyWalletProductCustomFieldSettingService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.ProductCustomFieldSettingRepo = new MyWalletProductCustomFieldSettingRepository(this.dbconnstr, this.dbprovider, "id");
            this.ProductCustomFieldRoleVisibleRepo = new MyWalletProductCustomFieldRoleVisibleRepository(this.dbconnstr, this.dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public MyWalletProductCustomFieldSettingService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.ProductCustomFieldSettingRepo = new MyWalletProductCustomFieldSettingRepository(this.dbconnstr, this.dbprovider, "id");
            this.ProductCustomFieldRoleVisibleRepo = new MyWalletProductCustomFieldRoleVisibleRepository(this.dbconnstr, this.dbprovider, "id");
        }
        public MyWalletProductCustomFieldSettingService(MyWalletProductCustomFieldSettingRepository ProductCustomFieldSettingRepo, MyWalletProductCustomFieldRoleVisibleRepository ProductCustomFieldRoleVisibleRepo)
        {
            this.ProductCustomFieldSettingRepo = ProductCustomFieldSettingRepo;
            this.ProductCustomFieldRoleVisibleRepo = ProductCustomFieldRoleVisibleRepo;
        }

        #region DQL
        /// <summary>
        /// Returns the repository's settings for the company, or null after logging when the query
        /// throws.
        /// </summary>
        public List<MyWalletProductCustomFieldSetting> GetMyProductCustomFieldSetting(int companyID)
        {
            try
            {
                return this.ProductCustomFieldSettingRepo.GetMyProductCustomFieldSettings(companyID);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCustomFieldSettingService:GetMyProductCustomFieldSetting", "companyID |" + companyID);
                return null;
            }
        }
        #endregion

        #region DML
        /// <summary>
        /// A non-empty list is upserted item by item, and the same list object comes back, not the
        /// repository's results. An empty list is filled with defaults. A null list throws on Count
        /// and ends in the catch, which returns null.
        /// </summary>
        public List<MyWalletProductCustomFieldSetting> UpsertMyProductCustomFieldSettings(List<MyWalletProductCustomFieldSetting> data, int personID, int companyID)
        {
            MyWalletProductCustomFieldSetting param = new MyWalletProductCustomFieldSetting();
            int counter = 0;
            try
            {
                if (data.Count > 0)
                {
                    foreach (var item in data)
                    {
                        // The single-item overload logs and returns null on its own failure, so
                        // one failed item does not stop the loop.
                        this.UpsertMyProductCustomFieldSettings(item, personID, companyID);
                    }
                }
                else
                {
                    // Seeds 36 settings in order: 10 text (i = 1..10), 10 integer (j = 1..10) and
                    // 16 master list (k = 1..16). For example, the first is labelled "Text 1" with
                    // key "text_parametre_1". counter is the index of the item just added, which
                    // holds because data started empty.
                    for (var i = 1; i < 11; i++)
                    {
                        data.Add(new MyWalletProductCustomFieldSetting("Text " + i, "text_parametre_" + i, (int)POCOs.Enums.MarketPlaceProductCustomFieldType.Text));
                        // The upsert result supplies the id used to grant all roles visibility. If
                        // the upsert returns null, reading param.id throws, the seeding stops
                        // there and the method returns null.
                        param = this.UpsertMyProductCustomFieldSettings(data[counter], personID, companyID);
                        this.ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(param.id, personID, companyID);
                        counter++;
                    }
                    for (var j = 1; j < 11; j++)
                    {
                        data.Add(new MyWalletProductCustomFieldSetting("Integer " + j, "int_parametre_" + j, (int)POCOs.Enums.MarketPlaceProductCustomFieldType.Integer));
                        param = this.UpsertMyProductCustomFieldSettings(data[counter], personID, companyID);
                        this.ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(param.id, personID, companyID);
                        counter++;
                    }
                    for (var k = 1; k < 17; k++)
                    {
                        data.Add(new MyWalletProductCustomFieldSetting("List " + k, "master_list_parametre_" + k, (int)POCOs.Enums.MarketPlaceProductCustomFieldType.MasterList));
                        param = this.UpsertMyProductCustomFieldSettings(data[counter], personID, companyID);
                        this.ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(param.id, personID, companyID);
                        counter++;
                    }
                }
                // Returns the caller's list, which on the seeding path now holds the 36 defaults.
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCustomFieldSettingService:UpsertMyProductCustomFieldSettings", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Upserts one setting. It passes back the repository's return value, or null when the call
        /// throws.
        /// </summary>
        public MyWalletProductCustomFieldSetting UpsertMyProductCustomFieldSettings(MyWalletProductCustomFieldSetting data, int personID, int companyID)
        {
            try
            {
                return this.ProductCustomFieldSettingRepo.UpsertMyProductCustomFieldSetting(data, personID, companyID);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCustomFieldSettingService:UpsertMyProductCustomFieldSettings", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the role ids that can see the setting with this id, or null after logging on
        /// failure.
        /// </summary>
        public List<int> GetParamByRoleVisibility(int id, int companyID)
        {
            try
            {
                return ProductCustomFieldRoleVisibleRepo.GetRoleIDsParamRolesVisibility(id, companyID);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCustomFieldSettingService:GetParamByRoleVisibility", "companyID |" + companyID);
                return null;
            }
        }

        public bool UpsertParamRolesVisibility(List<int> RolesIDs, int id, int personID, int companyID)
        {
            try
            {
                // A -1 anywhere in the list means every role. The repository grants all roles and
                // the rest of the list is ignored.
                if (RolesIDs.Any(x => x == -1))
                {
                    ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(id, personID, companyID);
                }
                else
                {
                    // Loads the setting's current rows and reconciles them: rows whose role is not
                    // requested are deleted, and requested roles already present are removed from
                    // RolesIDs so only new roles remain. Example: existing {2, 5} and requested
                    // {5, 7} deletes 2, drops 5 and inserts 7.
                    var ExisitingRoleVisibilities = ProductCustomFieldRoleVisibleRepo.GetData("id=" + id + " and company_id=" + companyID, null).ToList();
                    foreach (var existingRoleVisibility in ExisitingRoleVisibilities)
                    {
                        if (!RolesIDs.Contains(existingRoleVisibility.role_id))
                        {
                            ProductCustomFieldRoleVisibleRepo.Delete(existingRoleVisibility);
                        }
                        else
                        {
                            // This changes the caller's list. List.Remove drops only the first
                            // match, so a role that is listed twice and already exists keeps one
                            // copy, which reaches the insert loop.
                            RolesIDs.Remove(existingRoleVisibility.role_id);
                        }
                    }

                    foreach(var newRoleID in RolesIDs)
                    {
                        // Each insert sets only company, setting id, role and the two audit users;
                        // no other fields are set here.
                        ProductCustomFieldRoleVisibleRepo.Insert(new MyWalletProductCustomFieldRoleVisible
                        {
                            company_id = companyID,
                            id = id,
                            role_id = newRoleID,
                            create_user = personID,
                            last_user = personID
                        });
                    }

                }

                // true means no exception was raised, not that any row changed.
                return true;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCustomFieldSettingService:UpsertParamRolesVisibility", "personID |" + personID + " companyID |" + companyID);
                return false;
            }
        }

        #endregion
    }
}
