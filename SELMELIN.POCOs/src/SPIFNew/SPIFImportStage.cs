/*
 * Holds one staged row of an import batch. The row gives the batch Guid, the SPIF and the entity
 * each as both a code and an id, and the imported value. It also carries flags and text for
 * validation results, errors, success, import state and deletion.
 */
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.SPIFNew
{
    /// <summary>
    /// This class lives in the SPIFNew namespace, spelled with capitals, not the SpifNew used by
    /// its sibling files. Code using it needs that exact using directive.
    /// </summary>
    public class SPIFImportStage: BTInfra.Data.IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        /// <summary>
        /// Rows that share this Guid form one batch.
        /// </summary>
        public Guid batch_id { get; set; }
        public string spif_code { get; set; }
        public int spif_id { get; set; }
        public string entity_code { get; set; }
        public int entity_id { get; set; }
        public decimal spif_value { get; set; }
        public bool has_error { get; set; }
        public bool is_imported { get; set; }
        public string validation_outcome { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public bool success { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string error_description { get; set; }
        public string comment { get; set; }

        [Binarytree.Data.Mapping.Ignore]
        [AutoMapper.IgnoreMap]
        public BTInfra.Data.State State {get;set; }
    }
}
