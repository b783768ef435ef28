/*
 * Builds the value/text option lists (Generic_DropdownList) used by the wallet, marketplace,
 * notification, event-request and profile code, drawing on three kinds of source. Most methods
 * walk an enum in Enums and pair each member's integer value with the text from
 * Enums.GetEnumDescription. Some build a PostgreSQL-backed service from the "PgSqlServices" and
 * "FilesDb" connection strings and hand the call to it. The rest run SQL directly through
 * DataManager.SQLExecute or a disposable Binarytree.Data.SQLExecute. No method keeps state between
 * calls, and every method catches any exception, logs it with ErrorHandler.ErrorLog and returns
 * null, so callers must test for null before binding.
 */
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Services.Magazine;
using SELMELIN.Data.Services.MyWallet;
using SELMELIN.Data.Services.MyWallet.MyWalletEnteries;
using SELMELIN.Data.Services.MyWallet.Product;
using SELMELIN.Data.Services.MyWallet.Product.ProductVersion;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// Turns Enums.Rule_Action_Type into dropdown items, one per value from Enum.GetValues,
        /// which orders values by their underlying number rather than by declaration order.
        /// </summary>
        public List<Generic_DropdownList> Rule_Action_Type()
        {
            List<Generic_DropdownList> lstRuleActionType = new List<Generic_DropdownList>();
	        // Any exception is caught below, so a failure never reaches the caller as an
	        // exception, only as a null list.
	        try
	        {
	            // Enum.GetValues yields boxed enum values; each one is read twice, once for its
	            // description and once unboxed to int.
	            foreach (var val in Enum.GetValues(typeof (Enums.Rule_Action_Type)))
	            {
	                Generic_DropdownList clsRuleActionType = new Generic_DropdownList();
	                // The label comes from the enum's description lookup, so renaming an option
	                // shown to users means changing the enum, not this method.
	                clsRuleActionType.text = Enums.GetEnumDescription(val);
	                // Unboxing to int works only when the enum's underlying type is int; any other
	                // underlying type throws InvalidCastException here, and the catch turns that
	                // into a null result.
	                clsRuleActionType.value = (int) val;

	                lstRuleActionType.Add(clsRuleActionType);
	            }
	            // ToList copies the list just built, so the caller gets a new instance.
	            return lstRuleActionType.ToList();
	        }
	        catch (Exception e)
	        {
	            // Null marks a failure, which differs from an enum with no members: that case
	            // skips the loop and returns an empty list.
	            ErrorHandler.ErrorLog(e.Message, "Data:listManager:Rule_Action_Type", "");
	            return null;
	        }
        }

        /// <summary>
        /// Same enum-to-dropdown walk over Enums.MyWalletRuleConditionParameter; a member declared
        /// as 3 becomes an item with value 3 and its description as text.
        /// </summary>
        public List<Generic_DropdownList> GetMyWalletRuleConditionParameter()
        {
            List<Generic_DropdownList> lstRuleConditionParameter = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.MyWalletRuleConditionParameter)))
                {
                    Generic_DropdownList clsRuleConditionParameter = new Generic_DropdownList();
                    clsRuleConditionParameter.text = Enums.GetEnumDescription(val);
                    // The stored value is the enum's number, so renumbering a member changes the
                    // value any consumer of this list receives for that option.
                    clsRuleConditionParameter.value = (int)val;

                    lstRuleConditionParameter.Add(clsRuleConditionParameter);
                }
                return lstRuleConditionParameter.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletRuleConditionParameter", "");
                return null;
            }
        }

        /// <summary>
        /// Reads Enums.MyWalletRuleConditionParameterValue, a different enum from the one used by
        /// GetMyWalletRuleConditionParameter, so the two lists can differ in both values and
        /// labels.
        /// </summary>
        public List<Generic_DropdownList> GetMyWalletRuleConditionParameterList()
        {
            List<Generic_DropdownList> lstRuleConditionParameter = new List<Generic_DropdownList>();
            try
            {
                // Items come out in ascending numeric order; for members numbered 1, 2 and 5 the
                // list holds three items in that order.
                foreach (var val in Enum.GetValues(typeof(Enums.MyWalletRuleConditionParameterValue)))
                {
                    Generic_DropdownList clsRuleConditionParameter = new Generic_DropdownList();
                    clsRuleConditionParameter.text = Enums.GetEnumDescription(val);
                    clsRuleConditionParameter.value = (int)val;

                    lstRuleConditionParameter.Add(clsRuleConditionParameter);
                }
                return lstRuleConditionParameter.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletRuleConditionParameter", "");
                return null;
            }
        }

        /// <summary>
        /// Builds the condition operator options from Enums.MyWalletRuleConditionOperator, in
        /// ascending order of the operators' numeric values, which is the order a bound dropdown
        /// shows them.
        /// </summary>
        public List<Generic_DropdownList> GetMyWalletRuleConditionOperator()
        {
            List<Generic_DropdownList> lstRuleConditionParameter = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.MyWalletRuleConditionOperator)))
                {
                    Generic_DropdownList clsRuleConditionParameter = new Generic_DropdownList();
                    clsRuleConditionParameter.text = Enums.GetEnumDescription(val);
                    clsRuleConditionParameter.value = (int)val;

                    lstRuleConditionParameter.Add(clsRuleConditionParameter);
                }
                return lstRuleConditionParameter.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletRuleConditionOperator", "");
                return null;
            }
        }

        /// <summary>
        /// Builds the condition value options from Enums.MyWalletRuleConditionValue with the same
        /// value/description pairing.
        /// </summary>
        public List<Generic_DropdownList> GetMyWalletRuleConditionValue()
        {
            List<Generic_DropdownList> lstMyWalletRuleConditionValue = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.MyWalletRuleConditionValue)))
                {
                    Generic_DropdownList clsRuleConditionParameter = new Generic_DropdownList();
                    clsRuleConditionParameter.text = Enums.GetEnumDescription(val);
                    clsRuleConditionParameter.value = (int)val;

                    lstMyWalletRuleConditionValue.Add(clsRuleConditionParameter);
                }
                return lstMyWalletRuleConditionValue.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletRuleConditionValue", "");
                return null;
            }
        }


        /// <summary>
        /// Builds the approval status options from Enums.MyWalletApprovalStatus; each item's value
        /// is the status enum's integer.
        /// </summary>
        public List<Generic_DropdownList> GetMyWalletApprovalStatus()
        {
            List<Generic_DropdownList> lstGetMyWalletApprovalStatus = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.MyWalletApprovalStatus)))
                {
                    Generic_DropdownList clsGetMyWalletApprovalStatus = new Generic_DropdownList();
                    clsGetMyWalletApprovalStatus.text = Enums.GetEnumDescription(val);
                    clsGetMyWalletApprovalStatus.value = (int)val;

                    lstGetMyWalletApprovalStatus.Add(clsGetMyWalletApprovalStatus);
                }
                return lstGetMyWalletApprovalStatus.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletApprovalStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Builds the wallet target type options from Enums.MyWalletTargetType.
        /// </summary>
        public List<Generic_DropdownList> GetMyWalletTargetType()
        {
            List<Generic_DropdownList> lstGetMyWalletTargetType = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.MyWalletTargetType)))
                {
                    Generic_DropdownList clsGetMyWalletTargetType = new Generic_DropdownList();
                    clsGetMyWalletTargetType.text = Enums.GetEnumDescription(val);
                    clsGetMyWalletTargetType.value = (int)val;

                    lstGetMyWalletTargetType.Add(clsGetMyWalletTargetType);
                }
                return lstGetMyWalletTargetType.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletApprovalStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Builds the wallet target options from Enums.MyWalletTarget, a separate enum from the
        /// target type list above.
        /// </summary>
        public List<Generic_DropdownList> GetMyWalletTarget()
        {
            List<Generic_DropdownList> lstGetMyWalletTarget = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.MyWalletTarget)))
                {
                    Generic_DropdownList clsGetMyWalletTarget = new Generic_DropdownList();
                    clsGetMyWalletTarget.text = Enums.GetEnumDescription(val);
                    clsGetMyWalletTarget.value = (int)val;

                    lstGetMyWalletTarget.Add(clsGetMyWalletTarget);
                }
                return lstGetMyWalletTarget.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletApprovalStatus", "");
                return null;
            }
        }
        /// <summary>
        /// Builds the entry source options from Enums.MyWalletEntriesSource.
        /// </summary>
        public List<Generic_DropdownList> GetMyWalletEntriesSource()
        {
            List<Generic_DropdownList> lstGetMyWalletEntriesSource = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.MyWalletEntriesSource)))
                {
                    Generic_DropdownList clsGetMyWalletEntriesSource = new Generic_DropdownList();
                    clsGetMyWalletEntriesSource.text = Enums.GetEnumDescription(val);
                    clsGetMyWalletEntriesSource.value = (int)val;

                    lstGetMyWalletEntriesSource.Add(clsGetMyWalletEntriesSource);
                }
                return lstGetMyWalletEntriesSource.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletApprovalStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Builds the bulk action options for wallet entries from Enums.MyWalletEntriesBulkActions;
        /// GetBulkAction reads a different enum.
        /// </summary>
        public List<Generic_DropdownList> GetMyWalletEntriesBulkActions()
        {
            List<Generic_DropdownList> lstGetMyWalletEntriesBulkActions = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.MyWalletEntriesBulkActions)))
                {
                    Generic_DropdownList clsGetMyWalletEntriesBulkActions = new Generic_DropdownList();
                    clsGetMyWalletEntriesBulkActions.text = Enums.GetEnumDescription(val);
                    clsGetMyWalletEntriesBulkActions.value = (int)val;

                    lstGetMyWalletEntriesBulkActions.Add(clsGetMyWalletEntriesBulkActions);
                }
                return lstGetMyWalletEntriesBulkActions.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletApprovalStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Gets the marketplace family options for one company through MarketplaceFamilyService,
        /// passing companyId on unchanged; GetFamilyList reaches the family table by running its
        /// own SQL instead.
        /// </summary>
        public List<Generic_DropdownList> GetMarketplaceFamilyList(int companyId)
        {
            try
            {
                // ConnectionStrings returns null for a name that is not configured, so ToString
                // throws NullReferenceException here and the method logs it and returns null.
                var connection = System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString();
                // The provider is fixed to Npgsql for both the main and the file database, so both
                // configured strings must be PostgreSQL connection strings.
                var provider = "Npgsql";
                var fileConnection = System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString();
                var fileProvider = "Npgsql";

                // A new service is built on every call from these four values; nothing is cached
                // between calls.
                var providerService = new MarketplaceFamilyService(connection, provider, fileConnection, fileProvider);

                return providerService.GetMarketplaceFamilyList(companyId);
            }
            catch (Exception e)
            {
                // The company id is logged as context so a failure can be tied to the company it
                // was requested for.
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMarketplaceFamilyList", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds the general bulk action options from Enums.Bulk_Action.
        /// </summary>
        public List<Generic_DropdownList> GetBulkAction()
        {
            List<Generic_DropdownList> lstBulkAction = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.Bulk_Action)))
                {
                    Generic_DropdownList clsBulkAction = new Generic_DropdownList();
                    clsBulkAction.text = Enums.GetEnumDescription(val);
                    clsBulkAction.value = (int)val;

                    lstBulkAction.Add(clsBulkAction);
                }
                return lstBulkAction.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetBulkAction", "");
                return null;
            }
        }

        /// <summary>
        /// Gets the reward type options for a company from EnteriesService.GetRewardTypeList, using
        /// the same connection setup as the other service-backed methods.
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeListdata(int companyId)
        {
            try
            {
                var connection = System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString();
                var provider = "Npgsql";
                var fileConnection = System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString();
                var fileProvider = "Npgsql";

                var providerService = new EnteriesService(connection, provider, fileConnection, fileProvider);

                return providerService.GetRewardTypeList(companyId);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetRewardTypeGroupList", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Gets the reward type group options for a company from the same EnteriesService, calling
        /// GetRewardTypeGroupList instead.
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeGroupListdata(int companyId)
        {
            try
            {
                var connection = System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString();
                var provider = "Npgsql";
                var fileConnection = System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString();
                var fileProvider = "Npgsql";

                var providerService = new EnteriesService(connection, provider, fileConnection, fileProvider);

                return providerService.GetRewardTypeGroupList(companyId);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetRewardTypeGroupList", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds target type options from Enums.EnteriesTargetType, which is separate from the
        /// MyWalletTargetType enum used by GetMyWalletTargetType.
        /// </summary>
        public List<Generic_DropdownList> GetEnteriesTargetType()
        {
            List<Generic_DropdownList> lstGetMyWalletTargetType = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.EnteriesTargetType)))
                {
                    Generic_DropdownList clsGetMyWalletTargetType = new Generic_DropdownList();
                    clsGetMyWalletTargetType.text = Enums.GetEnumDescription(val);
                    clsGetMyWalletTargetType.value = (int)val;

                    lstGetMyWalletTargetType.Add(clsGetMyWalletTargetType);
                }
                return lstGetMyWalletTargetType.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletApprovalStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Gets user options from ArticleSendInvitationService.GetUsers; unlike the other
        /// service-backed methods, no company id is passed in.
        /// </summary>
        public List<Generic_DropdownList> GetUsers()
        {
            try
            {
                // The same two connection strings are read as elsewhere, so a missing entry ends
                // in a logged failure and a null result.
                var connection = System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString();
                var provider = "Npgsql";
                var fileConnection = System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString();
                var fileProvider = "Npgsql";

                var providerService = new ArticleSendInvitationService(connection, provider, fileConnection, fileProvider);

                return providerService.GetUsers();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetMyWalletApprovalStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Builds the background notification entity options from
        /// Enums.BackgroundNotificationEntities.
        /// </summary>
        public List<Generic_DropdownList> GetBackgroundNotificationEntities()
        {
            List<Generic_DropdownList> backgroundNotificationEntities = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.BackgroundNotificationEntities)))
                {
                    Generic_DropdownList dropDownEntities = new Generic_DropdownList();
                    dropDownEntities.text = Enums.GetEnumDescription(val);
                    dropDownEntities.value = (int)val;

                    backgroundNotificationEntities.Add(dropDownEntities);
                }
                return backgroundNotificationEntities.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetBackgroundNotificationEntities", "");
                return null;
            }
        }

        /// <summary>
        /// Builds the background notification status options from
        /// Enums.BackgroundNotificationStatus.
        /// </summary>
        public List<Generic_DropdownList> GetBackgroundNotificationStatus()
        {
            List<Generic_DropdownList> getBackgroundNotificationStatus = new List<Generic_DropdownList>();
            try
            {
                foreach (var val in Enum.GetValues(typeof(Enums.BackgroundNotificationStatus)))
                {
                    Generic_DropdownList dropDownEntities = new Generic_DropdownList();
                    dropDownEntities.text = Enums.GetEnumDescription(val);
                    dropDownEntities.value = (int)val;

                    getBackgroundNotificationStatus.Add(dropDownEntities);
                }
                return getBackgroundNotificationStatus.ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetBackgroundNotificationStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Reads the time zone options from the sys_timezones table through the shared
        /// DataManager.SQLExecute.
        /// </summary>
        public List<Generic_DropdownList> TimeZoneList()
        {
            try
            {
                var lstemployeecategory = new List<TimeZones>();
                // The columns keep their own names so they bind to the TimeZones properties read
                // in the projection; the SQL sorts by timezone_id and OrderBy on value sorts again
                // in memory, so the order holds even if the query's ORDER BY is removed.
                return DataManager.SQLExecute.QueryList<TimeZones>(@" Select timezone_id, description from sys_timezones order by timezone_id ").Select(m => new Generic_DropdownList { value = m.timezone_id, text = m.description }).OrderBy(f => f.value).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:EmployeeCategories", "");
                return null;
            }
        }

        /// <summary>
        /// Reads the active language options from sys_language through DataManager.SQLExecute.
        /// </summary>
        public List<Generic_DropdownList> LanguageList()
        {
            try
            {
                var lstemployeecategory = new List<Language>();
                // The aliases ID and code match the Language properties read in the projection;
                // only rows with active = 1 are returned, each item shows the language code as its
                // text, and the list is sorted by id both in SQL and in memory.
                return DataManager.SQLExecute.QueryList<Language>(@" Select language_id ID, language_code code from sys_language where sys_language.active = 1  order by language_id ").Select(m => new Generic_DropdownList { value = m.ID, text = m.code }).OrderBy(f => f.value).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:EmployeeCategories", "");
                return null;
            }
        }


        /// <summary>
        /// Builds hour options for event requests from Enums.EventRequestByHours; each item's value
        /// is the enum member's integer, not a separately computed hour count.
        /// </summary>
        public List<Generic_DropdownList> EventRequestHoursByFrontend()
        {
            List<Generic_DropdownList> lstautoapprovalHour = new List<Generic_DropdownList>();
	        try
	        {
	            foreach (var val in Enum.GetValues(typeof (Enums.EventRequestByHours)))
	            {
	                Generic_DropdownList clsHours = new Generic_DropdownList();
	                clsHours.text = Enums.GetEnumDescription(val);
	                clsHours.value = (int) val;

	                lstautoapprovalHour.Add(clsHours);
	            }
	            return lstautoapprovalHour.ToList();
	        }
	        catch (Exception e)
	        {
	            ErrorHandler.ErrorLog(e.Message, "Data:listManager:Rule_Action_Type", "");
	            return null;
	        }
        }

        /// <summary>
        /// Builds minute options for event requests from Enums.EventRequestByMinutes, paired with
        /// EventRequestHoursByFrontend.
        /// </summary>
        public List<Generic_DropdownList> EventRequestMinuteByFrontend()
        {
            List<Generic_DropdownList> lstautoapprovalMinute = new List<Generic_DropdownList>();
	        try
	        {
	            foreach (var val in Enum.GetValues(typeof (Enums.EventRequestByMinutes)))
	            {
	                Generic_DropdownList clsMinutes = new Generic_DropdownList();
	                clsMinutes.text = Enums.GetEnumDescription(val);
	                clsMinutes.value = (int) val;

	                lstautoapprovalMinute.Add(clsMinutes);
	            }
	            return lstautoapprovalMinute.ToList();
	        }
	        catch (Exception e)
	        {
	            ErrorHandler.ErrorLog(e.Message, "Data:listManager:Rule_Action_Type", "");
	            return null;
	        }
        }

        /// <summary>
        /// Gets the version options of one product within a company; the fully qualified name
        /// selects the MyWalletProductService in the ProductVersion namespace even though the
        /// Product namespace is also imported.
        /// </summary>
        public List<Generic_DropdownList> GetProductVersionList(int companyId, int product_id)
        {
            try
            {
                var connection = System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString();
                var provider = "Npgsql";
                var fileConnection = System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString();
                var fileProvider = "Npgsql";

                var providerService = new Services.MyWallet.Product.ProductVersion.MyWalletProductService(connection, provider, fileConnection, fileProvider);

                // Both ids go straight to the service; this method does not check that product_id
                // belongs to companyId.
                return providerService.GetProductVersionList(companyId, product_id);
            }
            catch (Exception e)
            {
                // Only companyId is logged as context, so a failure record does not show which
                // product was asked for.
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetProductVersionList", companyId.ToString());
                return null;
            }
        }

        //for task and scorecards
        public List<Generic_DropdownList> GetRewardListForScorecards(int companyId)
        {
            // Gets the reward options for scorecards from SmartControlRuleService for one company.
            try
            {
                var connection = System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString();
                var provider = "Npgsql";
                var fileConnection = System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString();
                var fileProvider = "Npgsql";

                var providerService = new SmartControlRuleService(connection, provider, fileConnection, fileProvider);

                return providerService.GetRewardListForScorecards(companyId);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetRewardListForScorecards", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Gets the reward options for tasks from the same SmartControlRuleService, calling
        /// GetRewardListForTasks instead of the scorecard method.
        /// </summary>
        public List<Generic_DropdownList> GetRewardListForTasks(int companyId)
        {
            try
            {
                var connection = System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString();
                var provider = "Npgsql";
                var fileConnection = System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString();
                var fileProvider = "Npgsql";

                var providerService = new SmartControlRuleService(connection, provider, fileConnection, fileProvider);

                return providerService.GetRewardListForTasks(companyId);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetRewardListForTasks", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Reads a company's item groups straight from marketplace_item_group with a short-lived
        /// SQL executor.
        /// </summary>
        public List<Generic_DropdownList> GetGroupList(int companyID)
        {
            try
            {
                // This empty list is replaced by the query result, so its only effect is to give
                // the variable a starting value.
                var GroupList = new List<Generic_DropdownList>();

                // companyID is an int, so string.Format writes only its digits, for example 42
                // gives company_id = 42; the aliases value and text match the Generic_DropdownList
                // properties, and rows with is_deleted set are left out.
                string sqlQuery = string.Format(@"SELECT id as value, title as text FROM marketplace_item_group WHERE is_deleted=false AND company_id = {0};", companyID);
                // The using block disposes the executor after the query, including when Query
                // throws before the catch runs.
                using (var sqlExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    GroupList = sqlExecute.Query<Generic_DropdownList>(sqlQuery);
                }
                return GroupList;
            }
            catch (Exception e)
            {
                // The logged context carries the company id with a label, unlike the
                // service-backed methods, which log the bare number.
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetGroupList", "Company ID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Reads a company's item categories from marketplace_item_category with the same query
        /// shape as GetGroupList.
        /// </summary>
        public List<Generic_DropdownList> GetCategoryList(int companyID)
        {
            try
            {
                var Categories = new List<Generic_DropdownList>();

                // Same alias and soft-delete rules as the group query; only the table differs.
                string sqlQuery = string.Format(@"SELECT id as value, title as text FROM marketplace_item_category WHERE is_deleted=false AND company_id = {0};", companyID);
                using (var sqlExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    Categories = sqlExecute.Query<Generic_DropdownList>(sqlQuery);
                }
                return Categories;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetCategoryList", "Company ID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Reads a company's item families from marketplace_item_family directly.
        /// </summary>
        public List<Generic_DropdownList> GetFamilyList(int companyID)
        {
            try
            {
                var FamilyList = new List<Generic_DropdownList>();

                // Non-deleted families of the given company only, mapped to value and text by
                // column alias.
                string sqlQuery = string.Format(@"SELECT id as value, title as text FROM marketplace_item_family WHERE is_deleted=false AND company_id = {0};", companyID);
                using (var sqlExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    FamilyList = sqlExecute.Query<Generic_DropdownList>(sqlQuery);
                }
                return FamilyList;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetFamilyList", "Company ID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Reads a company's item subfamilies from marketplace_item_subfamily; no parent family is
        /// filtered on, so all of the company's subfamilies come back together.
        /// </summary>
        public List<Generic_DropdownList> GetSubFamilyList(int companyID)
        {
            try
            {
                var SubFamilyList = new List<Generic_DropdownList>();

                // The same company and is_deleted filters as the three queries above apply here.
                string sqlQuery = string.Format(@"SELECT id as value, title as text FROM marketplace_item_subfamily WHERE is_deleted=false AND company_id = {0};", companyID);
                using (var sqlExecute = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    SubFamilyList = sqlExecute.Query<Generic_DropdownList>(sqlQuery);
                }
                return SubFamilyList;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:GetSubFamilyList", "Company ID: " + companyID);
                return null;
            }
        }
    }
}
