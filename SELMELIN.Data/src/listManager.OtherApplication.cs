/*
 * Builds value/text option lists for dropdowns and one jqGrid from three kinds of source. Enum
 * types become pairs of numeric value and description text. Company-scoped SQL runs through
 * SQLExecute. Other lists come from service classes built on each call from the PgSqlServices and
 * FilesDb connection strings with the Npgsql provider name. The methods share no state, and each
 * creates and disposes its own executer, service or entity context. On an exception every method
 * logs through ErrorHandler.ErrorLog and returns null, except the expense-folder grid, which
 * returns the rows it has collected and escapes folder names with EncodeJsStringForAttribute
 * before embedding them in inline JavaScript.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using System.Data.SqlClient;
using C1.C1Excel;
using System.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MobileApp;
using SELMELIN.POCOs.CAT;
using SELMELIN.Data.Services.CAT;
using TaskStatus = SELMELIN.POCOs.Enums.TaskStatus;
using SELMELIN.POCOs.MarketPlaceItem;
using SELMELIN.Data.Services.MarketPlaceItem;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Data.Services.MobileApp.Language;
using SELMELIN.Data.Services.MyWallet.RewardTransaction;
using SELMELIN.Data.Services.MobileApp;
using Microsoft.Win32;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Services;
namespace SELMELIN.Data
{
    public partial class listManager
    {
        #region common list
        /// <summary>
        /// Returns the company's non-deleted VAT entries with id as value and code as text. Query
        /// maps rows onto Generic_DropdownList by the aliased column names value and text, so the
        /// aliases must match those property names.
        /// </summary>
        public List<Generic_DropdownList> GetVATList(int companyID)
        {
            try
            {
                // This empty list is replaced by the query result. The catch path returns null,
                // not this list, so callers can tell a failed lookup from a company that has no
                // VAT codes.
                List<Generic_DropdownList> fm = new List<Generic_DropdownList>();
                // companyID is an int, so the formatted text is always a plain number such as 42,
                // giving "company_id = 42".
                string query = string.Format(@"SELECT id as value, code as text FROM marketplace_vat WHERE is_deleted=false AND company_id = {0};", companyID);

                // The using block disposes the executer as soon as Query returns, before the list
                // is handed back.
                using (SQLExecute executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    fm = executer.Query<Generic_DropdownList>(query);
                }
                return fm;
            }
            catch (Exception ex)
            {
                // The company id is logged as context so a failure can be traced to the tenant
                // that asked.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetVATList", "Company ID: " + companyID);
                return null;
            }
        }


        #endregion

        #region Item Categories

        /// <summary>
        /// Returns the last-child item categories by delegating to MarketPlaceItemServices. A new
        /// service instance is built for every call. If either named connection string is missing,
        /// ConnectionStrings returns null and ToString throws, which lands in the catch and yields
        /// null.
        /// </summary>
        public List<Generic_DropdownList> GetItemCategoriesLastChild(int companyId)
        {
            try
            {
                
                MarketPlaceItemServices MarketPlaceItemService = new MarketPlaceItemServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                                "Npgsql",
                                ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                "Npgsql");

                return MarketPlaceItemService.GetItemCategoriesLastChild(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetItemCategoriesLastChild", companyId.ToString());
                return null;
            }
        }

        #endregion

        #region Pricelist

        /// <summary>
        /// Returns price-list items for the company through
        /// MarketPlaceItemServices.GetPricelistByItemList, with the same per-call service
        /// construction and null-on-error contract as the category list.
        /// </summary>
        public List<Generic_DropdownList> GetPricelistItemList(int companyId)
        {
            try
            {

                MarketPlaceItemServices MarketPlaceItemService = new MarketPlaceItemServices(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                                "Npgsql",
                                ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                "Npgsql");

                return MarketPlaceItemService.GetPricelistByItemList(companyId);
            }
            catch (Exception ex)
            {
                // Failures from this method are logged under the tag GetRewardTypeGroupList, so
                // that is the tag to search for when tracing its errors.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetRewardTypeGroupList", companyId.ToString());
                return null;
            }
        }

        #endregion




            /// <summary>
            /// Turns every TransactionTypeModules member into an option. The numeric enum value
            /// becomes value and GetEnumDescription supplies text. For example, a member with
            /// underlying value 3 yields value 3 and that member's description.
            /// </summary>
            public List<Generic_DropdownList> TransactionTypeModuleList()
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                // Enum.GetValues returns members ordered by underlying value, not declaration
                // order, so the dropdown is sorted numerically.
                foreach (TransactionTypeModules t in Enum.GetValues(typeof(TransactionTypeModules)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    list.Add(status);
                }

                // ToList returns a new list holding the same entries as the one built in the loop.
                return list.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:TransactionTypeModuleList", "");
                return null;
            }
        }
        #region reward transaction Type
        /// <summary>
        /// Lists reward transaction types for one company. Unlike the VAT and rule lists, it also
        /// requires is_active=true, so deactivated types are left out even when they are not
        /// deleted.
        /// </summary>
        public List<Generic_DropdownList> GetRewardTransactionTypeList(int companyID)
        {
            try
            {
                List<Generic_DropdownList> fm = new List<Generic_DropdownList>();
                string query = string.Format(@"SELECT id as value, title as text FROM transaction_type WHERE is_deleted=false AND is_active=true AND company_id = {0};", companyID);

                using (SQLExecute executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    fm = executer.Query<Generic_DropdownList>(query);
                }
                return fm;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetRewardTransactionTypeList", "Company ID: " + companyID);
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Builds the same list from TransactionTypeModules as TransactionTypeModuleList, differing
        /// only in the tag used when logging a failure.
        /// </summary>
        public List<Generic_DropdownList> GetModuleList()
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                foreach (TransactionTypeModules t in Enum.GetValues(typeof(TransactionTypeModules)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    list.Add(status);
                }

                return list.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetModuleList", "");
                return null;
            }
        }
        #region smart control
        /// <summary>
        /// Lists the company's smart-control rules that are not deleted, with id as value and title
        /// as text. There is no active flag in the filter.
        /// </summary>
        public List<Generic_DropdownList> GetRuleList(int companyID)
        {
            try
            {
                List<Generic_DropdownList> fm = new List<Generic_DropdownList>();
                string query = string.Format(@"SELECT id as value, title as text FROM mywallet_smart_control_rule WHERE is_deleted=false AND company_id = {0};", companyID);

                using (SQLExecute executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    fm = executer.Query<Generic_DropdownList>(query);
                }
                return fm;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetRuleList", "Company ID: " + companyID);
                return null;
            }
        }
        #endregion
        #region reward type - used in header
        /// <summary>
        /// Get reward type list
        /// </summary>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public List<Generic_DropdownList> GetRewardTypelist(int companyID)
        {
            try
            {
                List<Generic_DropdownList> fm = new List<Generic_DropdownList>();
                // Reward-type headers are filtered only on is_deleted and company, so inactive
                // headers still appear.
                string query = string.Format(@"SELECT id as value, title as text FROM mywallet_reward_type_header WHERE is_deleted=false AND company_id = {0};", companyID);

                using (SQLExecute executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    fm = executer.Query<Generic_DropdownList>(query);
                }
                return fm;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetRewardTypelist", "Company ID: " + companyID);
                return null;
            }
        }
        #endregion 
        /// <summary>
        /// Options for every TransactionStatus member, in ascending numeric order, with
        /// descriptions as text.
        /// </summary>
        public List<Generic_DropdownList> GetTransactionStatusList()
        {
            try
            {
                List<Generic_DropdownList> psd = new List<Generic_DropdownList>();

                foreach (TransactionStatus t in Enum.GetValues(typeof(TransactionStatus)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    psd.Add(status);
                }
                return psd.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetTransactionStatusList", "");
                return null;
            }
        }
        /// <summary>
        /// Options for every ApprovalStatus member, built the same way as the transaction status
        /// list.
        /// </summary>
        public List<Generic_DropdownList> GetApprovalStatusList()
        {
            try
            {
                List<Generic_DropdownList> psd = new List<Generic_DropdownList>();

                foreach (ApprovalStatus t in Enum.GetValues(typeof(ApprovalStatus)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    psd.Add(status);
                }
                return psd.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetApprovalStatusList", "");
                return null;
            }
        }
        #region Common - person, team, role, perimeter
        /// <summary>
        /// Returns team targets as Generic_DropdownListString pairs, whose values are strings
        /// rather than ints, from RewardTransactionHeaderService.Get_Teams_Target_List.
        /// </summary>
        public List<Generic_DropdownListString> Teams_Target_List(int companyId)
        {
            try
            {
                RewardTransactionHeaderService RewardTypeHeaderServices = new RewardTransactionHeaderService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                                "Npgsql",
                                ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                "Npgsql");

                return RewardTypeHeaderServices.Get_Teams_Target_List(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Teams_Target_List", companyId.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns user targets as string-valued pairs through the same per-call
        /// RewardTransactionHeaderService pattern as the team list.
        /// </summary>
        public List<Generic_DropdownListString> Users_Target_List(int companyId)
        {
            try
            {
                RewardTransactionHeaderService RewardTypeHeaderServices = new RewardTransactionHeaderService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                                "Npgsql",
                                ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                "Npgsql");

                return RewardTypeHeaderServices.Get_Users_Target_List(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Users_Target_List", companyId.ToString());
                return null;
            }
        }
        #endregion
        #region recalculation
        /// <summary>
        /// Options for every RecalculationType member.
        /// </summary>
        public List<Generic_DropdownList> GetRecalculationType()
        {
            try
            {
                List<Generic_DropdownList> psd = new List<Generic_DropdownList>();

                foreach (RecalculationType t in Enum.GetValues(typeof(RecalculationType)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    psd.Add(status);
                }
                return psd.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetRecalculationType", "");
                return null;
            }
        }

        /// <summary>
        /// Lists every person with activated = 1, ordered by person_id ascending. This query takes
        /// no company filter, so it returns users across all companies. string.Format has no
        /// placeholders here and returns the literal unchanged.
        /// </summary>
        public List<Generic_DropdownList> GetUserlist()
        {
            try
            {
                List<Generic_DropdownList> fm = new List<Generic_DropdownList>();
                string query = string.Format(@"SELECT person_id as value, username as text FROM person WHERE activated = 1 order by person_id asc;");

                using (SQLExecute executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    fm = executer.Query<Generic_DropdownList>(query);
                }
                return fm;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetUserlist", "");
                return null;
            }
        }
        #endregion
        #region Welcome page
        /// <summary>
        /// Options for every ModuleToRedirect member.
        /// </summary>
        public List<Generic_DropdownList> GetModuleToRedirect()
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                foreach (ModuleToRedirect t in Enum.GetValues(typeof(ModuleToRedirect)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    list.Add(status);
                }

                return list.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetModuleToRedirect", "");
                return null;
            }
        }
        #endregion
        #region mobile app
        #region common
        #region User
        /// <summary>
        /// Returns mobile-app users as string-valued pairs from MobileAppPOIService.Get_Users_List.
        /// </summary>
        public List<Generic_DropdownListString> Users_List(int companyId)
        {
            try
            {
                MobileAppPOIService MobileAppPOIServices = new MobileAppPOIService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                                "Npgsql",
                                ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                "Npgsql");

                return MobileAppPOIServices.Get_Users_List(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Users_List", companyId.ToString());
                return null;
            }
        }
        #endregion
        #region Role
        /// <summary>
        /// Returns the company's roles as string-valued pairs from
        /// MobileAppPOIService.Get_Role_List.
        /// </summary>
        public List<Generic_DropdownListString> Roles_List(int companyId)
        {
            try
            {
                MobileAppPOIService MobileAppPOIServices = new MobileAppPOIService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                                "Npgsql",
                                ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                "Npgsql");

                return MobileAppPOIServices.Get_Role_List(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Roles_List", companyId.ToString());
                return null;
            }
        }
        #endregion
        #region Pharmacist Role
        /// <summary>
        /// Returns pharmacist entries from MobileAppPOIService.Get_Pharmacist_List as string-valued
        /// pairs.
        /// </summary>
        public List<Generic_DropdownListString> PharmacistRoles_List(int companyId)
        {
            try
            {
                MobileAppPOIService MobileAppPOIServices = new MobileAppPOIService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                                "Npgsql",
                                ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                "Npgsql");

                return MobileAppPOIServices.Get_Pharmacist_List(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:PharmacistRoles_List", companyId.ToString());
                return null;
            }
        }
        #endregion

        #endregion
        /// <summary>
        /// Options for every LanguageSection member, used to pick a translation section.
        /// </summary>
        public List<Generic_DropdownList> MobileAppTranslationSections()
        {
            try
            {
                List<Generic_DropdownList> psd = new List<Generic_DropdownList>();

                foreach (LanguageSection t in Enum.GetValues(typeof(LanguageSection)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    psd.Add(status);
                }
                
                return psd.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MobileAppTranslationSections", "");
                return null;
            }
        }

        #region POI
        /// <summary>
        /// Projects each POI of the company into an option, with its id as value and name as text.
        /// If the service returns null, Select throws ArgumentNullException, which the catch turns
        /// into a null result.
        /// </summary>
        public List<Generic_DropdownList> MobilePOI_List(int companyId)
        {
            try
            {
                MobileAppPOIService MobileAppPOIServices = new MobileAppPOIService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                                "Npgsql",
                                ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                "Npgsql");

                return MobileAppPOIServices.GetPOIListByCompanyId(companyId).Select(x => new Generic_DropdownList() { value = x.id, text = x.name }).ToList();
            }
            catch (Exception ex)
            {
                // Errors here are logged under the PharmacistRoles_List tag, not under this
                // method's name.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:PharmacistRoles_List", companyId.ToString());
                return null;
            }
        }
        #endregion

        #region language
        /// <summary>
        /// Lists all mobile languages with language_id as value and language_title as text. No
        /// company filter is applied.
        /// </summary>
        public List<Generic_DropdownList> MobileLanguageList()
        {
            try
            {
                MobileLanguageService MobileLanguageServices = new MobileLanguageService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                                "Npgsql",
                                ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                                "Npgsql");

                return MobileLanguageServices.GetMobileLanguages().Select(x => new Generic_DropdownList() { value = x.language_id, text = x.language_title }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MobileLanguageList", "");
                return null;
            }
        }
        #endregion
        #endregion
        #region POI Order
        #region Order Status
        /// <summary>
        /// Options for every OrderStatus member.
        /// </summary>
        public List<Generic_DropdownList> POIOrderStatusList()
        {
            try
            {
                List<Generic_DropdownList> psd = new List<Generic_DropdownList>();

                foreach (OrderStatus t in Enum.GetValues(typeof(OrderStatus)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    psd.Add(status);
                }

                return psd.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:POIOrderStatusList", "");
                return null;
            }
        }

        #endregion
        /// <summary>
        /// Produces the same OrderStatus options as POIOrderStatusList. Its failures are logged
        /// under the GetModuleToRedirect tag.
        /// </summary>
        public List<Generic_DropdownList> GetPoiOrderstatus()
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                foreach (OrderStatus t in Enum.GetValues(typeof(OrderStatus)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    list.Add(status);
                }

                return list.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetModuleToRedirect", "");
                return null;
            }
        }

        #region Order Payment status
        /// <summary>
        /// Get POI order payment status list
        /// </summary>
        /// <returns></returns>
        public List<Generic_DropdownList> GetPoiOrderPaymentStatus()
        {
            try
            {
                List<Generic_DropdownList> psd = new List<Generic_DropdownList>();

                // Each MarketPlaceOrderPaymentStatus member becomes an option with its numeric
                // value and description.
                foreach (MarketPlaceOrderPaymentStatus t in Enum.GetValues(typeof(MarketPlaceOrderPaymentStatus)))
                {
                    Generic_DropdownList status = new Generic_DropdownList();
                    status.text = t.GetEnumDescription();
                    status.value = (int)t;
                    psd.Add(status);
                }

                return psd.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetPoiOrderPaymentStatus", "");
                return null;
            }
        }
        #endregion
        #endregion
        #region CAT
        #region task list
        /// <summary>
        /// Get task list
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        public List<Generic_DropdownList> GetTasklistLibraryList(int companyId)
        {
            try
            {
                // Task-list library entries come from QuestionService.GetTasklistLibraryList.
                // Failures are logged under the SegmentCustomAttribute tag.
                QuestionService QuestionService = new QuestionService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                               "Npgsql",
                               ConfigurationManager.ConnectionStrings["FilesDb"].ToString(),
                               "Npgsql");
                return QuestionService.GetTasklistLibraryList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SegmentCustomAttribute", companyId.ToString());
                return null;
            }
        }
        #endregion
        #endregion
        #region Expense Folder
        #region expense folder translation

        /// <summary>
        /// Builds jqGrid rows for editing expense-folder translations in language lang. Each row
        /// holds the folder id, folder name, the existing translation (or an empty string) and an
        /// HTML action cell whose pencil icon opens the #modal-lg dialog and calls get(id, "name").
        /// </summary>
        public List<JsJqGridData> GetExpenseFolderMaster_EditTranslation(int companyId, string lang)
        {
            // Declared outside the try so the catch can return whatever rows were added before a
            // failure, rather than null.
            List<JsJqGridData> fm = new List<JsJqGridData>();

            try
            {
                // The entity context is disposed at the end of the using block, so the query is
                // materialized with ToList inside it.
                using (MobileAppBackOfficeDbEntities dc = new MobileAppBackOfficeDbEntities())
                {
                    // For each folder of the company, the let subquery takes the first non-deleted
                    // translation sharing the folder's id whose lowercased language equals lang.
                    // Only the stored side is lowercased, so lang must arrive in lowercase: "en"
                    // matches a stored "EN", but "EN" matches nothing. A missing translation
                    // becomes "".
                    var folder = (from f in dc.sys_expense_folder
                                  let ft = (from t in dc.sys_expense_folder_translation where t.id == f.id
                                                                                        && t.language.ToLower() == lang
                                                                                        && t.is_deleted == false select t).FirstOrDefault()
                                  where f.company_id == companyId
                                  select new { id = f.id, name = f.name, translation = ft == null ? "" : ft.title }).ToList();

                    foreach (var x in folder)
                    {
                        fm.Add(new JsJqGridData()
                        {
                            id = x.id.ToString(),
                            cell = new string[] { x.id.ToString(), x.name, x.translation
                                                , "<div class='' id='divAction" + x.id.ToString() + "' data-id='" + x.id.ToString() + "'><i class='fa fa-pencil-square-o fa-2x' data-toggle='modal' id='Edit' data-target='#modal-lg' href='javascript:void(0)' onclick='javascript:get(" + x.id.ToString() + ",\"" + EncodeJsStringForAttribute(x.name) + "\")' title='Click to edit'></i></div>" }
                        });
                    }
                }

                return fm;
            }
            catch (Exception ex)
            {
                // Errors are logged only when the Logs app setting is exactly "1". Otherwise the
                // exception is dropped silently and the partial or empty list is returned.
                if (ConfigurationManager.AppSettings["Logs"] == "1")
                {
                    ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetExpenseFolderMaster_EditTranslation", lang);
                }

                return fm;
            }
        }

        private static string EncodeJsStringForAttribute(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            // The input length is only a starting capacity, since each escaped char grows to six
            // characters.
            var sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ')
                    sb.Append(c);
                else
                    sb.AppendFormat("\\u{0:x4}", (int)c);
            }
            return sb.ToString();
        }
        #endregion
        #endregion

    }
}
