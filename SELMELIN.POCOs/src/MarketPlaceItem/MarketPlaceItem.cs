/*
 * Data shapes for marketplace items and their files. MarketPlaceItem, MarketPlaceItemAttachment
 * and ItemMultipleCategory implement IObjectWithState and carry a State property that AutoMapper
 * is told to skip. MarketPlaceItem and MarketPlaceItemDetail each have a constructor that copies
 * the other field by field, so converting between them does not go through a mapper. ItemView,
 * ItemDTO, itemDetailDTO and itemReviewCountDTO are narrower read shapes. The second
 * MarketPlaceItemAttachment constructor turns an uploaded HttpPostedFile into a row: it strips any
 * client path from the name, takes the extension and reads the whole body into file_data.
 */
using AutoMapper;
using BTInfra.Data;
using SELMELIN.POCOs.MarketPlaceItem;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SELMELIN.POCOs.MarketPlaceItem
{
    public class MarketPlaceItem : IObjectWithState
    {
        /// <summary>
        /// The DataAnnotations Key attribute marks id as the entity's primary key.
        /// </summary>
        [Key]

        public int id { get; set; }

        public string title { get; set; }

        public string barcode { get; set; }

        public string item_full_title { get; set; }

        public string description { get; set; }

        public int item_group_id { get; set; }

        public int item_family_id { get; set; }

        public int item_subfamily_id { get; set; }

        public int item_category_id { get; set; }

        public string item_manufacturer { get; set; }


        public bool active { get; set; }


        /// <summary>
        /// These three are separate flags named for the marketplace, the store and mobile; each has
        /// a matching pair of attachment id fields further down.
        /// </summary>
        public bool market_place_item { get; set; }


        public bool store_item { get; set; }

        public bool mobile_item { get; set; }

        public string comment1 { get; set; }

        public string comment2 { get; set; }


        /// <summary>
        /// Both copy constructors pass create_date, create_user, last_update and last_user through
        /// unchanged, so a conversion does not itself stamp a new time or user.
        /// </summary>
        public DateTime create_date { get; set; }


        public int create_user { get; set; }


        public DateTime last_update { get; set; }


        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        /// <summary>
        /// There are two attachment ids per flag above; they are plain ints, so one that was never
        /// set reads 0.
        /// </summary>
        public int attachment_marketplace_id1 { get; set; }

        public int attachment_marketplace_id2 { get; set; }

        public int attachment_mobile_id1 { get; set; }

        public int attachment_mobile_id2 { get; set; }

        public int attachment_store_id1 { get; set; }

        public int attachment_store_id2 { get; set; }

        /// <summary>
        /// These display names sit beside the matching id fields, and both copy constructors carry
        /// them along with the ids.
        /// </summary>
        public string item_group_name { get; set; }

        public string item_category_name { get; set; }

        public string item_family_name { get; set; }

        public string item_subfamily_name { get; set; }

        public string vat_name { get; set; }

        public decimal marketplace_price_value { get; set; }

        public decimal store_price_value { get; set; }

        public string item_code { get; set; }

        public string alt_item_code { get; set; }

        public bool Salaable { get; set; }

        public string tab_1_name { get; set; }

        public string tab_2_name { get; set; }

        public string tab_1_details { get; set; }

        public string tab_2_details { get; set; }
        /// <summary>
        /// These are category ids in addition to item_category_id. Both copy constructors assign
        /// this list by reference, so an item and a detail built from it share one list, and a
        /// change made through either is seen by both.
        /// </summary>
        public List<int> multiple_category { get; set; }
        public string relateditems { get; set; }
        public int minimum_stock { get; set; }
        public int vat_code { get; set; }
        public bool out_of_stock { get; set; }
        public bool visible { get; set; }
        /// <summary>
        /// Neither copy constructor copies file_data, image, initial_price, reward_value or
        /// price_list_value, so after a conversion they stay null or zero unless they are set
        /// afterwards.
        /// </summary>
        public byte[] file_data { get; set; }
        public string image { get; set; }
        public string category_name { get; set; }
        public decimal initial_price { get; set; }

        public decimal reward_value { get; set; }

        public decimal price_list_value { get; set; }

        public int serialno { get; set; }
        public int count { get; set; }
        public int item_id { get; set; }
        public int quantity { get; set; }
        
        /// <summary>
        /// IgnoreMap makes AutoMapper skip State, so a mapping never copies one object's tracking
        /// state onto another; the copy constructor below also leaves it at its default.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public MarketPlaceItem()
        {
        }

        /// <summary>
        /// Copies each shared field from the detail one by one. The detail's multiple_item and
        /// multiple_category_name have no counterpart here and are dropped. A null model throws
        /// NullReferenceException on the first read.
        /// </summary>
        public MarketPlaceItem(MarketPlaceItemDetail model)
        {
            this.id = model.id;
            this.title = model.title;
            this.item_full_title = model.item_full_title;
            this.barcode = model.barcode;
            this.description = model.description;
            this.item_group_id = model.item_group_id;
            this.item_family_id = model.item_family_id;
            this.item_subfamily_id = model.item_subfamily_id;
            this.item_category_id = model.item_category_id;
            this.item_manufacturer = model.item_manufacturer;
            this.active = model.active;
            this.Salaable = model.Salaable;
            this.market_place_item = model.market_place_item;
            this.store_item = model.store_item;
            this.mobile_item = model.mobile_item;
            this.comment1 = model.comment1;
            this.comment2 = model.comment2;


            this.create_date = model.create_date;


            this.create_user = model.create_user;


            this.last_user = model.last_user;


            this.last_update = model.last_update;

            this.is_deleted = model.is_deleted;

            this.company_id = model.company_id;

            this.attachment_marketplace_id1 = model.attachment_marketplace_id1;
            this.attachment_marketplace_id2 = model.attachment_marketplace_id2;
            this.attachment_mobile_id1 = model.attachment_mobile_id1;
            this.attachment_mobile_id2 = model.attachment_mobile_id2;
            this.attachment_store_id1 = model.attachment_store_id1;
            this.attachment_store_id2 = model.attachment_store_id2;

            this.item_category_name = model.item_category_name;
            this.item_group_name = model.item_group_name;
            this.item_family_name = model.item_family_name;
            this.item_subfamily_name = model.item_subfamily_name;
            this.vat_name = model.vat_name;
            this.marketplace_price_value = model.marketplace_price_value;
            this.store_price_value = model.store_price_value;

            this.item_code = model.item_code;
            this.alt_item_code = model.alt_item_code;
            this.tab_1_name = model.tab_1_name;
            this.tab_2_name = model.tab_2_name;
            this.tab_1_details = model.tab_1_details;
            this.tab_2_details = model.tab_2_details;

            // Assigns the same list instance, not a copy.
            this.multiple_category = model.multiple_category;

            this.relateditems = model.relateditems;

            this.minimum_stock = model.minimum_stock;
            this.vat_code = model.vat_code;
            this.out_of_stock = model.out_of_stock;
            this.visible = model.visible;
            this.category_name = model.category_name;
            this.serialno = model.serialno;
            this.count = model.count;
            this.item_id = model.item_id;
            this.quantity = model.quantity;
        }

    }

    /// <summary>
    /// Holds the same fields as MarketPlaceItem plus multiple_item and multiple_category_name, but
    /// has no State and does not implement IObjectWithState.
    /// </summary>
    public class MarketPlaceItemDetail
    {
        public int id { get; set; }

        public string title { get; set; }

        public string barcode { get; set; }

        public string item_full_title { get; set; }

        public string description { get; set; }

        public int item_group_id { get; set; }

        public int item_family_id { get; set; }

        public int item_subfamily_id { get; set; }

        public int item_category_id { get; set; }

        public string item_manufacturer { get; set; }


        public bool active { get; set; }


        public bool market_place_item { get; set; }

        public bool store_item { get; set; }

        public bool mobile_item { get; set; }

        public string comment1 { get; set; }

        public string comment2 { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public int attachment_marketplace_id1 { get; set; }

        public int attachment_marketplace_id2 { get; set; }

        public int attachment_mobile_id1 { get; set; }

        public int attachment_mobile_id2 { get; set; }

        public int attachment_store_id1 { get; set; }

        public int attachment_store_id2 { get; set; }

        public string item_group_name { get; set; }

        public string item_category_name { get; set; }

        public string item_family_name { get; set; }

        public string item_subfamily_name { get; set; }

        public string vat_name { get; set; }

        public decimal marketplace_price_value { get; set; }

        public decimal store_price_value { get; set; }

        public string item_code { get; set; }

        public string alt_item_code { get; set; }

        public bool Salaable { get; set; }

        public string tab_1_name { get; set; }

        public string tab_2_name { get; set; }

        public string tab_1_details { get; set; }

        public string tab_2_details { get; set; }
        public List<int> multiple_category { get; set; }
        /// <summary>
        /// multiple_item and multiple_category_name exist only on this class, and neither
        /// constructor fills them, so they stay null unless set separately.
        /// </summary>
        public List<int> multiple_item { get; set; }

        public List<string> multiple_category_name { get; set; }

        public string relateditems { get; set; }

        public int minimum_stock { get; set; }
        public int vat_code { get; set; }
        public bool out_of_stock { get; set; }
        public bool visible { get; set; }
        public byte[] file_data { get; set; }
        public string image { get; set; }
        public string category_name { get; set; }
        public decimal initial_price { get; set; }

        public decimal reward_value { get; set; }
        public int serialno { get; set; }
        public int count { get; set; }
        public int item_id { get; set; }
        public int quantity { get; set; }
        public decimal price_list_value { get; set; }
        public MarketPlaceItemDetail()
        {

        }

        /// <summary>
        /// Mirrors the MarketPlaceItem copy constructor with the same field set. multiple_item and
        /// multiple_category_name therefore stay null, and file_data, image, initial_price,
        /// reward_value and price_list_value keep their defaults. Both constructors need the same
        /// change when a field is added.
        /// </summary>
        public MarketPlaceItemDetail(MarketPlaceItem model)
        {
            this.id = model.id;
            this.title = model.title;
            this.item_full_title = model.item_full_title;
            this.barcode = model.barcode;
            this.description = model.description;
            this.item_group_id = model.item_group_id;
            this.item_family_id = model.item_family_id;
            this.item_subfamily_id = model.item_subfamily_id;
            this.item_category_id = model.item_category_id;
            this.item_manufacturer = model.item_manufacturer;
            this.active = model.active;
            this.Salaable = model.Salaable;
            this.market_place_item = model.market_place_item;
            this.store_item = model.store_item;
            this.mobile_item = model.mobile_item;
            this.comment1 = model.comment1;
            this.comment2 = model.comment2;


            this.create_date = model.create_date;


            this.create_user = model.create_user;


            this.last_user = model.last_user;


            this.last_update = model.last_update;

            this.is_deleted = model.is_deleted;

            this.company_id = model.company_id;

            this.attachment_marketplace_id1 = model.attachment_marketplace_id1;
            this.attachment_marketplace_id2 = model.attachment_marketplace_id2;
            this.attachment_mobile_id1 = model.attachment_mobile_id1;
            this.attachment_mobile_id2 = model.attachment_mobile_id2;
            this.attachment_store_id1 = model.attachment_store_id1;
            this.attachment_store_id2 = model.attachment_store_id2;

            this.item_category_name = model.item_category_name;
            this.item_group_name = model.item_group_name;
            this.item_family_name = model.item_family_name;
            this.item_subfamily_name = model.item_subfamily_name;
            this.vat_name = model.vat_name;
            this.marketplace_price_value = model.marketplace_price_value;
            this.store_price_value = model.store_price_value;

            this.item_code = model.item_code;
            this.alt_item_code = model.alt_item_code;
            this.tab_1_name = model.tab_1_name;
            this.tab_2_name = model.tab_2_name;
            this.tab_1_details = model.tab_1_details;
            this.tab_2_details = model.tab_2_details;

            this.multiple_category = model.multiple_category;

            this.relateditems = model.relateditems;

            this.minimum_stock = model.minimum_stock;
            this.vat_code = model.vat_code;
            this.out_of_stock = model.out_of_stock;
            this.visible = model.visible;
            this.category_name = model.category_name;
            this.serialno = model.serialno;
            this.count = model.count;
            this.item_id = model.item_id;
            this.quantity = model.quantity;
        }
    }


    /// <summary>
    /// A list-style item shape whose image is raw bytes and whose price_* fields are float, unlike
    /// the decimal price fields elsewhere; C# needs an explicit cast in either direction between
    /// float and decimal.
    /// </summary>
    public class ItemView
    {
        public int id { get; set; }
        public string title { get; set; }
        public string item_full_title { get; set; }
        public int product_category_id { get; set; }
        public byte[] image { get; set; }
        public float price_initial { get; set; }
        public float price_wholesale { get; set; }
        public float price_net { get; set; }
        public float price_final { get; set; }
        public int total_favorites { get; set; }
        public int min_favorite { get; set; }
        public decimal marketplace_price_value { get; set; }
        public ItemView()
        {
        }
    }


    /// <summary>
    /// The same shape as ItemView, but image is a string, and it adds decimal initial, reward and
    /// price-list values in place of marketplace_price_value.
    /// </summary>
    public class ItemDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public string item_full_title { get; set; }
        public int product_category_id { get; set; }
        public string image { get; set; }
        public float price_initial { get; set; }
        public float price_wholesale { get; set; }
        public float price_net { get; set; }
        public float price_final { get; set; }
        public int total_favorites { get; set; }
        public int min_favorite { get; set; }
        public decimal initial_price { get; set; }
        public decimal reward_value { get; set; }
        public decimal price_list_value { get; set; }
    }


    /// <summary>
    /// A single item's detail view. It combines the item's descriptive, tab and price fields with
    /// review totals, a rating average, reward comment fields and order-line fields such as
    /// unit_price and quantity.
    /// </summary>
    public class itemDetailDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public string item_full_title { get; set; }
        public string description { get; set; }
        public decimal marketplace_price_value { get; set; }
        public decimal store_price_value { get; set; }
        public string item_code { get; set; }
        public string alt_item_code { get; set; }
        public string tab_1_name { get; set; }
        public string tab_2_name { get; set; }
        public string tab_1_details { get; set; }
        public string tab_2_details { get; set; }
        public int minimum_stock { get; set; }
        public bool out_of_stock { get; set; }
        public string image { get; set; }
        public string category_name { get; set; }

        public decimal initial_price { get; set; }

        public decimal reward_value { get; set; }

        public decimal price_list_value { get; set; }

        public string Reward_title { get; set; }

        public bool Salaable { get; set; }

        public List<int> multiple_category { get; set; }

        public string comment_reward_title { get; set; }
        public int comment_reward_point { get; set; }
        public int Review_total_Count { get; set; }
        public int Rating_avrage_count { get; set; }
        public string item_name { get; set; }
        public decimal unit_price { get; set; }
        public int quantity { get; set; }
        public int item_id { get; set; }

    }


    /// <summary>
    /// Wraps one item detail with a review count and an average, both held as int, so the average
    /// can only be a whole number.
    /// </summary>
    public class itemReviewCountDTO
    {
        public int Count { get; set; }
        public int AVG { get; set; }
        public itemDetailDTO Listdata { get; set; }

    }


    /// <summary>
    /// A file attached to an item, linked to it through market_place_item_master_id, with its bytes
    /// held in file_data.
    /// </summary>
    public class MarketPlaceItemAttachment : IObjectWithState
    {
        [Key]

        public int id { get; set; }


        public int market_place_item_master_id { get; set; }

        public string file_extension { get; set; }

        public byte[] file_data { get; set; }

        public string file_name { get; set; }

        public int flag { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public MarketPlaceItemAttachment()
        {
        }

        /// <summary>
        /// Builds an attachment from an uploaded file. attachment_id becomes id, personID fills
        /// both create_user and last_user, and create_date and last_update are not set, so they
        /// stay at DateTime's default value.
        /// </summary>
        public MarketPlaceItemAttachment(HttpPostedFile file, int market_place_item_master_id, int personID, int companyID, int attachment_id, int flag)
        {
            string sFileName = file.FileName;
            // LastIndexOf returns -1 when there is no backslash, giving a startIndex of 0, so the
            // name is kept whole. For a full path such as C:\docs\photo.jpg, startIndex points
            // just past the last backslash and sFileName becomes photo.jpg.
            int startIndex = file.FileName.LastIndexOf("\\") + 1;
            if (startIndex > 0)
                sFileName = file.FileName.Substring(startIndex, file.FileName.Length - startIndex);

            this.id = attachment_id;
            this.market_place_item_master_id = market_place_item_master_id;
            // The extension is the text after the last dot of the full FileName. photo.jpg gives
            // jpg, archive.tar.gz gives gz, and a FileName with no dot yields the whole FileName.
            this.file_extension = file.FileName.Split('.')[file.FileName.Split('.').Length - 1];
            this.file_name = sFileName;
            this.create_user = personID;
            this.last_user = personID;
            this.company_id = companyID;
            this.flag = flag;

            // ReadBytes asks for ContentLength bytes and returns fewer only if the stream ends
            // first. Disposing the BinaryReader also closes file.InputStream, so the upload cannot
            // be read again through this file object afterwards.
            using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(file.InputStream))
            {
                this.file_data = binaryReader.ReadBytes(file.ContentLength);
            }
        }
    }


    /// <summary>
    /// A reply shape that pairs an attachment id and file name with an image string, plus success
    /// and message fields for reporting the outcome.
    /// </summary>
    public class MarketPlaceItemImage
    {
        public int attachment_id { get; set; }
        public string image { get; set; }
        public string file_name { get; set; }
        public string message { get; set; }
        public bool success { get; set; }
    }

    /// <summary>
    /// A link row between one item and one extra category. Unlike MarketPlaceItem, its dates are
    /// nullable here.
    /// </summary>
    public class ItemMultipleCategory : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int item_id { get; set; }
        public int item_category_id { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// AutoMapper skips label as well, so a text placed here is never copied to or from a
        /// mapped object.
        /// </summary>
        [IgnoreMap]
        public string label { get; set; }

        public ItemMultipleCategory()
        {
        }
    }
}
