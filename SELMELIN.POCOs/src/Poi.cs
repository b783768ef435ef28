/*
 * Holds one company point of interest both as a row of the company_poi entity and as a row of an
 * Excel report. Poi gives each property either an ExcelReportColumn attribute, which fixes that
 * column's header and position, or ExcelReportIgnore, which keeps it out of the report. PoiMap
 * binds the properties to the entity, with id as the read-only key. The State property, required
 * by IObjectWithState, sits outside both: it carries IgnoreAttribute and has no Map call.
 */
using Binarytree.Data.Mapping;
using BTInfra.Data;
using System;
using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Report positions follow a fixed scheme that ignores declaration order: address 0,
    /// description 1, phone 2, afm 3, doy 4, aware 5, type_name 6, latitude 7, longitude 8. After
    /// those, parametre_n sits at n + 8, so parametre_1 is 9 and parametre_20 is 28. Adding a
    /// reported column means picking its position against this scheme.
    /// </summary>
    public class Poi : IObjectWithState
    {
        [ExcelReportIgnore]
        public int id { get; set; }
        [ExcelReportIgnore]
        public int company_id { get; set; }
        /// <summary>
        /// Reported at position 7, after the seven text columns at 0 to 6, although it is declared
        /// before them.
        /// </summary>
        [ExcelReportColumn(columnName = "latitude", position = 7)]
        public decimal latitude { get; set; }
        [ExcelReportColumn(columnName = "longitude", position = 8)]
        public decimal longitude { get; set; }
        [ExcelReportIgnore]
        public int type { get; set; }
        [ExcelReportIgnore]
        public bool deleted { get; set; }
        [ExcelReportColumn(columnName = "address", position = 0)]
        public string address { get; set; }
        [ExcelReportColumn(columnName = "description", position = 1)]
        public string description { get; set; }
        [ExcelReportIgnore]
        public string name { get; set; }
        [ExcelReportColumn(columnName = "phone", position = 2)]
        public string phone { get; set; }
        [ExcelReportColumn(columnName = "afm", position = 3)]
        public string afm { get; set; }
        [ExcelReportColumn(columnName = "doy", position = 4)]
        public string doy { get; set; }
        [ExcelReportColumn(columnName = "aware", position = 5)]
        public string aware { get; set; }
        [ExcelReportColumn(columnName = "type_name", position = 6)]
        public string type_name { get; set; }
        [ExcelReportIgnore]
        public DateTime last_date { get; set; }
        [ExcelReportIgnore]
        public int last_user { get; set; }
        [ExcelReportIgnore]
        public DateTime create_date { get; set; }
        [ExcelReportIgnore]
        public int create_user { get; set; }
        /// <summary>
        /// The twenty generic parametre fields come in four typed blocks of five: 1 to 5 are
        /// strings, 6 to 10 DateTime, 11 to 15 decimal and 16 to 20 int.
        /// </summary>
        [ExcelReportColumn(columnName = "parametre_1", position = 9)]
        public string parametre_1 { get; set; }
        [ExcelReportColumn(columnName = "parametre_2", position = 10)]
        public string parametre_2 { get; set; }
        [ExcelReportColumn(columnName = "parametre_3", position = 11)]
        public string parametre_3 { get; set; }
        [ExcelReportColumn(columnName = "parametre_4", position = 12)]
        public string parametre_4 { get; set; }
        [ExcelReportColumn(columnName = "parametre_5", position = 13)]
        public string parametre_5 { get; set; }
        /// <summary>
        /// DateTime and the numeric blocks below are non-nullable, so an unset parametre_6 to
        /// parametre_20 holds DateTime.MinValue or 0 rather than null.
        /// </summary>
        [ExcelReportColumn(columnName = "parametre_6", position = 14)]
        public DateTime parametre_6 { get; set; }
        [ExcelReportColumn(columnName = "parametre_7", position = 15)]
        public DateTime parametre_7 { get; set; }
        [ExcelReportColumn(columnName = "parametre_8", position = 16)]
        public DateTime parametre_8 { get; set; }
        [ExcelReportColumn(columnName = "parametre_9", position = 17)]
        public DateTime parametre_9 { get; set; }
        [ExcelReportColumn(columnName = "parametre_10", position = 18)]
        public DateTime parametre_10 { get; set; }
        [ExcelReportColumn(columnName = "parametre_11", position = 19)]
        public decimal parametre_11 { get; set; }
        [ExcelReportColumn(columnName = "parametre_12", position = 20)]
        public decimal parametre_12 { get; set; }
        [ExcelReportColumn(columnName = "parametre_13", position = 21)]
        public decimal parametre_13 { get; set; }
        [ExcelReportColumn(columnName = "parametre_14", position = 22)]
        public decimal parametre_14 { get; set; }
        [ExcelReportColumn(columnName = "parametre_15", position = 23)]
        public decimal parametre_15 { get; set; }
        [ExcelReportColumn(columnName = "parametre_16", position = 24)]
        public int parametre_16 { get; set; }
        [ExcelReportColumn(columnName = "parametre_17", position = 25)]
        public int parametre_17 { get; set; }
        [ExcelReportColumn(columnName = "parametre_18", position = 26)]
        public int parametre_18 { get; set; }
        [ExcelReportColumn(columnName = "parametre_19", position = 27)]
        public int parametre_19 { get; set; }
        [ExcelReportColumn(columnName = "parametre_20", position = 28)]
        public int parametre_20 { get; set; }
        /// <summary>
        /// From mobile_id down to sys_origin the properties carry no Excel attribute at all.
        /// </summary>
        public Guid mobile_id { get; set; }
        public string postal_code { get; set; }
        public string code { get; set; }
        public string comments { get; set; }
        public string municipality { get; set; }
        public string area { get; set; }
        public string district { get; set; }
        public string brand { get; set; }
        public int sys_origin { get; set; }
    
        /// <summary>
        /// Satisfies IObjectWithState; IgnoreAttribute is set on it and PoiMap does not map it.
        /// </summary>
        [IgnoreAttribute]
        public State State { get; set; }
    }
    
    /// <summary>
    /// Binds Poi to the company_poi entity. Apart from State, aware and postal_code are the only
    /// properties without a Map call, so whatever AutoMap does with unlisted properties decides
    /// them.
    /// </summary>
    public class PoiMap : EntityMap<Poi>
    {
        public PoiMap()
        {
            EntityName = "company_poi";
    
            // id is both the entity key, marked ReadOnly, and excluded from the report by
            // ExcelReportIgnore.
            Map(f => f.id).Key().ReadOnly();
            Map(f => f.company_id);
            Map(f => f.latitude);
            Map(f => f.longitude);
            Map(f => f.type);
            Map(f => f.deleted);
            Map(f => f.address);
            Map(f => f.description);
            Map(f => f.name);
            Map(f => f.phone);
            Map(f => f.afm);
            Map(f => f.doy);
            Map(f => f.type_name);
            Map(f => f.last_date);
            Map(f => f.last_user);
            Map(f => f.create_date);
            Map(f => f.create_user);
            Map(f => f.parametre_1);
            Map(f => f.parametre_2);
            Map(f => f.parametre_3);
            Map(f => f.parametre_4);
            Map(f => f.parametre_5);
            Map(f => f.parametre_6);
            Map(f => f.parametre_7);
            Map(f => f.parametre_8);
            Map(f => f.parametre_9);
            Map(f => f.parametre_10);
            Map(f => f.parametre_11);
            Map(f => f.parametre_12);
            Map(f => f.parametre_13);
            Map(f => f.parametre_14);
            Map(f => f.parametre_15);
            Map(f => f.parametre_16);
            Map(f => f.parametre_17);
            Map(f => f.parametre_18);
            Map(f => f.parametre_19);
            Map(f => f.parametre_20);
            Map(f => f.mobile_id);
            Map(f => f.code);
            Map(f => f.comments);
            Map(f => f.municipality);
            Map(f => f.area);
            Map(f => f.district);
            Map(f => f.brand);
            Map(f => f.sys_origin);
    
            // AutoMap comes last, after all explicit Map calls, the same order every map here
            // uses.
            AutoMap();
        }
    }
}
