using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Targets
{
    /// <summary>
    /// A daily agenda file for a reference date: the metadata row (company_store_target_daily_agenda)
    /// and its bytes (company_store_target_daily_agenda_data) share the record_id.
    /// </summary>
    public class DailyAgendaRecord : IObjectWithState
    {
        public int record_id { get; set; }
        public string file_name { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public DateTime reference_date { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int company_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}
