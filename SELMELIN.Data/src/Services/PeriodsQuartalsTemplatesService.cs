/*
 * Looks up a company's period-quarter template through a PeriodsQuartalsTemplatesRepository built
 * from the connection string and provider given to the constructor. The read method passes false
 * as the repository's third argument. On any exception it logs the message with the company id and
 * returns null instead of throwing, so callers must check for null.
 */
using System;
using System.Dynamic;
using System.Runtime.Remoting.Messaging;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs.ScorecardsNew;


namespace SELMELIN.Data.Services
{
    public class PeriodsQuartalsTemplatesService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private PeriodsQuartalsTemplatesRepository periodsQuartalsTemplatesRepo { get; set; }

        public PeriodsQuartalsTemplatesService(string dbConnString, string dbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            periodsQuartalsTemplatesRepo = new PeriodsQuartalsTemplatesRepository(dbconnstr, dbprovider, "id");
        }


        public PeriodsQuartalsTemplatesService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            periodsQuartalsTemplatesRepo = new PeriodsQuartalsTemplatesRepository(dbconnstr, dbprovider, "id");
        }

        public PeriodsQuartalsTemplatesService()
        {
        }



        /// <summary>
        /// A null result can mean either a thrown exception or whatever the repository returns for
        /// a missing template. The log context carries only the company id, not the template id.
        /// </summary>
        public PeriodsQuartalsTemplates GetPeriodQuartalTemplate(int company_id, int period_template_id)
        {
            try
            {
                return periodsQuartalsTemplatesRepo.GetPeriodQuartalTemplate(company_id, period_template_id, false);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:PeriodsQuartalsTemplatesService:GetPeriodQuartalTemplate", "CompanyID: " + company_id);
                return null;
            }
        }

    }
}
