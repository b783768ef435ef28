/*
 * Saves and deletes flow rule conditions through the condition repository. Repository exceptions
 * are caught and logged, and failure is reported through the return value: null from an upsert and
 * false from a delete. The four-argument constructor also builds a notification service from the
 * files connection settings. The repository-only constructor stores just the repository and leaves
 * every other field null.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using System;

namespace SELMELIN.Data.Services.CAT
{
    public class CATFlowRuleConditionService
    {
        private String dbconnstr { get; set; }

        private String dbprovider { get; set; }

        NotificationService notificationsSrv { get; set; }

        #region Repositories
        CATFlowRuleConditionRepository catFlowRuleConditionRuleRepo { get; set; }

        #endregion Repositories


        #region Constructors
        public CATFlowRuleConditionService(string dbConnString, string DbProvider, String dbConnStringFiles, string dbProviderFiles)
        {

            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.catFlowRuleConditionRuleRepo = new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATFlowRuleConditionService(String dbConnString, String dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.catFlowRuleConditionRuleRepo = new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");

        }

        public CATFlowRuleConditionService(CATFlowRuleConditionRepository catFlowRuleConditionRuleRepo)
        {
            this.catFlowRuleConditionRuleRepo = catFlowRuleConditionRuleRepo;
        }
        #endregion Constructors


        public CATFlowRuleConditionDetail UpsertCATFlowRuleCondition(CATFlowRuleConditionDetail data, int personID, int companyID)
        {
            try
            {

                // A null from this method can also mean the repository threw and the error was
                // logged with the company ID.
                return catFlowRuleConditionRuleRepo.UpsertCATFlowRuleCondition(data, personID, companyID);

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CATFlowRuleConditionService:UpsertCATFlowRuleCondition", "Company ID |" + companyID);
                return null;
            }
        }
        public Boolean DeleteCATFlowRuleCondition(int id)
        {
            try
            {
                // true only means that no exception was thrown; the repository call's own outcome
                // is not inspected.
                catFlowRuleConditionRuleRepo.DeleteCATFlowRuleCondition(id);
                return true;
            }
            catch (Exception e)
            {
                // The condition id is logged as context, since this method receives no company ID.
                ErrorHandler.ErrorLog(e.Message, "Data:CATFlowRuleConditionService:DeleteCATFlowRuleCondition", "Cat Flow Rule Condition ID |" + id);
                return false;
            }
        }
    }
}
