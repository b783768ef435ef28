/*
 * Defines the company-level records (schedules, company settings, per-store settings, store rows,
 * a people-search row) and maps each one to a named table or view by listing its columns. Each
 * EntityMap constructor sets EntityName, then pairs properties with columns or excludes them with
 * Ignore, and calls AutoMap only after those explicit calls. CompanySchedule keeps its enum-typed
 * values as short fields, which are the mapped columns, and exposes them through cast wrappers
 * that are excluded from mapping. Getter-only hour and minute helpers read the nullable time
 * values. Two KoObject subclasses set a client object name, and one of them also sets a date
 * format.
 */
using System;
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    #region Company Schedule

    /// <summary>
    /// Company-owned schedule definition. company_id, create_user, create_date, create_time,
    /// last_user, last_update, last_time and IsValid are referenced in its map but not declared
    /// here, so they come from SelmelinBaseEntity.
    /// </summary>
    public class CompanySchedule : SelmelinBaseEntity
    {
        /// <summary>
        /// The key is marked twice, by this attribute and by Key() in CompanyScheduleMap, so
        /// renaming or changing the key means updating both places.
        /// </summary>
        [SELMELIN.POCOs.Helpers.PrimaryKey]
        public int schedule_id { get; set; }
        public string name { get; set; }
        public string schedule_code { get; set; }

        /// <summary>
        /// The wrapper and type share one stored value: the getter casts the short to ScheduleType
        /// and the setter casts back. For example, type = 2 reads as (ScheduleType)2. A number with
        /// no matching enum member still casts without an exception, so callers may see unnamed
        /// enum values.
        /// </summary>
        public ScheduleType typeEnum
        {
            get { return (ScheduleType)this.type; }
            set { this.type = (short)value; }
        }
        /// <summary>
        /// This short is the value stored in the "type" column, while typeEnum is ignored by the
        /// map, so any code that persists must go through this field or the wrapper.
        /// </summary>
        public short type { get; set; }
        public bool enabled { get; set; }
        /// <summary>
        /// Stored in the column "otDateTime", whose name differs from the property name. Its time
        /// of day is read back through otoTimeHour and otoTimeMinute.
        /// </summary>
        public DateTime? otoDate { get; set; }
        public FrequencyOccursType freqOccursTypeEnum
        {
            get { return (FrequencyOccursType)this.freqOccursType; }
            set { this.freqOccursType = (short)value; }
        }
        public short freqOccursType { get; set; }
        public short? freqRecursEveryDay { get; set; }
        public DateTime? dailyFreqOccursOnceTime { get; set; }
        /// <summary>
        /// Unlike type and freqOccursType, this nullable enum is mapped directly with no short
        /// field behind it.
        /// </summary>
        public DailyFrequencyOccursEveryType? dailyFreqOccursEveryType { get; set; }
        public DateTime? dailyFreqStartingAt { get; set; }
        public DateTime? dailyFreqEndingAt { get; set; }
        public DateTime? durationStartDate { get; set; }
        public DateTime? durationEndDate { get; set; }
        public short? dailyFreqOccursEvery { get; set; }
        public short? freqRecursWeeklyEveryWeek { get; set; }
        /// <summary>
        /// The seven weekday flags are separate non-nullable bools, each with its own column, so an
        /// unset day reads as false rather than null.
        /// </summary>
        public bool freqRecursWeeklyEveryMonday { get; set; }
        public bool freqRecursWeeklyEveryTuesday { get; set; }
        public bool freqRecursWeeklyEveryWednesday { get; set; }
        public bool freqRecursWeeklyEveryThursday { get; set; }
        public bool freqRecursWeeklyEveryFriday { get; set; }
        public bool freqRecursWeeklyEverySaturday { get; set; }
        public bool freqRecursWeeklyEverySunday { get; set; }
        public short? freqOccursMonthlyDay { get; set; }
        public short? freqOccursMonthlyEveryMonth { get; set; }
        public FrequencyOccursMonthlyDayCountType? freqOccursMonthlyDayCountType { get; set; }
        public FrequencyOccursMonthlyDayType? freqOccursMonthlyDayType { get; set; }

        #region Helpers

        /// <summary>
        /// Each helper returns 0 when its source DateTime? is null, so an unset value cannot be
        /// told apart from midnight. For example, otoDate null gives 0, and otoDate at 00:00 also
        /// gives 0.
        /// </summary>
        public int otoTimeHour
        {
            get
            {
                if (!this.otoDate.HasValue) { return 0; }
                return this.otoDate.Value.Hour;
            }
        }
        public int otoTimeMinute
        {
            get
            {
                if (!this.otoDate.HasValue) { return 0; }
                return this.otoDate.Value.Minute;
            }
        }
        public int dailyFreqOccursOnceTimeHour
        {
            get
            {
                if (!this.dailyFreqOccursOnceTime.HasValue) { return 0; }
                return this.dailyFreqOccursOnceTime.Value.Hour;
            }
        }
        public int dailyFreqOccursOnceTimeMinute
        {
            get
            {
                if (!this.dailyFreqOccursOnceTime.HasValue) { return 0; }
                return this.dailyFreqOccursOnceTime.Value.Minute;
            }
        }
        /// <summary>
        /// With dailyFreqStartingAt at 14:30, this returns 14 and dailyFreqStartingAtMinute returns
        /// 30. Only the time part is read, and the date part is discarded.
        /// </summary>
        public int dailyFreqStartingAtHour
        {
            get
            {
                if (!this.dailyFreqStartingAt.HasValue) { return 0; }
                return this.dailyFreqStartingAt.Value.Hour;
            }
        }
        public int dailyFreqStartingAtMinute
        {
            get
            {
                if (!this.dailyFreqStartingAt.HasValue) { return 0; }
                return this.dailyFreqStartingAt.Value.Minute;
            }
        }
        public int dailyFreqEndingAtHour
        {
            get
            {
                if (!this.dailyFreqEndingAt.HasValue) { return 0; }
                return this.dailyFreqEndingAt.Value.Hour;
            }
        }
        public int dailyFreqEndingAtMinute
        {
            get
            {
                if (!this.dailyFreqEndingAt.HasValue) { return 0; }
                return this.dailyFreqEndingAt.Value.Minute;
            }
        }
        #endregion
    }

    /// <summary>
    /// Maps CompanySchedule to "company_schedule". Every stored field is listed explicitly, and
    /// every computed or wrapper property is excluded with Ignore.
    /// </summary>
    public class CompanyScheduleMap : EntityMap<CompanySchedule>
    {
        public CompanyScheduleMap()
        {
            this.EntityName = "company_schedule";

            Map(f => f.name).Column("name");
            Map(f => f.type).Column("type");
            // The column name "otDateTime" does not follow the property name, so a rename on
            // either side must be changed here.
            Map(f => f.otoDate).Column("otDateTime");
            Map(f => f.freqOccursType).Column("freqOccursType");
            Map(f => f.freqRecursEveryDay).Column("freqRecursEveryDay");
            Map(f => f.dailyFreqOccursOnceTime).Column("dailyFreqOccursOnceTime");
            Map(f => f.dailyFreqOccursEveryType).Column("dailyFreqOccursEveryType");
            Map(f => f.dailyFreqStartingAt).Column("dailyFreqStartingAt");
            Map(f => f.dailyFreqEndingAt).Column("dailyFreqEndingAt");
            Map(f => f.durationStartDate).Column("durationStartDate");
            Map(f => f.durationEndDate).Column("durationEndDate");
            Map(f => f.freqRecursWeeklyEveryWeek).Column("freqRecursWeeklyEveryWeek");
            Map(f => f.freqOccursMonthlyDay).Column("freqOccursMonthlyDay");
            Map(f => f.freqOccursMonthlyEveryMonth).Column("freqOccursMonthlyEveryMonth");
            Map(f => f.freqOccursMonthlyDayCountType).Column("freqOccursMonthlyDayCountType");
            Map(f => f.freqOccursMonthlyDayType).Column("freqOccursMonthlyDayType");

            // The audit fields and company_id belong to the base entity. create_time is mapped
            // here, but last_time is ignored further down.
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.schedule_code).Column("schedule_code");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.dailyFreqOccursEvery).Column("dailyFreqOccursEvery");
            Map(f => f.enabled).Column("enabled");
            Map(f => f.freqRecursWeeklyEveryMonday).Column("freqRecursWeeklyEveryMonday");
            Map(f => f.freqRecursWeeklyEveryTuesday).Column("freqRecursWeeklyEveryTuesday");
            Map(f => f.freqRecursWeeklyEveryWednesday).Column("freqRecursWeeklyEveryWednesday");
            Map(f => f.freqRecursWeeklyEveryThursday).Column("freqRecursWeeklyEveryThursday");
            Map(f => f.freqRecursWeeklyEveryFriday).Column("freqRecursWeeklyEveryFriday");
            Map(f => f.freqRecursWeeklyEverySaturday).Column("freqRecursWeeklyEverySaturday");
            Map(f => f.freqRecursWeeklyEverySunday).Column("freqRecursWeeklyEverySunday");
            // schedule_id is declared as key, read-only and the sort column, and it is mapped last
            // among the stored columns.
            Map(f => f.schedule_id).Column("schedule_id").Key().ReadOnly().OrderBy();           

            // last_time and IsValid come from the base class and are kept out of the table. The
            // eight hour and minute helpers are getter-only and derived, so they are ignored as
            // well.
            Map(f => f.last_time).Ignore();
            Map(f => f.IsValid).Ignore();
            Map(f => f.otoTimeHour).Ignore();
            Map(f => f.otoTimeMinute).Ignore();
            Map(f => f.dailyFreqOccursOnceTimeHour).Ignore();
            Map(f => f.dailyFreqOccursOnceTimeMinute).Ignore();
            Map(f => f.dailyFreqStartingAtHour).Ignore();
            Map(f => f.dailyFreqStartingAtMinute).Ignore();
            Map(f => f.dailyFreqEndingAtHour).Ignore();
            Map(f => f.dailyFreqEndingAtMinute).Ignore();

            // Only the short fields type and freqOccursType are stored. Mapping these wrappers as
            // well would name the same value twice.
            Map(f => f.typeEnum).Ignore();            
            Map(f => f.freqOccursTypeEnum).Ignore();

            
            // AutoMap comes after all of the explicit Map and Ignore calls.
            AutoMap();

        }
    }

    /// <summary>
    /// Client-side description of CompanySchedule under the object name "CompanySchedule". Only
    /// otoDate gets a custom format, and the remaining properties are left to AutoMap.
    /// </summary>
    public class CompanyScheduleKo : SELMELIN.POCOs.Knockout.KoObject<CompanySchedule>
    {
        public CompanyScheduleKo()
        {
            this.ObjectName = "CompanySchedule";
            // The template passes #Data# to moment and formats it as day/month/year. The formatted
            // value therefore leaves out the hour and minute of otoDate.
            Map(f => f.otoDate).Format("moment(#Data#).format('DD/MM/YYYY')");
            
            AutoMap();
        }
    }

    #endregion Company Schedule 

    /// <summary>
    /// A plain settings row that does not derive from SelmelinBaseEntity and declares its own
    /// last_update and last_user. All of its values are ints apart from last_update.
    /// </summary>
    public class CompanySettingsInfo
    {
        public int company_id { get; set; }
        public int uom { get; set; }
        public int currency { get; set; }
        public int dateformat { get; set; }
        public int numberformat { get; set; }
        public int language { get; set; }
        public int timezone { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so a row that was never assigned one holds DateTime.MinValue.
        /// </summary>
        public System.DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int qr_expire_minutes { get; set; }
        public int qr_expire_usage_minutes { get; set; }
    }

    /// <summary>
    /// Maps to "company_settings", with company_id alone as the key, read-only and the sort column.
    /// Every property is listed with a column of the same name.
    /// </summary>
    public class CompanySettingsInfoMap : EntityMap<CompanySettingsInfo>
    {
        public CompanySettingsInfoMap()
        {
            this.EntityName = "company_settings";

            Map(f => f.company_id).Column("company_id").Key().ReadOnly().OrderBy();
            Map(f => f.uom).Column("uom");
            Map(f => f.currency).Column("currency");
            Map(f => f.dateformat).Column("dateformat");
            Map(f => f.numberformat).Column("numberformat");
            Map(f => f.language).Column("language");
            Map(f => f.timezone).Column("timezone");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.qr_expire_minutes).Column("qr_expire_minutes");
            Map(f => f.qr_expire_usage_minutes).Column("qr_expire_usage_minutes");
            AutoMap();

        }
    }
