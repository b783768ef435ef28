using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one staged row pairing a salesman with a store: the salesman's code, first and last
    /// name and type, a store code, an int flag, an action type id, and insert and create stamps
    /// held as full DateTime values.
    /// </summary>
    public class import_sync_daily_salesman_store
    {
        public int table_id { get; set; }
        public string salesman_code { get; set; }
        public string salesman_firstname { get; set; }
        public string salesman_lastname { get; set; }
        public string salesman_type { get; set; }
        public string store_zap_code { get; set; }
        public int flag { get; set; }
        public string create_user { get; set; }
        public int action_type_id { get; set; }
        public DateTime insert_time { get; set; }
        public DateTime create_date { get; set; }
    }
}
