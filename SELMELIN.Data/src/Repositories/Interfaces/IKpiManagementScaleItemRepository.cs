/*
 * Reads a KPI's scale items and copies them from one KPI id to another, reporting success as a
 * bool.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IKpiManagementScaleItemRepository
    {
        List<KpiScaleItem> GetAllKpiManagementScaleItem(int company_id, int kpi_id, bool keepDbConnectionOpen = false);
        bool DuplicateKpiScaleItem(int old_kpi_id, int new_kpi_id, int company_id, int person_id);
    }
}
