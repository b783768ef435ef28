/*
 * Writes a batch of pre-import stage rows in one call, tagged with the company, an integer origin
 * and the person.
 */
using SELMELIN.POCOs;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface IScorecardImportedValuesPreImportStageRepository
    {
        bool InsertScorecardImportedValuesPreStage(List<ScorecardImportedValuesPreImportStage> list, int company_id, int origin, int person_id, bool keepDbConnectionOpen = false);
    }
}
