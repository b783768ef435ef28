/*
 * Builds dropdown option lists of value/text pairs for the listManager partial class, drawing on
 * three kinds of source. One method runs its own SQL through SQLExecute. Most methods build a
 * service object per call from the PgSqlServices and FilesDb connection strings, both with the
 * Npgsql provider, and return what that service gives back. The rest turn an enum from POCOs.Enums
 * into one item per member, with the member's description as text and its number as value. No
 * state is shared between calls and no call order is required. Every method catches any exception,
 * logs ex.Message through ErrorHandler.ErrorLog and returns null, so callers must check for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using SELMELIN.Data.Services;
using SELMELIN.Data.Services.CAT;
using System.Configuration;
using SELMELIN.Data.Services.MyWallet;

namespace SELMELIN.Data
{
   public partial class listManager
    {
        #region MyWallet


        /// <summary>
        /// Lists one company's product categories that are not marked deleted by querying
        /// mywallet_product_category directly rather than through a service class. On any exception
        /// it logs and returns null, so a null result means failure, not a company without
        /// categories.
        /// </summary>
        public List<Generic_DropdownList> SearchMarketPlaceProductCategories(int company_id)
        {
            try
            {
                var categories = new List<Generic_DropdownList>();
                // The id and description columns are aliased to value and text so that each row
                // lines up with the value and text members of Generic_DropdownList. company_id is
                // an int, so the formatted statement only gains a number: for 42 it ends "AND
                // company_id = 42;". The is_deleted=false filter drops soft-deleted categories.
                string strSQL = string.Format("SELECT id as value, description as text FROM mywallet_product_category WHERE is_deleted=false AND company_id = {0};", company_id);
                // The using block disposes the SQLExecute command as soon as the query returns or
                // throws, before control reaches the catch block.
                using (var cmd = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The empty list created above is replaced by whatever Query returns; that
                    // result is what the method hands back.
                    categories = cmd.Query<Generic_DropdownList>(strSQL);
                }
                return categories;
            }
            catch (Exception ex)
            {
                // The location label here reads "Data:SearchEngine" rather than
                // "Data:listManager", and the company id is passed as context so failing calls can
                // be matched to a company.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchMarketPlaceProductCategories", "Company ID: " + company_id);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Passes companyId and type through unchanged to
        /// QuestionLibraryService.GetquestionlibraryList. This method adds only the service
        /// construction and the exception handling around it.
        /// </summary>
        public List<Generic_DropdownList> LibraryGroupList(int companyId, int type) {
            try
            {
                 // The service is built from two named connection strings, each paired with the
                 // provider name "Npgsql". If either name is missing from configuration, the
                 // indexer yields null and ToString throws. That exception lands in the catch
                 // below, so the method returns null instead of a list.
                 var element= new QuestionLibraryService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return  element.GetquestionlibraryList(companyId, type);
            }
            catch (Exception ex)
            {
                // Only companyId is written as context; the type argument does not appear in the
                // log entry.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroupList", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns LibraryGroup_A_Service.GetLibraryGroupList for the company. The service is
        /// created, used and discarded within one expression, so nothing carries over from one call
        /// to the next.
        /// </summary>
        public List<Generic_DropdownList> LibraryGroup_A_List(int companyId)
        {
            try
            {

                return new LibraryGroup_A_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetLibraryGroupList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_A_List", companyId.ToString());
                return null;
            }

        }

        /// <summary>
        /// Uses the same service class as LibraryGroup_A_List but calls
        /// GetLibrarytasklistGroupListA, so the two methods read different lists through one
        /// service type.
        /// </summary>
        public List<Generic_DropdownList> LibraryTasklistGroup_A_List(int companyId)
        {
            try
            {

                return new LibraryGroup_A_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetLibrarytasklistGroupListA(companyId);
            }
            catch (Exception ex)
            {
                // Errors are logged under the label "Data:listManager:LibraryGroup_A_List", which
                // LibraryGroup_A_List also uses. Entries from the two can only be told apart by
                // the exception message.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_A_List", companyId.ToString());
                return null;
            }

        }


        /// <summary>
        /// Calls GetLibraryTasklistGroupList on LibraryGroup_B_Service, the same service class that
        /// LibraryGroup_B_List uses with GetLibraryGroupList.
        /// </summary>
        public List<Generic_DropdownList> LibraryTasklistGroup_B_List(int companyId)
        {
            try
            {

                return new LibraryGroup_B_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetLibraryTasklistGroupList(companyId);
            }
            catch (Exception ex)
            {
                // Shares its log label with LibraryGroup_B_List.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_B_List", companyId.ToString());
                return null;
            }

        }
        /// <summary>
        /// Calls GetTasklistLibraryGroupList on LibraryGroup_C_Service, the class that
        /// LibraryGroup_C_List uses with GetLibraryGroupList.
        /// </summary>
        public List<Generic_DropdownList> LibraryTasklistGroup_C_List(int companyId)
        {
            try
            {

                return new LibraryGroup_C_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetTasklistLibraryGroupList(companyId);
            }
            catch (Exception ex)
            {
                // Shares its log label with LibraryGroup_C_List.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_C_List", companyId.ToString());
                return null;
            }

        }


        /// <summary>
        /// Returns LibraryGroup_B_Service.GetLibraryGroupList for the company and returns null
        /// after logging if construction or the call throws.
        /// </summary>
        public List<Generic_DropdownList> LibraryGroup_B_List(int companyId)
        {
            try
            {
                return new LibraryGroup_B_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetLibraryGroupList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_B_List", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns LibraryGroup_C_Service.GetLibraryGroupList for the company and follows the same
        /// null-on-failure rule as the other service-backed lists.
        /// </summary>
        public List<Generic_DropdownList> LibraryGroup_C_List(int companyId)
        {
            try
            {
                return new LibraryGroup_C_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetLibraryGroupList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_C_List", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Uses QuestionLibraryService, the class LibraryGroupList uses, and calls
        /// GetDifficultyLevelList on it with the company id.
        /// </summary>
        public List<Generic_DropdownList> GetDifficultyLevelList(int companyId)
        {
            try
            {
                var element = new QuestionLibraryService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return element.GetDifficultyLevelList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetDifficultyLevelList", companyId.ToString());
                return null;
            }
        }


        /// <summary>
        /// Builds its options from the CAT_Question_Title_Group_Options enum without touching the
        /// database, so the result depends only on the enum and its descriptions, not on the
        /// company.
        /// </summary>
        public List<Generic_DropdownList> CAT_Title_Group_Options()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                // Enum.GetValues returns the members sorted by their underlying numeric value, so
                // the dropdown order follows the numbers, not the order in which the members are
                // declared.
                foreach (POCOs.Enums.CAT_Question_Title_Group_Options value in Enum.GetValues(typeof(POCOs.Enums.CAT_Question_Title_Group_Options)))
                {

                    var Item = new Generic_DropdownList();
                    // The visible text comes from GetEnumDescription and the submitted value is
                    // the member's numeric value. A member numbered 3 becomes an item with value 3
                    // whatever its text is.
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                // ToList copies the items into a new list, so the caller receives a separate list
                // instance from groupOptions.
                return groupOptions.ToList();

            }
            catch (Exception ex)
            {
                // Logged under "Data:listManager:CAT_Group_Options", a label that
                // CAT_Group_Options and CAT_Question_Type also use. Context is an empty string
                // because there is no company id here.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CAT_Group_Options", "");
                return null;
            }
        }

        /// <summary>
        /// Same enum-to-options pattern as CAT_Title_Group_Options, applied to
        /// CAT_QuestionGroup_Options, and with no database access.
        /// </summary>
        public List<Generic_DropdownList> CAT_Group_Options()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.CAT_QuestionGroup_Options value in Enum.GetValues(typeof(POCOs.Enums.CAT_QuestionGroup_Options)))
                {

                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CAT_Group_Options", "");
                return null;
            }
        }

        /// <summary>
        /// Returns QuestionGroup_A_Service.GetquestionGroupList for the company and returns null
        /// after logging on any exception.
        /// </summary>
        public List<Generic_DropdownList> QuestionGroup_A_List(int companyId)
        {
            try
            {
                return new QuestionGroup_A_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetquestionGroupList(companyId);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:QuestionGroup_A_List", companyId.ToString());
                return null;
            }

        }


        /// <summary>
        /// Identical in shape to QuestionGroup_A_List but backed by QuestionGroup_B_Service.
        /// </summary>
        public List<Generic_DropdownList> QuestionGroup_B_List(int companyId)
        {
            try
            {
                return new QuestionGroup_B_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetquestionGroupList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:QuestionGroup_B_List", companyId.ToString());
                return null;
            }

        }


        /// <summary>
        /// Identical in shape to QuestionGroup_A_List but backed by QuestionGroup_C_Service.
        /// </summary>
        public List<Generic_DropdownList> QuestionGroup_C_List(int companyId)
        {
            try
            {
                return new QuestionGroup_C_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetquestionGroupList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:QuestionGroup_C_List", companyId.ToString());
                return null;
            }

        }
        /// <summary>
        /// Reads the company's list through QuestionService.GetLibraryList, the same service class
        /// that CAT_Question_List uses with GetQuestionList.
        /// </summary>
        public List<Generic_DropdownList> GetLibraryList(int companyId)
        {
            try
            {
                var element = new QuestionService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return element.GetLibraryList(companyId);


            }
            catch (Exception ex)
            {
                // Failures are logged under the label "Data:listManager:SegmentCustomAttribute",
                // not under this method's name.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SegmentCustomAttribute", companyId.ToString());
                return null;
            }
        }


        /// <summary>
        /// Turns the CAT_Question_Type enum into options in ascending numeric order. It needs no
        /// company id and makes no database call.
        /// </summary>
        public List<Generic_DropdownList> CAT_Question_Type()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.CAT_Question_Type value in Enum.GetValues(typeof(POCOs.Enums.CAT_Question_Type)))
                {

                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CAT_Group_Options", "");
                return null;
            }
        }



        /// <summary>
        /// Returns CATGroup_A_Service.GetCATGroupList for the company. The B and C variants below
        /// differ only in the service class they construct.
        /// </summary>
        public List<Generic_DropdownList> CATGroup_A_List(int companyId)
        {
            try
            {

                return new CATGroup_A_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetCATGroupList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CATGroup_A_List", companyId.ToString());
                return null;
            }

        }



        /// <summary>
        /// Same as CATGroup_A_List but backed by CATGroup_B_Service.
        /// </summary>
        public List<Generic_DropdownList> CATGroup_B_List(int companyId)
        {
            try
            {
                return new CATGroup_B_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetCATGroupList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CATGroup_B_List", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same as CATGroup_A_List but backed by CATGroup_C_Service.
        /// </summary>
        public List<Generic_DropdownList> CATGroup_C_List(int companyId)
        {
            try
            {
                return new CATGroup_C_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql").GetCATGroupList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CATGroup_C_List", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Options come from the CAT_Setting_Starting_Action enum, one item per member, ordered by
        /// numeric value.
        /// </summary>
        public List<Generic_DropdownList> GetStartingAction()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.CAT_Setting_Starting_Action value in Enum.GetValues(typeof(POCOs.Enums.CAT_Setting_Starting_Action)))
                {

                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetStartingAction", "");
                return null;
            }
        }

        /// <summary>
        /// Options come from the CAT_Scoring_Methods enum, one item per member, ordered by numeric
        /// value.
        /// </summary>
        public List<Generic_DropdownList> GetScoringMethods()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.CAT_Scoring_Methods value in Enum.GetValues(typeof(POCOs.Enums.CAT_Scoring_Methods)))
                {

                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetScoringMethods", "");
                return null;
            }
        }
        /// <summary>
        /// Returns CATSettingService.GetCATList for the company. The service is built with the same
        /// two connection strings as the other service-backed lists.
        /// </summary>
        public List<Generic_DropdownList> CAT_List(int companyId)
        {
            try
            {
                var element = new CATSettingService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return element.GetCATList(companyId);

            }
            catch (Exception ex)
            {
                // Logged under the label "Data:listManager:LibraryGroup_A_List", not under this
                // method's name.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_A_List", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns QuestionService.GetQuestionList for the company. Errors are logged under the
        /// LibraryGroup_A_List label.
        /// </summary>
        public List<Generic_DropdownList> CAT_Question_List(int companyId)
        {
            try
            {
                var element = new QuestionService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return element.GetQuestionList(companyId);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_A_List", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns Assign_CAT_To_Entities_Service.Get_Notified_User_List for the company. The next
        /// two methods build the same service class and call its other list methods.
        /// </summary>
        public List<Generic_DropdownList> Notified_Users_List(int companyId)
        {
            try
            {
                var client = new Assign_CAT_To_Entities_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return client.Get_Notified_User_List(companyId);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_A_List", companyId.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns Assign_CAT_To_Entities_Service.Get_Teams_Target_List for the company, with
        /// errors logged under the LibraryGroup_A_List label.
        /// </summary>
        public List<Generic_DropdownList> Get_Teams_Target_List(int companyId)
        {
            try
            {
                var client = new Assign_CAT_To_Entities_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return client.Get_Teams_Target_List(companyId);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LibraryGroup_A_List", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Unlike every other method here, this one returns Generic_DropdownListString items, so
        /// callers cannot treat its result as a List&lt;Generic_DropdownList&gt;.
        /// </summary>
        public List<Generic_DropdownListString> Get_Users_Target_List(int companyId)
        {
            try
            {
                var client = new Assign_CAT_To_Entities_Service(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return client.Get_Users_Target_List(companyId);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:Get_Users_Target_List", companyId.ToString());
                return null;
            }
        }



        /// <summary>
        /// Options come from the CATRuleConditionParameter enum, one item per member, ordered by
        /// numeric value.
        /// </summary>
        public List<Generic_DropdownList> GetCATRuleConditionParameter()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.CATRuleConditionParameter value in Enum.GetValues(typeof(POCOs.Enums.CATRuleConditionParameter)))
                {

                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetCATRuleConditionParameter", "");
                return null;
            }
        }
        /// <summary>
        /// Options come from the CATRuleConditionOperator enum, one item per member, ordered by
        /// numeric value.
        /// </summary>
        public List<Generic_DropdownList> GetCATRuleConditionOperator()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.CATRuleConditionOperator value in Enum.GetValues(typeof(POCOs.Enums.CATRuleConditionOperator)))
                {

                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();

            }
            catch (Exception ex)
            {
                // Logged under the GetCATRuleConditionParameter label, so operator and parameter
                // failures share one label.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetCATRuleConditionParameter", "");
                return null;
            }
        }

        /// <summary>
        /// Options come from the CATRuleConditionValue enum, one item per member, ordered by
        /// numeric value.
        /// </summary>
        public List<Generic_DropdownList> GetCATRuleConditionValue()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.CATRuleConditionValue value in Enum.GetValues(typeof(POCOs.Enums.CATRuleConditionValue)))
                {

                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetCATRuleConditionValue", "");
                return null;
            }
        }

        /// <summary>
        /// Options come from the CATRuleActions enum, but one member is left out of the list.
        /// </summary>
        public List<Generic_DropdownList> GetCATRuleActions()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.CATRuleActions value in Enum.GetValues(typeof(POCOs.Enums.CATRuleActions)))
                {
                    // Multiple_Selections is skipped, so the list has one item fewer than the enum
                    // has members. An enum of five actions yields four options, and no item ever
                    // carries Multiple_Selections' numeric value.
                    if (value != POCOs.Enums.CATRuleActions.Multiple_Selections)
                    {
                        var Item = new Generic_DropdownList();
                        Item.text = POCOs.Enums.GetEnumDescription(value);
                        Item.value = (int)value;

                        groupOptions.Add(Item);
                    }
                }
                return groupOptions.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetCATRuleActions", "");
                return null;
            }
        }

        /// <summary>
        /// Reads reward type groups from the database through RewardTypeGroupService, whereas
        /// GetRewardTypeGroup below builds a fixed list from the Reward_Type_Group enum. Pick the
        /// one whose value numbering the caller expects.
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeGroupList(int companyId)
        {
            try
            {
                var element = new RewardTypeGroupService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return element.GetRewardTypeGroupList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetRewardTypeGroupList", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds its options from the Reward_Type_Group enum with no company filter and no
        /// database call.
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeGroup()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.Reward_Type_Group value in Enum.GetValues(typeof(POCOs.Enums.Reward_Type_Group)))
                {
                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetRewardTypeGroup", "");
                return null;
            }
        }
        /// <summary>
        /// Returns RewardTypeService.GetRewardTypeList for the company.
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeList(int companyId)
        {
            try
            {
                var element = new RewardTypeService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return element.GetRewardTypeList(companyId);
            }
            catch (Exception ex)
            {
                // Logged under the GetRewardTypeGroupList label, not under this method's name.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetRewardTypeGroupList", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns EventTriggersService.GetTriggerEventList for the company and returns null after
        /// logging if that throws.
        /// </summary>
        public List<Generic_DropdownList> GetTriggerEventList(int companyId)
        {
            try
            {
                var service = new EventTriggersService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return service.GetTriggerEventList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetTriggerEventList", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Options come from the Trigger_Value enum, one item per member, ordered by numeric value.
        /// </summary>
        public List<Generic_DropdownList> TriggerList()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();
                foreach (POCOs.Enums.Trigger_Value value in Enum.GetValues(typeof(POCOs.Enums.Trigger_Value)))
                {
                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();
            }
            catch (Exception ex)
            {
                // Logged under the "Data:listManager:ModuleList" label, which ModuleList also
                // uses.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ModuleList", "");
                return null;
            }
        }

        /// <summary>
        /// Options come from the Modules enum, one item per member, ordered by numeric value. Like
        /// the other enum lists it returns a new list on each call, so callers may change the
        /// result without affecting later calls.
        /// </summary>
        public List<Generic_DropdownList> ModuleList()
        {
            try
            {
                var groupOptions = new List<Generic_DropdownList>();

                foreach (POCOs.Enums.Modules value in Enum.GetValues(typeof(POCOs.Enums.Modules)))
                {
                    var Item = new Generic_DropdownList();
                    Item.text = POCOs.Enums.GetEnumDescription(value);
                    Item.value = (int)value;

                    groupOptions.Add(Item);
                }
                return groupOptions.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ModuleList", "");
                return null;
            }
        }

    }
}