#region Company Settings

    /// <summary>
    /// Per-store settings holding seven Threshold/Step int pairs (mda, ac, sda, bg, com, tel,
    /// rest), plus a cost, a time limit and an adjustment percentage range. It inherits the audit
    /// fields and company_id from SelmelinBaseEntity.
    /// </summary>
    public class CompanyStoresSettings : SelmelinBaseEntity
    {
        [SELMELIN.POCOs.Helpers.PrimaryKey]
        public int setting_id { get; set; }
        public int store_id { get; set; }
        public int mdaThreshold { get; set; }
        public int acThreshold { get; set; }
        public int sdaThreshold { get; set; }
        public int bgThreshold { get; set; }
        public int comThreshold { get; set; }
        public int telThreshold { get; set; }
        public int restThreshold { get; set; }
        public int mdaStep { get; set; }
        public int acStep { get; set; }
        public int sdaStep { get; set; }
        public int bgStep { get; set; }
        public int comStep { get; set; }
        public int telStep { get; set; }
        public int restStep  { get; set; }
        public string store_code { get; set; }
        public decimal workhourCost { get; set; }
        /// <summary>
        /// A TimeSpan stored in the column "submit_time_limit".
        /// </summary>
        public TimeSpan submitTimeLimit { get; set; }
        /// <summary>
        /// min_adjustment_pct and max_adjustment_pct are independent decimals, and this class does
        /// not compare them with each other.
        /// </summary>
        public decimal min_adjustment_pct { get; set; }
        public decimal max_adjustment_pct { get; set; }
	}
	
    /// <summary>
    /// Maps to "company_store_targets_settings". Unlike CompanyScheduleMap, this map ignores both
    /// create_time and last_time from the base class.
    /// </summary>
    public class CompanyStoresSettingsMap : EntityMap<CompanyStoresSettings>
    {
        public CompanyStoresSettingsMap()
        {
            this.EntityName = "company_store_targets_settings";
            Map(f => f.setting_id).Column("setting_id").Key().ReadOnly().OrderBy();            
            Map(f => f.store_id).Column("store_id");
            Map(f => f.store_code).Column("store_code");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.mdaThreshold).Column("mdaThreshold");
            Map(f => f.sdaThreshold).Column("sdaThreshold");
            Map(f => f.acThreshold).Column("acThreshold");
            Map(f => f.bgThreshold).Column("bgThreshold");
            Map(f => f.comThreshold).Column("comThreshold");
            Map(f => f.telThreshold).Column("telThreshold");
            Map(f => f.restThreshold).Column("restThreshold");
            Map(f => f.mdaStep).Column("mdaStep");
            Map(f => f.sdaStep).Column("sdaStep");
            Map(f => f.acStep).Column("acStep");
            Map(f => f.bgStep).Column("bgStep");
            Map(f => f.comStep).Column("comStep");
            Map(f => f.telStep).Column("telStep");
            Map(f => f.restStep).Column("restStep");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            // The column name "workhour_cost" differs from the property name workhourCost.
            Map(f => f.workhourCost).Column("workhour_cost");
            Map(f => f.create_time).Ignore();
            Map(f => f.last_time).Ignore();
            Map(f => f.submitTimeLimit).Column("submit_time_limit");
            Map(f => f.min_adjustment_pct).Column("min_adjustment_pct");
            Map(f => f.max_adjustment_pct).Column("max_adjustment_pct");
            AutoMap();
        }
    }

    /// <summary>
    /// Client object named "CompanyStoresSettings", with all properties left to AutoMap and no
    /// custom formats.
    /// </summary>
    public class CompanyStoresSettingsKo : SELMELIN.POCOs.Knockout.KoObject<CompanyStoresSettings>
    {
        public CompanyStoresSettingsKo()
        {
            this.ObjectName = "CompanyStoresSettings";
            AutoMap();
        }
    }

