/*
 * Stores per-company custom field settings for products and controls which roles may see each
 * field. Settings go through MyProductCustomFieldSettingRepository and role visibility rows go
 * through MyProductCustomFieldRoleVisibleRepository, both keyed by the setting's id and the
 * company. Given an empty list, the list upsert seeds a default set of fields and gives each one
 * visibility rows. UpsertParamRolesVisibility reconciles a field's stored roles with a chosen set.
 * Failures are logged and reported as null or false rather than thrown.
 */
using Binarytree.Data;
using SynoTo.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Services.Magazine
{
    public class MyProductCustomFieldSettingService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        private MyProductCustomFieldSettingRepository myProductCustomFieldSettingRepo { get; set; }
        private MyProductCustomFieldRoleVisibleRepository myProductCustomFieldRoleVisibleRepo { get; set; }

        public MyProductCustomFieldSettingService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.myProductCustomFieldSettingRepo = new MyProductCustomFieldSettingRepository(this.dbconnstr, this.dbprovider, "id");
            this.myProductCustomFieldRoleVisibleRepo = new MyProductCustomFieldRoleVisibleRepository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MyProductCustomFieldSettingService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.myProductCustomFieldSettingRepo = new MyProductCustomFieldSettingRepository(this.dbconnstr, this.dbprovider, "id");
            this.myProductCustomFieldRoleVisibleRepo = new MyProductCustomFieldRoleVisibleRepository(this.dbconnstr, this.dbprovider, "id");
        }

        public MyProductCustomFieldSettingService(MyProductCustomFieldSettingRepository myProductCustomFieldSettingRepo,
            MyProductCustomFieldRoleVisibleRepository myProductCustomFieldRoleVisibleRepo)
        {
            this.myProductCustomFieldSettingRepo = myProductCustomFieldSettingRepo;
            this.myProductCustomFieldRoleVisibleRepo = myProductCustomFieldRoleVisibleRepo;
        }

        public List<MyProductCustomFieldSetting> GetMyProductCustomFieldSetting(int companyID)
        {
            try
            {
                return myProductCustomFieldSettingRepo.GetMyProductCustomFieldSettings(companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductCustomFieldSettingService:GetMyProductCustomFieldSetting", "companyID |" + companyID);
                return null;
            }
        }

        public List<MyProductCustomFieldSetting> UpsertMyProductCustomFieldSettings(List<MyProductCustomFieldSetting> data, int personID, int companyID)
        {
            
            try
            {

                // A null list makes this Count read throw, and the catch below then logs it and
                // returns null.
                if (data.Count > 0)
                {
                    foreach (MyProductCustomFieldSetting arr in data)
                    {
                         // The single-item overload logs and swallows its own errors, so a failing
                         // item does not stop the loop. Its result is discarded.
                         var retObj = UpsertMyProductCustomFieldSettings(arr, personID, companyID);
                    }
                }
                else
                {
                    MyProductCustomFieldSetting obj = new MyProductCustomFieldSetting();
                    // j1 indexes the entry just added, since data starts empty here: 0 to 19 for
                    // the list fields, then 20 to 29 for the integer fields.
                    int j1 = 0;
                    // An empty list is seeded with 20 list fields, List 1 to List 20, with keys
                    // master_list_parametre_1 to master_list_parametre_20.
                    for (int i = 1; i < 21; i++)
                    {
                        data.Add(new MyProductCustomFieldSetting("List " + i, "master_list_parametre_"+i, 20));

                        obj = UpsertMyProductCustomFieldSettings(data[j1], personID, companyID);
                        // The id returned by the upsert goes to InsertAllParamRoles, the same call
                        // used below when -1 is selected. If the upsert returned null, obj.id
                        // throws, the outer catch returns null, and the fields saved before it
                        // remain saved.
                        myProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(obj.id, personID, companyID);


                        j1++;
                    }
                    // Next come 10 integer fields, Integer 1 to Integer 10, with keys
                    // int_parametre_1 to int_parametre_10, seeded the same way.
                    for (int i = 1; i < 11; i++)
                    {
                        data.Add(new MyProductCustomFieldSetting("Integer " + i, "int_parametre_" +i, 10));

                        obj = UpsertMyProductCustomFieldSettings(data[j1], personID, companyID);
                        myProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(obj.id, personID, companyID);


                        j1++;
                    }
                }
                
                // This is the caller's own list, holding 30 locally built entries if it arrived
                // empty. Repository results are used only for their ids and are not put into it.
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductCustomFieldSettingService:UpsertMyProductCustomFieldSettings", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Saves one setting through the repository. The list overload calls it for each item and,
        /// when seeding, reads the id of what it returns.
        /// </summary>
        public MyProductCustomFieldSetting UpsertMyProductCustomFieldSettings(MyProductCustomFieldSetting data, int personID, int companyID)
        {
            try
            {
                return myProductCustomFieldSettingRepo.UpsertMyProductCustomFieldSetting(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductCustomFieldSettingService:UpsertMyProductCustomFieldSettings", "Company ID |" + companyID);
                return null;
            }
        }

        public List<int> GetParamByRoleVisibility(int id, int companyID)
        {
            try
            {
                return myProductCustomFieldRoleVisibleRepo.GetRoleIDsParamRolesVisibility(id, companyID);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductCustomFieldSettingService:GetParamByRoleVisibility", "companyID |" + companyID);
                return null;
            }

        }

        /// <summary>
        /// Makes the stored visible roles of field id match RolesIDs. A -1 anywhere in RolesIDs
        /// selects the all-roles insert instead. RolesIDs is changed in place, so after a normal
        /// run it holds only the roles that were inserted. A null RolesIDs makes Any throw, and the
        /// method then returns false.
        /// </summary>
        public bool UpsertParamRolesVisibility(List<int> RolesIDs, int id, int personID, int companyID)
        {
            try
			{
                if (RolesIDs.Any(x => x == -1))
                {
                    myProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(id, personID, companyID);
                }
                else
                {
                    var myProductCustomFieldRoleVisibleList = myProductCustomFieldRoleVisibleRepo.GetData($"id={id} and company_id={companyID}", null);
                    //Delete rows whose role is no longer selected and drop the kept roles from the list
                    foreach (MyProductCustomFieldRoleVisible obj in myProductCustomFieldRoleVisibleList.ToList())
                    {
                        if (!RolesIDs.Contains(obj.role_id))
                        {
                            myProductCustomFieldRoleVisibleRepo.Delete(obj);
                        }
                        else
                        {
                            // List.Remove drops only the first match. If a role id appears twice
                            // in RolesIDs, one copy stays in the list and is inserted below.
                            RolesIDs.Remove(obj.role_id);
                        }
                    }


                    //Insert the remaining roles
                    foreach (int roleID in RolesIDs)
                    {
                        myProductCustomFieldRoleVisibleRepo.Insert(new MyProductCustomFieldRoleVisible
                        {
                            company_id = companyID,
                            id = id,
                            role_id = roleID,
                            create_user = personID,
                            last_user = personID
                        });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductCustomFieldSettingService:UpsertParamRolesVisibility", "personID |" + personID + " companyID |" + companyID);
                return false;
            }
        }
    }
}
