using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Helpers;
using Newtonsoft.Json;
using SELMELIN.Utilities.Reporting;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Information surrounding a Oiler
    /// From version 1.6.0.0 Oiler is a direct inheritor of SelmelinBaseEntity
    /// </summary>
    public class Oiler : SelmelinBaseEntity
    {
        /// <summary>
        /// oiler_id is the primary key. The audit and company columns come from SelmelinBaseEntity.
        /// </summary>
        [PrimaryKey]
        public int oiler_id { get; set; }
        public string oiler_code { get; set; }
        public string oiler_description { get; set; }
        /// <summary>
        /// enabled is a plain bool, so a new oiler starts disabled until it is set.
        /// </summary>
        public bool enabled { get; set; }

        public Oiler()
        {
        }
    }
}