#endregion Company Settings

    #region Company Store

    /// <summary>
    /// Flat store row. Its audit fields are declared here rather than inherited, and it adds the
    /// location description next to location_id.
    /// </summary>
    public class CompanyStoreVM
    {
        public int store_id { get; set; }
        public int store_group_id { get; set; }
        public int company_id { get; set; }
        public string store_code { get; set; }
        public string description { get; set; }
        public string create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public string update_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public int location_id { get; set; }
        public string location_descr { get; set; }
        public bool active { get; set; }
    }


    /// <summary>
    /// Reads from "company_store_view", keyed by store_id, which is read-only and the sort column.
    /// </summary>
    public class CompanyStoreVMMap : EntityMap<CompanyStoreVM>
    {
        public CompanyStoreVMMap()
        {
            this.EntityName = "company_store_view";
            Map(f => f.store_id).Column("store_id").Key().ReadOnly().OrderBy();
            Map(f => f.company_id).Column("company_id");
            Map(f => f.store_code).Column("store_code");
            Map(f => f.description).Column("description");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            // The property update_user is filled from the column "last_user", so this mismatch has
            // to be kept if either name changes.
            Map(f => f.update_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.location_id).Column("location_id");
            Map(f => f.location_descr).Column("location_descr");
            Map(f => f.store_group_id).Column("store_group_id");
            Map(f => f.active).Column("active");
            AutoMap();
        }
    }


