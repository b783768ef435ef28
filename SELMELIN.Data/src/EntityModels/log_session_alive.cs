using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Keeps, per person and company, the time of the last event and whether the session is
    /// currently active.
    /// </summary>
    public class log_session_alive
    {
        public int person_id { get; set; }
        public int company_id { get; set; }
        public DateTime last_event { get; set; }
        public bool currently_active { get; set; }
    }
}
