/*
 * Models the mobile app's home page tiles in several shapes. HomePage is the stored row with State
 * and two image fields excluded from mapping, and HomePageDetail is its editing copy plus an
 * attachment id; each has a constructor copying the fifteen shared columns from the other.
 * HomePageDetailView mirrors the row for reads, HomePageDetailDTO adds resolved names and the
 * image for the app, and CatnameDTO holds just the two category names. HomePageAttachment is a
 * separate stored row holding image bytes, tied to a tile by its master id column.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MobileApp.HomePage
{
    /// <summary>
    /// One tile of the mobile app's home page (mobile_app_home_page_master): its titles, sizes, the
    /// module, category or entity it leads to and its place in the list.
    /// </summary>
    public class HomePage : IObjectWithState
    {
        /// <summary>
        /// [Key] marks id as the primary key.
        /// </summary>
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public string sub_title { get; set; }
        /// <summary>
        /// Both heights are strings, not numbers, so any unit or format in them is passed through
        /// as text.
        /// </summary>
        public string title_height { get; set; }
        public string image_height { get; set; }
        public int redirect_to_module { get; set; }
        public int entity_category_id { get; set; }
        public int entity_id { get; set; }
        public int serial_no { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// The tile's image as a data URI, and the attachment bytes it is built from.
        /// </summary>
        [IgnoreMap]
        public string image { get; set; }
        /// <summary>
        /// IgnoreMap on both image fields keeps AutoMapper from filling them, and the copy
        /// constructors skip them too, so they must be set by hand after mapping or construction.
        /// </summary>
        [IgnoreMap]
        public byte[] file_data { get; set; }

        /// <summary>
        /// Excluded from mapping and not copied, so it keeps its default on a row built from a
        /// detail.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Restates the parameterless constructor that declaring the copy constructor would
        /// otherwise remove.
        /// </summary>
        public HomePage() { }

        /// <summary>
        /// Copies the fifteen shared columns. attachmentId has no place here and is dropped, and
        /// image, file_data and State stay unset. A null data throws NullReferenceException.
        /// </summary>
        public HomePage(HomePageDetail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.sub_title = data.sub_title;
            this.title_height = data.title_height;
            this.image_height = data.image_height;
            this.redirect_to_module = data.redirect_to_module;
            this.entity_category_id = data.entity_category_id;
            this.entity_id = data.entity_id;
            this.serial_no = data.serial_no;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Editing model of a home page tile; attachmentId is an uploaded image to link to it.
    /// </summary>
    public class HomePageDetail
    {
        public int id { get; set; }
        public string title { get; set; }
        public string sub_title { get; set; }
        public string title_height { get; set; }
        public string image_height { get; set; }
        public int redirect_to_module { get; set; }
        public int entity_category_id { get; set; }
        public int entity_id { get; set; }
        public int serial_no { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// Not a column of HomePage, so it survives neither conversion: the HomePage constructor
        /// drops it and the reverse constructor leaves it 0.
        /// </summary>
        public int attachmentId { get; set; }

        public HomePageDetail() { }

        /// <summary>
        /// Copies the same fifteen columns back; attachmentId stays 0 and the row's image fields
        /// are not carried over.
        /// </summary>
        public HomePageDetail(HomePage data)
        {
            this.id = data.id;
            this.title = data.title;
            this.sub_title = data.sub_title;
            this.title_height = data.title_height;
            this.image_height = data.image_height;
            this.redirect_to_module = data.redirect_to_module;
            this.entity_category_id = data.entity_category_id;
            this.entity_id = data.entity_id;
            this.serial_no = data.serial_no;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Home page tile row as read for the app.
    /// </summary>
    public class HomePageDetailView
    {
        /// <summary>
        /// Same fields as HomePage without the key attribute, State or image fields. It has no
        /// constructors, so it is filled by property assignment.
        /// </summary>
        public int id { get; set; }
        public string title { get; set; }
        public string sub_title { get; set; }
        public string title_height { get; set; }
        public string image_height { get; set; }
        public int redirect_to_module { get; set; }
        public int entity_category_id { get; set; }
        public int entity_id { get; set; }
        public int serial_no { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
    }

    /// <summary>
    /// Home page tile sent to the app, with the names of the module and categories it leads to and
    /// its image.
    /// </summary>
    public class HomePageDetailDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public string sub_title { get; set; }
        public string title_height { get; set; }
        public string image_height { get; set; }
        public int redirect_to_module { get; set; }
        /// <summary>
        /// This name and the two category names are text beside the ids. They stay null until the
        /// code filling the DTO sets them.
        /// </summary>
        public string redirect_to_module_name { get; set; }
        public int entity_category_id { get; set; }
        public string entity_category_name { get; set; }
        public string entity_category_parent_name { get; set; }
        public int entity_id { get; set; }
        public int serial_no { get; set; }
        /// <summary>
        /// A string like HomePage.image, not bytes like file_data.
        /// </summary>
        public string image { get; set; }
    }

    /// <summary>
    /// Name of a category and of its parent.
    /// </summary>
    public class CatnameDTO
    {
        public string entity_category_name { get; set; }
        public string entity_category_parent_name { get; set; }
    }

    /// <summary>
    /// Image stored for a home page tile (mobile_app_home_page_attachement).
    /// </summary>
    public class HomePageAttachment : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        /// <summary>
        /// Holds a HomePage id; nothing in this class checks that the tile exists.
        /// </summary>
        public int mobile_app_home_page_master_id { get; set; }
        public string file_extension { get; set; }
        /// <summary>
        /// Image bytes, with file_extension and file_name kept beside them; null on a new instance.
        /// </summary>
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }
}
