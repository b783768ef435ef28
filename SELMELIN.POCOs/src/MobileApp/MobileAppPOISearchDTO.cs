/*
 * Search criteria for points of interest: location, postcode, name and coordinates as text, scoped
 * by company_id.
 */
using System;

using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MobileApp
{
    public class MobileAppPOISearchDTO
    {
        public String location { get; set; }
        public String postcode { get; set; }
        public String longitude { get; set; }
        public String latitude { get; set; }
        public int company_id { get; set; }
        public string name { get; set; }
    }
}
