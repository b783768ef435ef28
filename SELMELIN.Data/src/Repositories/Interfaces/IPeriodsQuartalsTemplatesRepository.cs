/*
 * Fetches a single period template by id, scoped to the company.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IPeriodsQuartalsTemplatesRepository
    {
        PeriodsQuartalsTemplates GetPeriodQuartalTemplate(int company_id, int period_template_id, bool keepDbConnectionOpen = false);
    }
}
