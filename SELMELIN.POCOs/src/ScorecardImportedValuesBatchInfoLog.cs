/*
 * Records one batch of imported scorecard values: its origin, scenario and Guid batch id, status
 * codes, and import and calculation time windows. It also keeps row counts, a response message and
 * company fields. It holds data only, plus the State required by IObjectWithState.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
namespace SELMELIN.POCOs
{
	public class ScorecardImportedValuesBatchInfoLog : IObjectWithState
    {
        [PrimaryKey]
        public int		    id	    { get; set; }
		public int			origin	    { get; set; }
		public string		origin_batch_id		{ get; set; }
		public int			scenario_id	{ get; set; }
		public Guid			batch_id	{ get; set; }
		public int			status	    { get; set; }
        public DateTime		create_date	{ get; set; }
		public int create_user	{ get; set; }
        /// <summary>
        /// These four are non-nullable, so an unset value reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime		import_begin_datetime	{ get; set; }
        public DateTime		import_end_datetime	{ get; set; }
        public DateTime		calculation_start_datetime	{ get; set; }
        public DateTime		calculation_end_datetime	{ get; set; }
		public int company_id	    { get; set; }
		public string company_uuid { get; set; }
		public bool is_deleted { get; set; }
		public int			execution_status	{ get; set; }
		public string response_msg { get; set; }
		public int			total_row_count		{ get; set; }
		public int			invalid_row_count	{ get; set; }

        
        #region IObjectWithState Members
		public State State { get; set; }
        #endregion
    }
}
