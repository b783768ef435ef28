/*
 * Lists the period item templates of one period template within a company.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IPeriodItemTemplatesRepository
    {
        List<PeriodItemTemplates> GetAllPeriodItemTemplate(int company_id, int period_template_id, bool keepDbConnectionOpen = false);
    }
}
