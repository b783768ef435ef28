/*
 * Describes store opening intervals per date and how they are stored and read back.
 * DbStoreOperatingHours is one stored interval for a store on a date, with start and end kept as
 * separate hour and minute integers. DbStoreOperatingHoursSearch has the same fields plus area_id
 * and nameday and is mapped to a view instead of the table. DbStoreOperatingHoursBatch and
 * DbStoreOperatingHoursBatchDelete carry a date range, an optional date string and a store
 * selection string. The batch also holds a list of DatesData entries, each pairing a DayOfWeek
 * number with start and end hours and minutes.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.POCOs
{
    public class DbStoreOperatingHours
    {
        /// <summary>
        /// table_id
        /// </summary>
        [PrimaryKey]
        public int table_id { get; set; }
        public int company_id { get; set; }
        public int store_id { get; set; }
        public DateTime operating_date { get; set; }
        /// <summary>
        /// Hours and minutes are plain ints, so 9:30 is stored as 9 and 30; this class checks no
        /// range and does not require the end to come after the start.
        /// </summary>
        public int interval_start_hour { get; set; }
        public int interval_start_minute { get; set; }
        public int interval_end_hour { get; set; }
        public int interval_end_minute { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
    }

    public class DbStoreOperatingHoursMap : EntityMap<DbStoreOperatingHours>
    {
        public DbStoreOperatingHoursMap()
        {
            EntityName = "company_store_operating_hours";
            // table_id is the only column given Key, ReadOnly and a descending OrderBy.
            // create_user and last_user get no Map call in this constructor and are left to
            // AutoMap.
            Map(f => f.table_id).Column("table_id").Key().ReadOnly().OrderBy(dbSortDirection.Descending);
            Map(f => f.company_id).Column("company_id");
            Map(f => f.store_id).Column("store_id");
            Map(f => f.operating_date).Column("operating_date");
            Map(f => f.interval_start_hour).Column("interval_start_hour");
            Map(f => f.interval_start_minute).Column("interval_start_minute");
            Map(f => f.interval_end_hour).Column("interval_end_hour");
            Map(f => f.interval_end_minute).Column("interval_end_minute");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            AutoMap();
        }
    }


    /// <summary>
    /// Same columns as DbStoreOperatingHours plus area_id and nameday, read through the view mapped
    /// below.
    /// </summary>
    public class DbStoreOperatingHoursSearch
    {
        /// <summary>
        /// table_id
        /// </summary>
        [PrimaryKey]
        public int table_id { get; set; }
        public int company_id { get; set; }
        public int store_id { get; set; }
        public DateTime operating_date { get; set; }
        public int interval_start_hour { get; set; }
        public int interval_start_minute { get; set; }
        public int interval_end_hour { get; set; }
        public int interval_end_minute { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int area_id { get; set; }
        public string nameday { get; set; }
    }

    public class BdStoreOperatingHoursSearchMap : EntityMap<DbStoreOperatingHoursSearch>
    {
        public BdStoreOperatingHoursSearchMap()
        {
            EntityName = "company_store_operating_hours_area_view"; // viewname
            Map(f => f.table_id).Column("table_id").Key().ReadOnly().OrderBy(dbSortDirection.Descending);
            // Needed because the property name area_id differs from the view column store_area_id;
            // nameday and the other fields get no Map call and are left to AutoMap.
            Map(f => f.area_id).Column("store_area_id"); // view
            AutoMap();
        }
    }

    public class DbStoreOperatingHoursBatch
    {
       public List<DatesData> datesData { get; set; }
       public string optionalDate { get; set; }
       public DateTime rangeDateFrom { get; set; }
       public DateTime rangeDateTo { get; set; }
       public string storesSelect { get; set; }
    }


    public class DbStoreOperatingHoursBatchDelete
    {
        public string optionalDate { get; set; }
        public DateTime rangeDateFrom { get; set; }
        public DateTime rangeDateTo { get; set; }
        public string storesSelect { get; set; }

    }

    /// <summary>
    /// DayOfWeek here is an int property, not the System.DayOfWeek enum, so its numbering is
    /// whatever the caller supplies.
    /// </summary>
    public class DatesData
    {
        public int DayOfWeek { get; set; }
        public int batch_start_hour { get; set; }
        public int batch_start_minute { get; set; }
        public int batch_end_hour { get; set; }
        public int batch_end_minute { get; set; }
    }

}
