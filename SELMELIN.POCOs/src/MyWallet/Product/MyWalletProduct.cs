/*
 * Holds one product row with its prices, publish and archive settings, text blocks, audit columns
 * and a parameter object, and can be built from a MyWalletProductDetail. MyWalletProductDetail has
 * the reverse constructor, so data moves between the two shapes field by field. Fields that exist
 * on only one side are not carried across. AutoMapper skips State and MyWalletProductParametres,
 * so they keep whatever value code assigns directly.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet.Product {
	public class MyWalletProduct : IObjectWithState
  {
		/// <summary>
		/// [Key] from DataAnnotations marks id as the entity key.
		/// </summary>
		[Key] 
		public int id { get; set; }
		public string name { get; set; }
		public bool is_auto_publish { get; set; }
		public DateTime? auto_publish_date { get; set; }
		public bool is_auto_archive { get; set; }
		public DateTime? auto_archive_date { get; set; }
		public int status { get; set; }
		public int rendering_layout_template_id { get; set; }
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
		
		public int min_favorite { get; set; }
		public Byte[] file_data {get; set;}
		public string image { get; set; }
		public int favorite { get; set; }
		/// <summary>
		/// price is a string kept apart from the four float price columns, and the constructor
		/// copies it unchanged.
		/// </summary>
		public string price { get; set; }

		public string code { get; set; }

		/// <summary>
		/// AutoMapper ignores this, so only the detail constructor or direct assignment fills it.
		/// </summary>
		[IgnoreMap]
		public MyWalletProductParams MyWalletProductParametres { get; set; }

		/// <summary>
		/// The State required by IObjectWithState; AutoMapper ignores it, so mapping never
		/// overwrites it.
		/// </summary>
		[IgnoreMap]
		public State State { get; set; }

		/// <summary>
		/// The parameterless constructor leaves every member at its default, which model binding
		/// and mapping rely on.
		/// </summary>
		public MyWalletProduct()
		{

		}

		/// <summary>
		/// Copies the columns shared with the detail; model must not be null. is_deleted is not
		/// copied and stays false. Detail-only members such as category_name, attachments and
		/// related_products have no field here and are dropped.
		/// </summary>
		public MyWalletProduct(MyWalletProductDetail model)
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
			// Builds a new parameter object from the detail's, so this product holds a different
			// instance from the one in model.
			MyWalletProductParametres = new MyWalletProductParams(model.MyWalletProductParametres);
		}
	}
}
