/*
 * Copies a PoiType row into the mobile shape. The image setter keeps the full stored path, while
 * the getter returns only its file name.
 */
using System.IO;

namespace SELMELIN.POCOs.Mobile.Pois
{
    public class POIType
    {
        public POIType(PoiType type)
        {
            data_id = type.id;
            code = type.type_code;
            name = type.type_name;
            image = type.image_path;
            company_id = type.company_id;
        }
        public int data_id { get; set; }
        public string name { get; set; }
        public string code { get; set; }
        private string _image;
        public string image
        {
            get
            {
                // A blank or whitespace path reads back as an empty string; otherwise
                // FileInfo.Name drops the folders, so a stored images/types/shop.png reads as
                // shop.png.
                if (!string.IsNullOrWhiteSpace(_image))
                {
                    return new FileInfo(_image).Name;
                }
                return string.Empty;
            }
            set
            {
                _image = value;
            }
        }
        public int company_id { get; set; }
    }
}
