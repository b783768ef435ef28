/*
 * Takes one web-API row that may carry both an actual and a target value for a scorecard KPI and
 * splits it into pre-import stage rows, one per value present. ImportSpifValuesResponse is a
 * separate result holder for SPIF batch imports whose fields are initialised on creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.SPIFNew;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardWebApiImportedValues
    {
        public string scorecard_code { get; set; }
        public string kpi_code { get; set; }
        public Guid batch_id { get; set; }
        public string period_code { get; set; }
        public string entity_code { get; set; }
        public int entity_type { get; set; }
        public Guid mtoken { get; set; }
        public decimal? entity_value_actual { get; set; }
        public decimal? entity_value_target { get; set; }
        public string comment { get; set; }

    
        /// <summary>
        /// Returns zero, one or two rows, with the actual row first. For example,
        /// entity_value_actual 5.2 with entity_value_target null gives one row with entity_value
        /// 5.2 and data_type_id 0. Both values set give two rows with data_type_id 0 then 1, and
        /// both null give an empty array. A null src throws.
        /// </summary>
        public static ScorecardImportedValuesPreImportStage[] ConvertToImportedValuesPreImportStage(
            ScorecardWebApiImportedValues src)
        {
            ScorecardImportedValuesPreImportStage actualImportedValue = new ScorecardImportedValuesPreImportStage();
            ScorecardImportedValuesPreImportStage targetImportedValue = new ScorecardImportedValuesPreImportStage();
            List<ScorecardImportedValuesPreImportStage> importedValuesPreImportStages = new List<ScorecardImportedValuesPreImportStage>();

            if (src.entity_value_actual.HasValue)
            {
                // origin is 1 on both rows, and batch_id is not copied onto either. data_type_id
                // alone tells the actual row (0) from the target row (1).
                actualImportedValue.origin = 1;
                actualImportedValue.scorecard_code = src.scorecard_code;
                actualImportedValue.kpi_code = src.kpi_code;
                actualImportedValue.period_code = src.period_code;
                actualImportedValue.entity_code = src.entity_code;
                actualImportedValue.entity_type = src.entity_type;
                actualImportedValue.entity_value = src.entity_value_actual.Value;
                actualImportedValue.data_type_id = 0;
                actualImportedValue.mtoken = src.mtoken;
                actualImportedValue.comment = src.comment;
                importedValuesPreImportStages.Add(actualImportedValue);
            }

            if (src.entity_value_target.HasValue)
            {
                targetImportedValue.origin = 1;
                targetImportedValue.scorecard_code = src.scorecard_code;
                targetImportedValue.kpi_code = src.kpi_code;
                targetImportedValue.period_code = src.period_code;
                targetImportedValue.entity_code = src.entity_code;
                targetImportedValue.entity_type = src.entity_type;
                targetImportedValue.entity_value = src.entity_value_target.Value;
                targetImportedValue.data_type_id = 1;
                targetImportedValue.mtoken = src.mtoken;
                targetImportedValue.comment = src.comment;
                importedValuesPreImportStages.Add(targetImportedValue);
            }

            return importedValuesPreImportStages.ToArray();
        }
    }

    public class ImportSpifValuesResponse
    {
        /// <summary>
        /// Initialised so a new response already has a non-null row list and message.
        /// invalid_row_count starts at 0 and status at its enum's zero value.
        /// </summary>
        public List<SPIFImportStage> batch_rows = new List<SPIFImportStage>();
        public int invalid_row_count;
        public string response_msg = "";
        public Enums.SpifBatchImportExecutionStatus status;
        public Guid batch_guid = Guid.Empty;
    }
}
