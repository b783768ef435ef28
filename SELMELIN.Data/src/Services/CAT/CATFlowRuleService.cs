/*
 * Manages flow rules that belong to a CAT setting, using repositories for rules, their conditions
 * and setting levels. When a rule is inserted it gets the next display order. Deleting a rule
 * renumbers the rest, and moving a rule swaps positions with its neighbour. Reading one rule also
 * loads its conditions with readable display values. Most methods catch exceptions, log them
 * through ErrorHandler.ErrorLog and return null, false or 0 instead of throwing.
 * SearchCATFlowRule, GetCATFlowRule, ReOrderCATFlowRule and GetCATCopyRules have no handler, so
 * their errors reach the caller.
 */
using BTInfra.Data;
using Npgsql;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.CAT
{
    public class CATFlowRuleService
    {
        /// <summary>
        /// Used only by the first two constructors to build the repositories.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private CATFlowRuleRepository catFlowRuleRepo { get; set; }
        private CATFlowRuleConditionRepository catFlowRuleConditionRepo { get; set; }
        private CATSettingLevelRepository catSettingLevelRepo { get; set; }

        /// <summary>
        /// The rule, condition and level repositories all share the first connection and each gets
        /// the string "id". The second connection pair goes only to NotificationService.
        /// </summary>
        public CATFlowRuleService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            catFlowRuleRepo = new CATFlowRuleRepository(dbconnstr, dbprovider, "id");
            catFlowRuleConditionRepo =new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATFlowRuleService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            catFlowRuleRepo = new CATFlowRuleRepository(dbconnstr, dbprovider, "id");
            catFlowRuleConditionRepo = new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes ready-made repositories, so dbconnstr, dbprovider and notificationsSrv stay null.
        /// </summary>
        public CATFlowRuleService(CATFlowRuleRepository catFlowRuleRepo,CATFlowRuleConditionRepository catFlowRuleConditionRepo, CATSettingLevelRepository catSettingLevelRepo)
        {
            this.catFlowRuleRepo = catFlowRuleRepo;
            this.catFlowRuleConditionRepo = catFlowRuleConditionRepo;
            this.catSettingLevelRepo = catSettingLevelRepo;
        }

        /// <summary>
        /// UPDATING CAT Rule
        /// </summary>
        /// <param name="CATFlow rule object,Person ID, Company ID"></param>
        /// <remarks>Save/Update CAT Rule in the Database</remarks>         
        public CATFlowRuleDetail UpsertCATFlowRule(CATFlowRuleDetail data, int personID, int companyID)
        {
            try
            {
                //Get Display Order from DB
                if(data.id == 0)
                {
                    // A new rule (id 0) goes after the rules its setting already has: with 3 rules
                    // for that cat_setting_id it gets display_order 4. An existing rule keeps the
                    // display_order it carries.
                    var rulesCount = catFlowRuleRepo.GetTotalCount("cat_setting_id=" +  data.cat_setting_id);
                    data.display_order = rulesCount + 1;
                }
                
                return catFlowRuleRepo.UpsertCATFlowRule(data, personID, companyID); // UPDATING CAT Rule
            }
            catch (Exception ex)
            {
                // Any failure is logged with the company id and null is returned, so callers must
                // check for null.
                ErrorHandler.ErrorLog(ex.Message, "Data:CATFlowRuleService:UpsertCATFlowRule", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// UPDATING copied CAT Rule
        /// </summary>
        /// <param name="CATFlow rule object,Person ID, Company ID"></param>
        /// <remarks>Save/Update copied CAT Rule in the Database</remarks>         
        public CATFlowRuleDetail UpsertCopyCATFlowRule(CATFlowRuleDetail data, int personID, int companyID)
        {
            try
            {
                //Get Display Order from DB
                if (data.id == 0)
                {
                    // Numbers new rules the same way as UpsertCATFlowRule; only the repository
                    // call differs.
                    var rulesCount = catFlowRuleRepo.GetTotalCount("cat_setting_id=" + data.cat_setting_id);
                    data.display_order = rulesCount + 1;
                }

                return catFlowRuleRepo.UpsertCopyCATFlowRule(data, personID, companyID); // UPDATING CAT Rule
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATFlowRuleService:UpsertCATFlowRule", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Get All CAT Rules
        /// </summary>
        /// <param name="setting id"></param>
        /// <remarks>Get the CAT Rules using CAT Setting Id</remarks>         
        public List<CATFlowRuleDetail> SearchCATFlowRule(int cat_setting_id, string sortBy = "display_order", string order = "ASC")
        {
            // Matches sortBy against CATFlowRuleDetail property names, ignoring case, and passes
            // on the property's own spelling. Only a real property name reaches the repository:
            // "DISPLAY_ORDER" becomes "display_order", and an empty or unknown name falls back to
            // display_order.
            var property = string.IsNullOrEmpty(sortBy) ? null : typeof(CATFlowRuleDetail).GetProperties()
                .FirstOrDefault(p => string.Equals(p.Name, sortBy, StringComparison.OrdinalIgnoreCase));
            string sortColumn = property != null ? property.Name : "display_order";
            // Only "DESC" in any case gives descending order; null or any other value gives ASC.
            string sortOrder = string.Equals(order, "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            return catFlowRuleRepo.SearchCATFlowRule(cat_setting_id, sortColumn, sortOrder);
        }

        /// <summary>
        /// Delete CAT Rule
        /// </summary>
        /// <param name="CATFlow rule id"></param>
        /// <remarks>Delete CAT Rule in the Database and reorder the remaining rules</remarks>         
        public bool DeleteCATFlowRule(int id)
        {
            try
            {
                // Stays 0 when no rule has this id, and ReOrderCATFlowRule then does nothing.
                int catSettingId = 0;
                //Get Flow Rule data to get cat_setting_id
                CATFlowRule catFlowRule = catFlowRuleRepo.GetData("id = " + id).FirstOrDefault();
                if(catFlowRule != null)
                {
                    catSettingId = catFlowRule.cat_setting_id;
                }
                //Delete Flow Rule
                catFlowRuleRepo.DeleteCATFlowRule(id);
                //ReOrder
                ReOrderCATFlowRule(catSettingId);

                return true; // DELETING CAT Rule
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATFlowRuleService:DeleteCATFlowRule", "Cat Flow Rule ID |" + id);
                return false;
            }
        }

        /// <summary>
        /// Get CAT Rule
        /// </summary>
        /// <param name="CATFlow rule id"></param>
        /// <remarks>Get the CAT Rule with its conditions from the Database</remarks>         
        public CATFlowRuleDetail GetCATFlowRule(int id)
        {
            // SingleOrDefault throws if more than one row matches the id. The method has no
            // try/catch, so that error reaches the caller.
            CATFlowRuleDetail catFlowRule = new CATFlowRuleDetail(catFlowRuleRepo.GetData("id = " + id).SingleOrDefault());
            List<CATFlowRuleCondition> catFlowRuleCondition = catFlowRuleConditionRepo.GetData("cat_flow_rule_id = " + id).ToList();
            catFlowRule.conditions = new List<CATFlowRuleConditionDetail>();
            // Conditions are added in id order, so the returned list has a stable order.
            foreach (CATFlowRuleCondition cond in catFlowRuleCondition.OrderBy(x => x.id))
            {
                CATFlowRuleConditionDetail val = new CATFlowRuleConditionDetail(cond);
                
                // For parameter 1 the value holds a setting level id, and display_value shows that
                // level's title. If the value is not an integer or no level has that id,
                // display_value is left as the constructor set it. Every other parameter shows its
                // raw value.
                if(val.parameter_id == 1)
                {
                    int levelId;
                    if (int.TryParse(val.value, out levelId))
                    {
                        CATSettingLevel cs = catSettingLevelRepo.GetData("id = " + levelId).SingleOrDefault();
                        if (cs != null)
                        {
                            val.display_value = cs.title;
                        }
                    }
                }else
                {
                    val.display_value = val.value;
                }
                catFlowRule.conditions.Add(val);
            }
            return catFlowRule;
        }

        /// <summary>
        /// Reorder CAT Rules
        /// </summary>
        /// <param name="setting id"></param>
        /// <remarks>Renumber the display order of the CAT Rules of a CAT Setting</remarks>         
        public bool ReOrderCATFlowRule(int id)
        {
            // id is the setting id. An id of 0 means the setting was not found, and nothing is
            // renumbered.
            if (id != 0)
            {
                var list = catFlowRuleRepo.SearchCATFlowRule(id, "display_order", "ASC");
                if (list != null && list.Count > 0)
                {
                    // Rules are read in their current display order and written back as 1..n, one
                    // repository update per rule.
                    for (int i = 0; i < (list.Count); i++)
                    {
                        var flowrule = list[i];
                        int displayorder = i + 1;
                        catFlowRuleRepo.UpdateCATRuleOrder(flowrule.id, displayorder);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// UPDATING CAT Rule Order
        /// </summary>
        /// <param name="CATFlow rule id, movement"></param>
        /// <remarks>Swap the display order of the CAT Rule with its neighbour in the Database</remarks>         
        public bool UpdateCATFlowRuleOrder(int id, string movement)
        {
            try
            {
                //Get CAT Rule Data
                var flowRuleData = catFlowRuleRepo.GetData("id = " + id).FirstOrDefault();
                CATFlowRuleDetail currentFlowRule = new CATFlowRuleDetail();
                CATFlowRuleDetail adjFlowRule = new CATFlowRuleDetail();
                var orderedList = catFlowRuleRepo.SearchCATFlowRule(flowRuleData.cat_setting_id, "display_order", "ASC");

                currentFlowRule = orderedList.Where(x => x.id == id).FirstOrDefault();
                // Positions come from the list index and not from the stored display_order, so the
                // swap also writes 1-based orders.
                var currentIndex = orderedList.IndexOf(currentFlowRule);

                int new_order_no = 0;
                // For example, with ordered list [A, B, C], moving C "UP" gives currentIndex 2,
                // adjFlowRule B and new_order_no 1. C is then written as 2 and B as 3. Moving the
                // first rule up or the last rule down indexes outside the list; that is caught and
                // the method returns false.
                if (movement == "UP")
                {
                    adjFlowRule = orderedList[(currentIndex - 1)];
                    new_order_no = currentIndex - 1;
                }
                else if (movement == "DOWN")
                {
                    adjFlowRule = orderedList[(currentIndex + 1)];
                    new_order_no = currentIndex + 1;
                }
                // The two updates are separate calls. If the second one fails, the first stays
                // written and false is returned.
                catFlowRuleRepo.UpdateCATRuleOrder(currentFlowRule.id, (new_order_no + 1));
                catFlowRuleRepo.UpdateCATRuleOrder(adjFlowRule.id, (currentIndex + 1));
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATFlowRuleService:UpdateCATFlowRuleOrder", "Cat Setting Level ID |" + id);
                return false;
            }
        }

        /// <summary>
        /// UPDATING CAT Rules
        /// </summary>
        /// <param name="CATFlowRule list,Person ID, Company ID"></param>
        /// <remarks>Save/Update CAT Rules in the Database</remarks>         
        public List<CATFlowRuleDetail> UpsertCATRules(List<CATFlowRuleDetail> data, int personID, int companyID)
        {
            try
            {
                // Each rule is saved exactly as given. Unlike UpsertCATFlowRule, new rules get no
                // display order here. The input list is returned, not the repository results.
                foreach(CATFlowRuleDetail focusarea in data)
                {
                    catFlowRuleRepo.UpsertCATFlowRule(focusarea, personID, companyID);
                }
                    
                return data;
            }
            catch (Exception ex)
            {
                // If a save fails partway, the rules saved before it stay saved and null is
                // returned.
                ErrorHandler.ErrorLog(ex.Message, "Data:CATSettingLevelService:UpsertCATSettingLevels", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Get CAT Rule
        /// </summary>        
        public List<CATFlowRuleDetail> GetCATCopyRules(int companyID)
        {
            return catFlowRuleRepo.GetCATCopyRules(companyID);
        }

        /// <summary>
        /// Get CAT Rule USing Setting Level ID
        /// </summary>        
        public int GetCATFlowRuleUsingLevelId(int cat_setting_id, int cat_setting_level_id)
        {
            try
            {
                // Counts the rules of the setting whose level column equals the given level id. It
                // returns 0 when there are none or when the query fails.
                List<CATFlowRule> catFlowRulesData = catFlowRuleRepo.GetData("cat_setting_id = " + cat_setting_id + " AND level = " + cat_setting_level_id).ToList();
                if(catFlowRulesData != null && catFlowRulesData.Count > 0)
                {
                    return catFlowRulesData.Count;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATFlowRuleService:GetCATFlowRuleUsingLevelId", "CAT Setting ID |" +cat_setting_id+ "CAT Setting Level ID |" +cat_setting_level_id);
                return 0;
            }
        }

        /// <summary>
        /// Get CAT Rules By IDS
        /// </summary>
        /// <param name="ids,Company Id"></param>
        /// <remarks>Returns data related to selected CAT Rules in the platform</remarks>  
        public List<CATFlowRuleDetail> GetCATCopyRulesByIds(List<int> ids, int companyID)
        {
            try
            {
                // A null or empty id list returns null without querying.
                if (ids != null && ids.Count > 0)
                {
                    // The ids are joined with commas, for example [3, 7, 9] becomes "3,7,9".
                    var ids_as_string = string.Join(",", ids);

                    return catFlowRuleRepo.GetCATCopyRulesByIds(ids_as_string, companyID);
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATFlowRuleService:GetCATCopyRules", "Company ID |" + companyID);
                return null;
            }
        }

    }
}
