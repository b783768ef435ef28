/*
 * Converts points of interest between the Poi data row and the flat mobile shape, where the twenty
 * parametre_N columns become p1 to p20. The constructor reads a Poi and toPoco builds one back,
 * and the two swap identifiers: the Guid id holds the row's mobile_id, while data_id holds its
 * integer id. A round trip keeps every mapped field. Neither conversion sets date_create,
 * last_user or date_last, so they stay at their defaults unless something else assigns them.
 */
using System;
using Binarytree.Data;
using SELMELIN.POCOs.Mobile.Data;

namespace SELMELIN.POCOs.Mobile.Pois
{
    public class POI
    {
        public POI() { }

        /// <summary>
        /// Copies field by field: post_code comes from postal_code and each parametre_N lands in pN
        /// with the same type. The argument must not be null, since its members are read directly.
        /// </summary>
        public POI(Poi poi)
        {
            id = poi.mobile_id;
            data_id = poi.id;
            company_id = poi.company_id;
            code = poi.code;
            latitude = poi.latitude;
            longitude = poi.longitude;
            type = poi.type;
            deleted = poi.deleted;
            address = poi.address;
            post_code = poi.postal_code;
            municipality = poi.municipality;
            area = poi.area;
            district = poi.district;
            description = poi.description;
            name = poi.name;
            phone = poi.phone;
            afm = poi.afm;
            doy = poi.doy;
            aware = poi.aware;
            comments = poi.comments;
            p1 = poi.parametre_1;
            p2 = poi.parametre_2;
            p3 = poi.parametre_3;
            p4 = poi.parametre_4;
            p5 = poi.parametre_5;
            p6 = poi.parametre_6;
            p7 = poi.parametre_7;
            p8 = poi.parametre_8;
            p9 = poi.parametre_9;
            p10 = poi.parametre_10;
            p11 = poi.parametre_11;
            p12 = poi.parametre_12;
            p13 = poi.parametre_13;
            p14 = poi.parametre_14;
            p15 = poi.parametre_15;
            p16 = poi.parametre_16;
            p17 = poi.parametre_17;
            p18 = poi.parametre_18;
            p19 = poi.parametre_19;
            p20 = poi.parametre_20;
        }

        /// <summary>
        /// Integer key of the row, written back to Poi.id by toPoco and kept apart from the Guid
        /// id.
        /// </summary>
        public int data_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public decimal latitude { get; set; }
        public decimal longitude { get; set; }
        public int type { get; set; }
        public bool deleted { get; set; }
        public string address { get; set; }
        public string post_code { get; set; }
        public string municipality { get; set; }
        public string area { get; set; }
        public string district { get; set; }
        public string description { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string afm { get; set; }
        public string doy { get; set; }
        public string aware { get; set; }
        public string comments { get; set; }
        /// <summary>
        /// Typed by position: p1 to p5 are strings, p6 to p10 dates, p11 to p15 decimals and p16 to
        /// p20 integers, matching the types of parametre_1 to parametre_20.
        /// </summary>
        public string p1 { get; set; }
        public string p2 { get; set; }
        public string p3 { get; set; }
        public string p4 { get; set; }
        public string p5 { get; set; }
        public DateTime p6 { get; set; }
        public DateTime p7 { get; set; }
        public DateTime p8 { get; set; }
        public DateTime p9 { get; set; }
        public DateTime p10 { get; set; }
        public decimal p11 { get; set; }
        public decimal p12 { get; set; }
        public decimal p13 { get; set; }
        public decimal p14 { get; set; }
        public decimal p15 { get; set; }
        public int p16 { get; set; }
        public int p17 { get; set; }
        public int p18 { get; set; }
        public int p19 { get; set; }
        public int p20 { get; set; }

        /// <summary>
        /// Mobile-side identity; it maps to Poi.mobile_id, not to Poi.id.
        /// </summary>
        public Guid id { get; set; }
        /// <summary>
        /// Neither the constructor nor toPoco copies these audit fields, so a POI built from a Poi
        /// leaves them at default values.
        /// </summary>
        public DateTime date_create { get; set; }
        public int last_user { get; set; }
        public DateTime date_last { get; set; }

        /// <summary>
        /// Rebuilds a Poi from the current values by reversing the constructor mapping, and always
        /// marks it with sys_origin 1; last_user and the dates are not passed on.
        /// </summary>
        public Poi toPoco()
        {
            return new Poi()
            {
                id = data_id,
                mobile_id = id,
                company_id = company_id,
                code = code,
                latitude = latitude,
                longitude = longitude,
                type = type,
                deleted = deleted,
                address = address,
                postal_code = post_code,
                municipality = municipality,
                area = area,
                district = district,
                description = description,
                name = name,
                phone = phone,
                afm = afm,
                doy = doy,
                aware = aware,
                comments = comments,
                parametre_1 = p1,
                parametre_2 = p2,
                parametre_3 = p3,
                parametre_4 = p4,
                parametre_5 = p5,
                parametre_6 = p6,
                parametre_7 = p7,
                parametre_8 = p8,
                parametre_9 = p9,
                parametre_10 = p10,
                parametre_11 = p11,
                parametre_12 = p12,
                parametre_13 = p13,
                parametre_14 = p14,
                parametre_15 = p15,
                parametre_16 = p16,
                parametre_17 = p17,
                parametre_18 = p18,
                parametre_19 = p19,
                parametre_20 = p20,
                sys_origin = 1
            };
        }

        public Tuple<int, string> save(SQLExecuteTrans execute)
        {
            return null;
        }
    }
}
