/*
 * Manages a company's product custom field settings and the roles allowed to see each field. A
 * batch upsert saves each setting it is given. An empty batch instead seeds 36 default fields: 10
 * text, 10 integer and 16 list fields with type codes 10, 20 and 30. Each seeded field is granted
 * visibility for all roles. Role visibility updates treat -1 as meaning all roles. Otherwise they
 * compare the stored role rows with the requested IDs, deleting unrequested rows and inserting
 * missing ones. Failures are logged and produce null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;

namespace SELMELIN.Data.Services.MyWallet.Product.ProductVersion
{
    public class MyWalletProductCustomFieldSettingService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        /// <summary>
        /// Repositories for the field settings and for the role-visibility rows keyed by a
        /// setting's id.
        /// </summary>
        private MyWalletProductCustomFieldSettingRepository ProductCustomFieldSettingRepo { get; set; }
        private MyWalletProductCustomFieldRoleVisibleRepository ProductCustomFieldRoleVisibleRepo { get; set; }

        /// <summary>
        /// Also creates a NotificationService on the files connection, which the other two
        /// constructors leave null.
        /// </summary>
        public MyWalletProductCustomFieldSettingService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            ProductCustomFieldSettingRepo = new MyWalletProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");
            ProductCustomFieldRoleVisibleRepo = new MyWalletProductCustomFieldRoleVisibleRepository(dbconnstr, dbprovider, "id");

            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MyWalletProductCustomFieldSettingService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            ProductCustomFieldSettingRepo = new MyWalletProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");
            ProductCustomFieldRoleVisibleRepo = new MyWalletProductCustomFieldRoleVisibleRepository(dbconnstr, dbprovider, "id");
        }

        public MyWalletProductCustomFieldSettingService(MyWalletProductCustomFieldSettingRepository ProductCustomFieldSettingRepo, MyWalletProductCustomFieldRoleVisibleRepository ProductCustomFieldRoleVisibleRepo)
        {
            this.ProductCustomFieldSettingRepo = ProductCustomFieldSettingRepo;
            this.ProductCustomFieldRoleVisibleRepo = ProductCustomFieldRoleVisibleRepo;
        }

        #region GET

        public List<MyWalletProductCustomFieldSetting> GetMyProductCustomFieldSetting(int companyID)
        {
            try
            {
                return ProductCustomFieldSettingRepo.GetMyProductCustomFieldSettings(companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCustomFieldSettingService:GetMyProductCustomFieldSetting", "companyID |" + companyID);
                return null;
            }
        }

        #endregion

        #region UPSERT

        /// <summary>
        /// A non-empty list is saved item by item, and the list itself is returned; the single-item
        /// results are not collected. An empty list is filled in place, so the caller's list ends
        /// up holding the 36 seeded settings. A null list throws on Count and returns null.
        /// </summary>
        public List<MyWalletProductCustomFieldSetting> UpsertMyProductCustomFieldSettings(List<MyWalletProductCustomFieldSetting> data, int personID, int companyID)
        {
            try
            {
                if (data.Count > 0)
                {
                    foreach (MyWalletProductCustomFieldSetting item in data)
                    {
                        UpsertMyProductCustomFieldSettings(item, personID, companyID);
                    }
                }
                else
                {
                    MyWalletProductCustomFieldSetting setting = new MyWalletProductCustomFieldSetting();
                    // count runs across all three loops so data[count++] is always the item just
                    // added: after the 10 text fields count is 10, so the first integer field is
                    // data[10], and the first list field is data[20].
                    int count = 0;
                    for (int i = 1; i < 11; i++)
                    {
                        data.Add(new MyWalletProductCustomFieldSetting("Text " + i, "text_parametre_" + i, 10));
                        // If the single upsert fails it returns null, setting.id then throws, and
                        // the whole method returns null, leaving the fields saved so far in place.
                        setting = UpsertMyProductCustomFieldSettings(data[count++], personID, companyID);
                        ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(setting.id, personID, companyID);
                    }
                    for (int i = 1; i < 11; i++)
                    {
                        data.Add(new MyWalletProductCustomFieldSetting("Integer " + i, "int_parametre_" + i, 20));
                        setting = UpsertMyProductCustomFieldSettings(data[count++], personID, companyID);
                        ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(setting.id, personID, companyID);
                    }
                    // The loop bound of 17 gives 16 list fields, against 10 for text and integer.
                    for (int i = 1; i < 17; i++)
                    {
                        data.Add(new MyWalletProductCustomFieldSetting("List " + i, "master_list_parametre_" + i, 30));
                        setting = UpsertMyProductCustomFieldSettings(data[count++], personID, companyID);
                        ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(setting.id, personID, companyID);
                    }
                }
                return data;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCustomFieldSettingService:UpsertMyProductCustomFieldSettings", string.Concat("Company ID |", companyID));
                return null;
            }

        }

        /// <summary>
        /// Saves one setting through the repository; the batch overload above relies on the
        /// returned object's id to grant role visibility.
        /// </summary>
        public MyWalletProductCustomFieldSetting UpsertMyProductCustomFieldSettings(MyWalletProductCustomFieldSetting data, int personID, int companyID)
        {
            try
            {
                return ProductCustomFieldSettingRepo.UpsertMyProductCustomFieldSetting(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCustomFieldSettingService:UpsertMyProductCustomFieldSettings", string.Concat("Company ID |", companyID));
                return null;
            }
        }
        #endregion

        #region CUSTOM FIELD ROLE

        /// <summary>
        /// Returns the role IDs that can see setting id in this company, or null after an error.
        /// </summary>
        public List<int> GetParamByRoleVisibility(int id, int companyID)
        {
            try
            {
                return ProductCustomFieldRoleVisibleRepo.GetRoleIDsParamRolesVisibility(id, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCustomFieldSettingService:GetParamByRoleVisibility", "companyID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// A -1 anywhere in the list grants all roles through InsertAllParamRoles and ignores the
        /// other IDs. Otherwise the stored rows are compared with the request: with stored roles
        /// {1,2,3} and request {2,3,5}, role 1 is deleted, 2 and 3 are dropped from the request,
        /// and only 5 is inserted.
        /// </summary>
        public bool UpsertParamRolesVisibility(List<int> RolesIDs, int id, int personID, int companyID)
        {
            try
            {
                if (RolesIDs.Any(x => x == -1))
                {
                    ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(id, personID, companyID);
                }
                else
                {
                    // ToList takes a snapshot of the stored rows before any of them are deleted in
                    // the loop.
                    foreach (MyWalletProductCustomFieldRoleVisible role in ProductCustomFieldRoleVisibleRepo.GetData(string.Concat("id=", id, " and company_id=", companyID)).ToList())
                    {
                        if (!RolesIDs.Contains(role.role_id))
                        {
                            ProductCustomFieldRoleVisibleRepo.Delete(role);
                        }
                        else
                        {
                            // This removes items from the caller's list; List.Remove drops only
                            // the first match, so a repeated ID stays and is inserted below.
                            RolesIDs.Remove(role.role_id);
                        }
                    }

                    // What remains are requested roles with no stored row yet; each new row
                    // records the acting person as both create_user and last_user.
                    foreach (int r in RolesIDs)
                    {
                        ProductCustomFieldRoleVisibleRepo.Insert(new MyWalletProductCustomFieldRoleVisible() { company_id = companyID, id = id, role_id = r, create_user = personID, last_user = personID });
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MyWalletProductCustomFieldSettingService:UpsertParamRolesVisibility", "personID |" + personID + " companyID |" + companyID);
                return false;
            }

        }

        #endregion

    }
}
