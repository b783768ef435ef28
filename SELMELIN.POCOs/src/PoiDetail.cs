/*
 * Reads a point of interest enriched with user names from the company_poi_detail_view entity.
 * PoiDetail repeats the Poi fields, including the four typed blocks of parametre fields, and adds
 * create_user_name and last_update_user_name. PoiDetailMap maps them in the same order as PoiMap,
 * with id as the read-only key. Unlike Poi, it has no report attributes and no State.
 */
using Binarytree.Data.Mapping;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs
{ 
	/// <summary>
	/// Each field shared with Poi has the same type as there; for example, parametre_6 to
	/// parametre_10 are DateTime and parametre_16 to parametre_20 are int in both.
	/// </summary>
	public class PoiDetail  
	{
        public int id { get; set; }
        public int company_id { get; set; }
        public decimal latitude { get; set; }
        public decimal longitude { get; set; }
        public int type { get; set; }
        public bool deleted { get; set; }
        public string address { get; set; }
        public string description { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string afm { get; set; }
        public string doy { get; set; }
        /// <summary>
        /// aware is declared but not listed in PoiDetailMap, and the same holds for postal_code
        /// further down.
        /// </summary>
        public string aware { get; set; }
        public string type_name { get; set; }
        public DateTime last_date { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public string parametre_1 { get; set; }
        public string parametre_2 { get; set; }
        public string parametre_3 { get; set; }
        public string parametre_4 { get; set; }
        public string parametre_5 { get; set; }
        public DateTime parametre_6 { get; set; }
        public DateTime parametre_7 { get; set; }
        public DateTime parametre_8 { get; set; }
        public DateTime parametre_9 { get; set; }
        public DateTime parametre_10 { get; set; }
        public decimal parametre_11 { get; set; }
        public decimal parametre_12 { get; set; }
        public decimal parametre_13 { get; set; }
        public decimal parametre_14 { get; set; }
        public decimal parametre_15 { get; set; }
        public int parametre_16 { get; set; }
        public int parametre_17 { get; set; }
        public int parametre_18 { get; set; }
        public int parametre_19 { get; set; }
        public int parametre_20 { get; set; }
        public Guid mobile_id { get; set; }
        public string postal_code { get; set; }
        public string code { get; set; }
        public string comments { get; set; }
        public string municipality { get; set; }
        public string area { get; set; }
        public string district { get; set; }
        /// <summary>
        /// These two names are the only fields not present on Poi, and brand closes the list as it
        /// does there; Poi's sys_origin has no counterpart here.
        /// </summary>
        public string create_user_name { get; set; }
        public string last_update_user_name { get; set; }
        public string brand { get; set; }
    }
    
    /// <summary>
    /// Mirrors PoiMap call for call up to brand, except that it adds the two user-name columns and
    /// drops sys_origin.
    /// </summary>
    public class PoiDetailMap : EntityMap<PoiDetail>
    {
        public PoiDetailMap()
        {
            EntityName = "company_poi_detail_view";
            
            // As in PoiMap, id is the key and is marked ReadOnly.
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
            // Mapped under their own names; no property on Poi carries them.
            Map(f => f.create_user_name);
            Map(f => f.last_update_user_name);
            Map(f => f.brand);

            // AutoMap follows the explicit calls, so aware and postal_code, absent above, are left
            // to whatever it does.
            AutoMap();
        }
    }
}
