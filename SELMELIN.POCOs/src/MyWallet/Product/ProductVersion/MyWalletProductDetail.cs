/*
 * Shapes a product for display and editing. MyWalletProductDetail wraps the stored product columns
 * with labels, favorite counts, attachment and category lists, related products, parameter values
 * and settings, custom properties and redemption pricing. It can be built from a MyWalletProduct,
 * which in turn can be built from it. The entity-taking constructor copies only scalar columns, so
 * every list and nested object must be filled by the caller afterwards. MyWalletProductView is a
 * compact row with a title, category, image bytes, prices and favorite counts.
 */
using System;
using System.Web;
using System.Runtime.Serialization.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
	public class MyWalletProductDetail 
    {
		public int id { get; set; } // Id (Primary key)
		public string name { get; set; } // name
		/// <summary>
		/// category_name, status_label and rendering_layout_template_name are display texts with no
		/// column on MyWalletProduct, so neither constructor fills them or copies them back.
		/// </summary>
		public string category_name { get; set; } // category_name
		public bool is_auto_publish { get; set; } // is_auto_publish
		public DateTime? auto_publish_date { get; set; } // auto_publish_date
		public bool is_auto_archive { get; set; } // is_auto_archive
		public DateTime? auto_archive_date { get; set; } // auto_archive_date
		public int status { get; set; } // status
        public string status_label { get; set; } // status_label
		public int rendering_layout_template_id { get; set; } // rendering_layout_template_id
        public string rendering_layout_template_name { get; set; } // rendering_layout_template_name
		public string description { get; set; } // description
		public bool active { get; set; } // active
		public float weight { get; set; } // weight
		public float price_initial { get; set; } // price_initial
		public float price_wholesale { get; set; } // price_wholesale
		public float price_net { get; set; } // price_net
		public float price_final { get; set; } // price_final
		public string character_ingredients { get; set; } // character_ingredients
		public string character_formula { get; set; } // character_formula
		public string character_fact_yes { get; set; } // character_fact_yes
		public string character_fact_no { get; set; } // character_fact_no
		public string character_information { get; set; } // character_information
		public string character_how_to_use { get; set; } // character_how_to_use
		public string character_weight_detail { get; set; } // character_weight_detail
		public DateTime create_date { get; set; } // create_date
		public int create_user { get; set; } // create_user
		public DateTime last_update { get; set; } // last_update
		public int last_user { get; set; } // last_user
		public int company_id { get; set; } // company_id
		public bool is_deleted { get; set; } // is_deleted
        /// <summary>
        /// is_favorite and total_favorites have no counterpart on the entity, whereas min_favorite
        /// and favorite do and are copied in both directions.
        /// </summary>
        public bool is_favorite { get; set; } // is_favorite
		public int min_favorite { get; set; } // min_favorite
        public int total_favorites { get; set; } // total_favorites

        /// <summary>
        /// These four lists are properties without initializers, so they are null on a new detail
        /// until a caller assigns them.
        /// </summary>
        public List<MyWalletProductImage> attachments { get; set; } // attachments
        public List<MyWalletProductDetailImage> attachments2 { get; set; } // attachments2
        public List<MyWalletProductSuggested> related_products { get; set; } // related_products
        public List<MyWalletProductMultipleCategory> categories { get; set; } // categories
        /// <summary>
        /// These four members are public fields, not properties, and start as empty instances; code
        /// that reflects over properties only will not see them. MyWalletProduct's constructor
        /// reads MyWalletProductParametres, so keeping it non-null matters there.
        /// </summary>
        public MyWalletProductParamsDetail MyWalletProductParametres = new MyWalletProductParamsDetail();
        public List<MyWalletProductCustomFieldSetting> MyWalletProductParameterSettings = new List<MyWalletProductCustomFieldSetting>();
        public List<MyWalletProductParamDTO> CustomProperties = new List<MyWalletProductParamDTO>();
        public List<MyWalletProductRedemptionPricingDetail> redemptionPricing = new List<MyWalletProductRedemptionPricingDetail>();
        public byte[] file_data { get; set; } // file_data
		public string image { get; set; } // image
		public int favorite { get; set; } // favorite
		public string price { get; set; } // price
		public string code { get; set; } // code
		public string product_version { get; set; } // product_version
		public int product_id { get; set; } // product_id
		public int version_id { get; set; } // version_id

        public MyWalletProductDetail() { }

        /// <summary>
        /// Copies each scalar column from the entity. The entity's MyWalletProductParametres is not
        /// carried over, so the detail keeps its empty parameter object, and the list properties
        /// stay null.
        /// </summary>
        public MyWalletProductDetail(MyWalletProduct model)
        {
			id = model.id;
			name = model.name;
			is_auto_publish = model.is_auto_publish;
			auto_publish_date = model.auto_publish_date;
			is_auto_archive = model.is_auto_archive;
			auto_archive_date = model.auto_archive_date;
			status = model.status;
			rendering_layout_template_id = model.rendering_layout_template_id;
			description = model.description;
			active = model.active;
			weight = model.weight;
			price_initial = model.price_initial;
			price_wholesale = model.price_wholesale;
			price_net = model.price_net;
			price_final = model.price_final;
			character_ingredients = model.character_ingredients;
			character_formula = model.character_formula;
			character_fact_yes = model.character_fact_yes;
			character_fact_no = model.character_fact_no;
			character_information = model.character_information;
			character_how_to_use = model.character_how_to_use;
			character_weight_detail = model.character_weight_detail;
			create_date = model.create_date;
			create_user = model.create_user;
			last_update = model.last_update;
			last_user = model.last_user;
			company_id = model.company_id;
			// is_deleted is skipped, as in the reverse constructor, so a detail built this way
			// reports false for it.
			min_favorite = model.min_favorite;
			file_data = model.file_data;
			image = model.image;
			favorite = model.favorite;
			price = model.price;
			code = model.code;
			product_version = model.product_version;
			product_id = model.product_id;
			version_id = model.version_id;

		}
}


    /// <summary>
    /// A compact product row for listings; image is bytes here, whereas the detail has a string
    /// image plus separate file_data.
    /// </summary>
    public class MyWalletProductView
    {
        public int id { get; set; } // id
        public string title { get; set; } // title
        public int product_category_id { get; set; } // product_category_id
        public byte[] image { get; set; } // image
        public float price_initial { get; set; } // price_initial
        public float price_wholesale { get; set; } // price_wholesale
        public float price_net { get; set; } // price_net
        public float price_final { get; set; } // price_final
        public int total_favorites { get; set; } // total_favorites
        public int min_favorite { get; set; } // min_favorite

        public MyWalletProductView() { }
    }
}
