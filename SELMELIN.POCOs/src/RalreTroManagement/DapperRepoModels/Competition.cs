using BTInfra.Data;
using SELMELIN.POCOs.Knockout;
using SELMELIN.Utilities.Reporting;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.RalreTroManagement.DapperRepoModels
{
    /// <summary>
    /// One competitor sailing summary; the spreadsheet columns run from 0 to 17.
    /// </summary>
    public class Competition : IObjectWithState
    {
        [ExcelReportIgnore]
        [Key]
        public int record_id { get; set; } //NOT NULL AUTO_INCREMENT
        [ExcelReportIgnore]
        public Guid batch_id { get; set; } //NOT NULL 
        [ExcelReportColumn(columnName = "Action Date From", position = 0)]
        public DateTime action_date_from { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Action Date To", position = 1)]
        public DateTime action_date_to { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Rival", position = 2)]
        public string rival { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Ship", position = 3)]
        public string ship { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Port From", position = 4)]
        public string port_from { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Port To", position = 5)]
        public string port_to { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "N. of Routes", position = 6)]
        public int number_of_routes { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "N. of Passengers", position = 7)]
        public int number_of_passengers { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "N. of Small Cars", position = 8)]
        public int number_of_small_cars { get; set; } //NOT NULL
        /// <summary>
        /// Big cars are not in the sheet, so imports leave this field at zero.
        /// </summary>
        [ExcelReportIgnore]
        public int number_of_big_cars { get; set; } //NOT NULL
        /// <summary>
        /// The header reads Trucks even though the property is spelled tracks; files match on the
        /// header.
        /// </summary>
        [ExcelReportColumn(columnName = "N. of Trucks", position = 9)]
        public int number_of_tracks { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "N. of Bikes", position = 10)]
        public int number_of_bikes { get; set; } //NOT NULL
        /// <summary>
        /// Has the same header text as number_of_routes at position 6, but is read as a string.
        /// </summary>
        [ExcelReportColumn(columnName = "N. of Routes", position = 11)]
        public string number_of_route{ get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Scheduled Date", position = 12)]
        public DateTime scheduled_date { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Real Date", position = 13)]
        public DateTime real_date { get; set; } //NOT NULL
        /// <summary>
        /// The scheduled and real times pair with scheduled_date and real_date; they are times of
        /// day, not durations.
        /// </summary>
        [ExcelReportColumn(columnName = "Scheduled Departure Time", position = 14)]
        public TimeSpan scheduled_depart_time { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Scheduled Arrival Time", position = 15)]
        public TimeSpan scheduled_arrive_time { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Real Departure Time", position = 16)]
        public TimeSpan real_depart_time { get; set; } //NOT NULL
        [ExcelReportColumn(columnName = "Real Arrival Time", position = 17)]
        public TimeSpan real_arrive_time { get; set; } //NOT NULL
        /// <summary>
        /// is_deleted and is_used are internal flags and never come from the spreadsheet.
        /// </summary>
        [ExcelReportIgnore]
        public bool is_deleted { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public int create_user { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public DateTime create_date { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public int last_user { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public DateTime last_update { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public int company_id { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public bool is_used { get; set; } //NOT NULL
        [ExcelReportIgnore]
        public State State{ get; set; }
    }

    /// <summary>
    /// Client metadata built by mapping every Competition property automatically.
    /// </summary>
    public class CompetitionKO : KoObject<Competition>
    {
        public CompetitionKO()
        {
            // Object name for meta data view model
            this.ObjectName = "CompetitionOverview";

            // you can user the Map() function to explicitly map each property or AutoMap()
            AutoMap();
        }
    }
}
