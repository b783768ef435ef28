/*
 * Records one allowed file type id for a task action task, with creation and update audit fields.
 * The key uses the Helpers PrimaryKey attribute, and IgnoreMap keeps State out of AutoMapper
 * mapping.
 */
namespace SELMELIN.POCOs
{
    using SELMELIN.POCOs.Helpers;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using BTInfra.Data;
    using AutoMapper;

    [Serializable]
    public class TaskActionTaskAllowedFile : IObjectWithState
    {
        [PrimaryKey]
        public int record_id { get; set; }
        public int task_action_task_id { get; set; }

        public int file_type_id { get; set; }

        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
    }   
}
