/*
 * Declares the SPIF repository interfaces; seven are empty, and only the reward and import-stage
 * ones declare methods.
 */
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.SpifNew;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface ISPIFCategoryRepository
    {
    }

    public interface ISPIFFamilyRepository
    {
    }

    public interface ISPIFGroupRepository
    {
    }

    public interface ISPIFScopeRepository
    {
    }

    public interface ISPIFStatusRepository
    {
    }

    public interface ISPIFTypeRepository
    {
    }

    public interface ISPIFRewardTypeRepository
    {
    }

    public interface ISPIFRewardRepository
    {
        /// <summary>
        /// The rewards of one SPIF that are not deleted.
        /// </summary>
        List<SPFReward> GetRewards(int spif_id);
    }

    /// <summary>
    /// Both methods identify an import batch by a Guid; only the first also takes the company.
    /// </summary>
    public interface ISPIFImportStageRepository
    {
        bool InsertRequestTokenHeader(int company_id, Guid batch_id);
        bool CompleteBatchImport(Guid batchId);
    }
}
