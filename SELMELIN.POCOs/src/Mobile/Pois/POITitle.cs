/*
 * Turns a PoiSettings row into a field label whose field names the matching POI property, so
 * parametre_12 becomes p12. parametre_field must not be null, because Replace is called on it.
 */
namespace SELMELIN.POCOs.Mobile.Pois
{
    public class POITitle
    {
        public POITitle(PoiSettings settings)
        {
            data_id = settings.id;
            name = settings.field_name;
            company_id = settings.company_id;
            field = settings.parametre_field.Replace("parametre_", "p");
            active = settings.active;
        }
        public int data_id { get; set; }
        public string name { get; set; }
        public int company_id { get; set; }
        public bool active { get; set; }
        public string field { get; set; }
    }
}
