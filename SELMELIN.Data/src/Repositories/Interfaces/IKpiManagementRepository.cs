/*
 * Declares KPI storage: a deep save that returns the saved KpiManagement, paged lists and history,
 * and lookups by scorecard, by category or for import. Every method takes company_id, and
 * keepDbConnectionOpen defaults to false.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IKpiManagementRepository
    {
        KpiManagement SaveDataDeepTransaction(KpiManagement kpiManagement, int person_id, int company_id, bool keepDbConnectionOpen = false);
        List<KpiManagement> GetKpiList(int company_id, int pageSize, int offsetRecord, string whereFilter, bool keepDbConnectionOpen = false);
        List<KpiManagement> GetKpiHistory(int company_id, int kpi_id, int pageSize, int offsetRecord, bool keepDbConnectionOpen = false);
        List<KpiManagement> GetKpisByScorecardId(int company_id, int scorecard_id, bool keepDbConnectionOpen = false);
        List<KpiManagement> GetAllForImport(int company_id, bool keepDbConnectionOpen = false);
        /// <summary>
        /// Unlike the other reads, this returns a single ScorecardKpi, not a list of KpiManagement.
        /// </summary>
        ScorecardKpi GetKpiForImport(int company_id, int kpi_id, bool keepDbConnectionOpen = false);
        List<KpiManagement> GetAllKpiByCategory(int company_id, int category_id, bool keepDbConnectionOpen = false);
    }
}
