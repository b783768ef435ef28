/*
 * Flattens events into rows for an Excel report. Each property is marked either ExcelReportIgnore
 * or ExcelReportColumn with a header name and a position. Two read-only properties turn the
 * numeric status and the active flag into text for the sheet. EventFullExcel wraps a list of these
 * rows.
 */
using AutoMapper;
using BTInfra.Data;
using SELMELIN.Utilities.Reporting;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace SELMELIN.POCOs.Magazine.Events
{
    public class MagEventExcel : IObjectWithState
    {
        [ExcelReportIgnore]
        public int id { get; set; }
        [ExcelReportIgnore]
        public int event_category_id { get; set; }
        [ExcelReportIgnore]
        public DateTime? date_time { get; set; }
        /// <summary>
        /// The column positions in this class run 0 to 10, each used once: Title 0, Category 1,
        /// Event Date 2, Duration to Max Registrations 3 to 8, Status 9 and Active 10.
        /// </summary>
        [ExcelReportColumn(columnName = "Duration", position = 3)]
        public int duration { get; set; }
        [ExcelReportColumn(columnName = "Place", position = 4)]
        public string place { get; set; }
        [ExcelReportColumn(columnName = "Latitude", position = 5)]
        public string latitude { get; set; }
        [ExcelReportColumn(columnName = "Longitude", position = 6)]
        public string longitude { get; set; }
        [ExcelReportColumn(columnName = "Price", position = 7)]
        public decimal price { get; set; }
        [ExcelReportColumn(columnName = "Max Registrations", position = 8)]
        public int max_registrations { get; set; }
        [ExcelReportIgnore]
        public string description { get; set; }
        [ExcelReportIgnore]
        public int status { get; set; }
        /// <summary>
        /// Computed from status on every read and never stored. 10 gives Draft, 20 gives Published
        /// and 30 gives Archive. Any other value, such as 0 on a new row or 15, gives No Status.
        /// </summary>
        [ExcelReportColumn(columnName = "Status", position = 9)]
        public string statusDesc
        {
            get {
                switch (status)
                {
                    case 10:
                        return "Draft";
                    case 20:
                        return "Published";
                    case 30:
                        return "Archive";
                    default:
                        return "No Status";
                }
             
            }
        }
        [ExcelReportIgnore]
        public bool active { get; set; }
        /// <summary>
        /// Computed from active: true gives Active and false gives Inactive. The raw bool itself is
        /// marked ExcelReportIgnore.
        /// </summary>
        [ExcelReportColumn(columnName = "Active", position = 10)]
        public string activeDesc
        {
            get {
                if (active)
                {
                    return "Active";
                }
                else
                {
                    return "Inactive";
                }
                
            }
        } 
        [ExcelReportIgnore]
        public System.DateTime create_date { get; set; }
        [ExcelReportIgnore]
        public int create_user { get; set; }
        [ExcelReportIgnore]
        public DateTime last_update { get; set; }
        [ExcelReportIgnore]
        public int last_user { get; set; }
        [ExcelReportIgnore]
        public int company_id { get; set; }
        [ExcelReportIgnore]
        public bool is_deleted { get; set; }
        [ExcelReportIgnore]
        public bool is_auto_publish { get; set; }
        [ExcelReportIgnore]
        public DateTime? auto_publish_date { get; set; }
        [ExcelReportIgnore]
        public bool is_auto_archive { get; set; }
        [ExcelReportIgnore]
        public DateTime? auto_archive_date { get; set; }
        [ExcelReportIgnore]
        public int rendering_layout_template_id { get; set; }
        [ExcelReportColumn(columnName = "Title", position = 0)]
        public string title { get; set; }
        [ExcelReportIgnore]
        [IgnoreMap]
        public State State { get; set; }
        [ExcelReportIgnore]
        [IgnoreMap]
        public int attachmentId { get; set; }
        /// <summary>
        /// category_description and event_date_from are report columns but are skipped by
        /// AutoMapper. A row produced by mapping has them null unless they are assigned separately.
        /// </summary>
        [IgnoreMap]
        [ExcelReportColumn(columnName = "Category", position = 1)]
        public string category_description { get; set; }
        [IgnoreMap]
        [ExcelReportColumn(columnName = "Event Date", position = 2)]
        public DateTime? event_date_from { get; set; }
        [ExcelReportIgnore]
        [IgnoreMap]
        public DateTime? event_date_to { get; set; }
        public MagEventExcel() { }
    }
    public class EventFullExcel
    {
        /// <summary>
        /// MagEventData is null after construction; the empty constructor does not create the list.
        /// </summary>
        public List<MagEventExcel> MagEventData { get; set; }
        public EventFullExcel()
        {
        }
    }
}
