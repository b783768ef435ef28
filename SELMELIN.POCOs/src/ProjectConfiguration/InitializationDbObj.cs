/*
 * A keyed code-and-description row with creator and last-update fields. [Key] marks id for the
 * data layer, and [IgnoreMap] keeps the IObjectWithState State out of AutoMapper mappings.
 */
using SELMELIN.POCOs.Company;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SELMELIN.POCOs.ProjectConfiguration
{
    public class InitializationDbObj : BTInfra.Data.IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        [AutoMapper.IgnoreMap] public BTInfra.Data.State State { get; set; }
    }
}
