/*
 * A wider product shape that adds these to the product columns: labels, favorite counts, two image
 * lists, related products, categories, custom parameter data and redemption pricing. Its
 * constructor from MyWalletProduct fills only the shared columns, and MyWalletProduct has the
 * reverse constructor. The four custom members at the bottom are public fields created with the
 * object, so they start empty rather than null. The list properties above them start null.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MyWallet.Product {

	public class MyWalletProductDetail
	{
		public int id { get; set; }
		public string name { get; set; }
		public string category_name { get; set; }
		public bool is_auto_publish { get; set; }
		public DateTime? auto_publish_date { get; set; }
		public bool is_auto_archive { get; set; }
		public DateTime? auto_archive_date { get; set; }
		public int status { get; set; }
		public string status_label { get; set; }
		public int rendering_layout_template_id { get; set; }
		public string rendering_layout_template_name { get; set; }
		public string description { get; set; }		
		public bool active { get; set; }
		public float weight { get; set; }
		public float price_initial { get; set; }
		public float price_wholesale { get; set; }
		public float price_net { get; set; }
		public float price_final { get; set; }
		public string character_ingredients { get; set; }
		public string character_formula { get; set; }
		public string character_fact_yes { get; set; }
		public string character_fact_no { get; set; }
		public string character_information { get; set; }
		public string character_how_to_use { get; set; }
		public string character_weight_detail { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }
		
		/// <summary>
		/// is_favorite and total_favorites have no counterpart in MyWalletProduct, so neither
		/// constructor touches them.
		/// </summary>
		public bool is_favorite { get; set; }
		
		public int min_favorite { get; set; }
		
		public int total_favorites { get; set; }
		/// <summary>
		/// attachments and attachments2 use separate types with the same members, and the
		/// constructor fills neither list.
		/// </summary>
		public List<MyWalletProductImage> attachments { get; set; }
		public List<MyWalletProductDetailImage> attachments2 { get; set; }
		
		public List<MyWalletProductSuggested> related_products { get; set; }		
		
		public List<MyWalletProductMultipleCategory> categories { get; set; }
		public byte[] file_data {get; set;}
		public string image { get; set; }
		public int favorite { get; set; }
		public string price { get; set; }

		public string code { get; set; }

        //Propiedades para el custom
		public MyWalletProductParamsDetail MyWalletProductParametres = new MyWalletProductParamsDetail();
		/// <summary>
		/// These initializers run before either constructor body. An object built from
		/// MyWalletProduct therefore has an empty parameter detail, not the product's parameters,
		/// and empty settings, custom properties and redemption pricing.
		/// </summary>
		public List<MyWalletProductCustomFieldSetting> MyWalletProductParameterSettings = new List<MyWalletProductCustomFieldSetting>();
		public List<MyWalletProductParamDTO> CustomProperties = new List<MyWalletProductParamDTO>();
		public List<MyWalletProductRedemptionPricingDetail> redemptionPricing = new List<MyWalletProductRedemptionPricingDetail>();

		//constructor vacio necesario para el http post
		public MyWalletProductDetail() { }

		/// <summary>
		/// Copies the columns the two types share; model must not be null. is_deleted is not copied
		/// and stays false. category_name, status_label, rendering_layout_template_name and the
		/// list properties are left unset.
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
			min_favorite = model.min_favorite;
			file_data = model.file_data;
			image = model.image;
			favorite = model.favorite;
			price = model.price;
			code = model.code;
		}
	}
}