#endregion Company Store

    #region Company People Search

    /// <summary>
    /// Search result row for company people. It has no EntityMap in this file, and its Excel
    /// attributes mark which properties are columns and which are skipped.
    /// </summary>
    public class CompanyUserSearch
    {
		/// <summary>
		/// The positions run from 0 to 8 with no gaps, and they do not follow the order of
		/// declaration: employee_code 0, surname 1, name 2, username 3, store_code 4, email 5,
		/// phone 6, role_description 7, active 8. A new column must be given a position that does
		/// not clash with these.
		/// </summary>
		[SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName = "Store Code", position = 4)]
        public string store_code { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName =  "E-mail" , position =5)]
        public string email { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName =  "UserName" , position =3)]
        public string username { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName =  "First Name" , position =2)]
        public string name { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName =  "Last Name" , position =1)]
        public string surname { get; set; }
		/// <summary>
		/// The ids, type codes, social accounts, mobile and birthdate carry ExcelReportIgnore
		/// rather than a column attribute.
		/// </summary>
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public int title { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public string birthdate { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public string google_account { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public string msn_account { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public string facebook_account { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public int gender { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public string mobile { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName = "Phone", position = 6)]
        public string phone { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public int person_id { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public string personal_description { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public int company_id { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName = "Employee Code", position = 0)]
        public string employee_code { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public int user_type { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public int license_type { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public string user_type_description { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public string license_type_description { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName ="Active", position = 8)]
        public bool active { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public int user_lockedout { get; set; }
		[SELMELIN.Utilities.Reporting.ExcelReportColumn(columnName =  "Role" , position =7)]
        public string role_description { get; set; }

		[SELMELIN.Utilities.Reporting.ExcelReportIgnore()]
        public int role_id { get; set; }
    }

    #endregion Company People Search
}
