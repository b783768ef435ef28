/*
 * Manages a company's product custom field definitions and the roles allowed to see each field.
 * Upserting a list of settings saves each item. Given an empty list, it instead seeds 36 default
 * fields and gives every role visibility on each. Role visibility is reconciled against a
 * requested list of role IDs, where -1 means all roles. Errors are logged, and null or false is
 * returned.
 */
using BTInfra.Data;
using log4net.Core;
using Newtonsoft.Json;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SELMELIN.Data.Services.Magazine
{
    public class ProductCustomFieldSettingService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private ProductCustomFieldSettingRepository ProductCustomFieldSettingRepo { get; set; }
        private ProductCustomFieldRoleVisibleRepository ProductCustomFieldRoleVisibleRepo { get; set; }


        public ProductCustomFieldSettingService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            ProductCustomFieldSettingRepo = new ProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");
            ProductCustomFieldRoleVisibleRepo = new ProductCustomFieldRoleVisibleRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public ProductCustomFieldSettingService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            ProductCustomFieldSettingRepo = new ProductCustomFieldSettingRepository(dbconnstr, dbprovider, "id");
            ProductCustomFieldRoleVisibleRepo = new ProductCustomFieldRoleVisibleRepository(dbconnstr, dbprovider, "id");
        }

        public ProductCustomFieldSettingService(ProductCustomFieldSettingRepository ProductCustomFieldSettingRepo, ProductCustomFieldRoleVisibleRepository ProductCustomFieldRoleVisibleRepo)
        {
            this.ProductCustomFieldSettingRepo = ProductCustomFieldSettingRepo;
            this.ProductCustomFieldRoleVisibleRepo = ProductCustomFieldRoleVisibleRepo;
        }



        public List<ProductCustomFieldSetting> GetMyProductCustomFieldSetting(int companyID)
        {
            try
            {
                return ProductCustomFieldSettingRepo.GetMyProductCustomFieldSettings(companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ProductCustomFieldSettingService:GetMyProductCustomFieldSetting",
                    "companyID |" + companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// A non-empty list is saved item by item through the single-item overload, and the results
        /// are discarded, so the same list comes back.
        /// </summary>
        public List<ProductCustomFieldSetting> UpsertMyProductCustomFieldSettings(List<ProductCustomFieldSetting> data, int personID, int companyID)
        {
            try
            {
                if (data.Count > 0)
                {
                    foreach (var item in data)
                    {
                        UpsertMyProductCustomFieldSettings(item, personID, companyID);
                    }
                }
                else
                {
                    // An empty list triggers seeding. Because data starts empty, idx always points
                    // at the item just appended, and it keeps counting across the three loops.
                    // That gives 10 text fields (type 10), 10 integer fields (type 20) and 16 list
                    // fields (type 30), 36 in all.
                    var ent = new ProductCustomFieldSetting();
                    int idx = 0;
                    for (int i = 1; i < 11; i++)
                    {
                        // For i = 1 this adds the field labelled "Text 1" with column name
                        // "text_parametre_1" and type code 10.
                        data.Add(new ProductCustomFieldSetting("Text " + i, "text_parametre_" + i, 10));
                        ent = UpsertMyProductCustomFieldSettings(data[idx], personID, companyID);
                        // The id assigned by the repository on save is used to grant visibility on
                        // the new field to all roles.
                        ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(ent.id, personID, companyID);
                        idx++;
                    }
                    for (int i = 1; i < 11; i++)
                    {
                        data.Add(new ProductCustomFieldSetting("Integer " + i, "int_parametre_" + i, 20));
                        ent = UpsertMyProductCustomFieldSettings(data[idx], personID, companyID);
                        ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(ent.id, personID, companyID);
                        idx++;
                    }
                    for (int i = 1; i < 17; i++)
                    {
                        data.Add(new ProductCustomFieldSetting("List " + i, "master_list_parametre_" + i, 30));
                        ent = UpsertMyProductCustomFieldSettings(data[idx], personID, companyID);
                        ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(ent.id, personID, companyID);
                        idx++;
                    }
                }

                // The returned list holds the objects as built here, not the instances returned by
                // the repository.
                return data;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ProductCustomFieldSettingService:UpsertMyProductCustomFieldSettings", "Company ID |" + companyID);
                return null;
            }
        }

        public ProductCustomFieldSetting UpsertMyProductCustomFieldSettings(ProductCustomFieldSetting data, int personID, int companyID)
        {
            try
            {
                // Exceptions in the single-item save are logged and turned into null here, so the
                // list overload does not see them as exceptions.
                return ProductCustomFieldSettingRepo.UpsertMyProductCustomFieldSetting(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ProductCustomFieldSettingService:UpsertMyProductCustomFieldSettings", "Company ID |" + companyID);
                return null;
            }
        }

        public List<int> GetParamByRoleVisibility(int id, int companyID)
        {

            try
            {
                // Returns the role IDs with visibility on the given field within the company, or
                // null on error.
                return ProductCustomFieldRoleVisibleRepo.GetRoleIDsParamRolesVisibility(id, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ProductCustomFieldSettingService:GetParamByRoleVisibility",
                    "companyID |" + companyID.ToString());
                return null;
            }
        }

        public bool UpsertParamRolesVisibility(List<int> RolesIDs, int id, int personID, int companyID)
        {

            try
            {
                // A -1 anywhere in the list means all roles: visibility is granted to every role
                // and no per-role reconciliation runs.
                if (RolesIDs.Any(x => x == -1))
                {
                    ProductCustomFieldRoleVisibleRepo.InsertAllParamRoles(id, personID, companyID);
                    return true;
                }

                // The query loads the current visibility rows for this field and company, using a
                // filter string built from id and companyID.
                var existingParamRolesVisibility = ProductCustomFieldRoleVisibleRepo.GetData("id=" + id + " and company_id=" + companyID, null).ToList();
                foreach (var x in existingParamRolesVisibility)
                {
                    // Rows whose role is not requested are deleted. Matched roles are removed from
                    // RolesIDs, which changes the caller's list. Example: existing roles 1 and 2
                    // with a request for 2 and 3 deletes role 1 and leaves only 3 to insert.
                    if (!RolesIDs.Contains(x.role_id))
                    {
                        ProductCustomFieldRoleVisibleRepo.Delete(x);
                    }
                    else
                    {
                        RolesIDs.Remove(x.role_id);
                    }
                }
                // The roles still in the list are those not stored yet, and each is inserted with
                // the person as creator and last user.
                foreach (var item in RolesIDs)
                {
                    ProductCustomFieldRoleVisibleRepo.Insert(new ProductCustomFieldRoleVisible()
                    {
                        company_id = companyID,
                        id = id,
                        role_id = item,
                        create_user = personID,
                        last_user = personID
                    });
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ProductCustomFieldSettingService:UpsertParamRolesVisibility",
                    "personID |" + personID.ToString() + " companyID |" + companyID.ToString());
                // Any failure during the deletes or inserts is logged and reported as false; steps
                // that already ran are not undone here.
                return false;
            }
        }
    }
}
