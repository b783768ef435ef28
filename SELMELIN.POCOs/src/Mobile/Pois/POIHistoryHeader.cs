/*
 * One history entry of a point of interest: its last update, title, header id and row numbers.
 */
using System;

namespace SELMELIN.POCOs.Mobile.Pois
{
    public class POIHistoryHeader
    {
        public int poi_id { get; set; }
        public int rownum { get; set; }
        public DateTime update_last { get; set; }
        public int header_id { get; set; }
        public string title { get; set; }
        public int aa { get; set; }
    }
}
