/*
 * Holds one product row with its pricing, descriptive text blocks, audit columns and version
 * linkage, and can be rebuilt from the detail view model used for display and editing. The
 * detail-taking constructor is the reverse of the MyWalletProductDetail constructor that takes
 * this type. A round trip between the two keeps the scalar columns but not the extra list data the
 * detail carries. The parameter object is excluded from AutoMapper mapping and is filled only by
 * that constructor. State is also excluded from mapping and is never set here.
 */
using System;
using System.Web;
using System.Runtime.Serialization.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BTInfra.Data;
using AutoMapper;


namespace SELMELIN.POCOs.MyWallet.Product.ProductVersion
{
	public class MyWalletProduct : IObjectWithState
    {
    
			/// <summary>
			/// Marks id as the entity key for data-annotation-aware persistence; each scalar column
			/// below has a same-named member on MyWalletProductDetail.
			/// </summary>
			[Key]
		public int id { get; set; } // Id (Primary key)
		public string name { get; set; } // name
		public bool is_auto_publish { get; set; } // is_auto_publish
		public DateTime? auto_publish_date { get; set; } // auto_publish_date
		public bool is_auto_archive { get; set; } // is_auto_archive
		public DateTime? auto_archive_date { get; set; } // auto_archive_date
		public int status { get; set; } // status
		public int rendering_layout_template_id { get; set; } // rendering_layout_template_id
		public string description { get; set; } // description
		public bool active { get; set; } // active
		/// <summary>
		/// The weight and the four price columns are single-precision floats, so a value such as
		/// 19.99 is held approximately; price further down is a separate string column.
		/// </summary>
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
		public int min_favorite { get; set; } // min_favorite
		public byte[] file_data { get; set; } // file_data
		public string image { get; set; } // image
		public int favorite { get; set; } // favorite
		public string price { get; set; } // price
		public string code { get; set; } // code
		public string product_version { get; set; } // product_version
		public int product_id { get; set; } // product_id
		public int version_id { get; set; } // version_id


		/// <summary>
		/// Excluded from AutoMapper, so a mapped copy leaves it at its default, which is null on a
		/// new object; only the detail-taking constructor fills it.
		/// </summary>
		[AutoMapper.IgnoreMap]
		public MyWalletProductParams MyWalletProductParametres { get; set; }

		/// <summary>
		/// State is ignored by AutoMapper and neither constructor sets it, so callers that rely on
		/// it must assign it after construction.
		/// </summary>
		[AutoMapper.IgnoreMap]
		public BTInfra.Data.State State { get; set; }


		public MyWalletProduct() { }

		/// <summary>
		/// Copies each scalar column from the detail view model one by one. Display-only members of
		/// the detail have no counterpart here and are dropped: category_name, status_label,
		/// is_favorite, total_favorites and the attachment and category lists.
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
			// is_deleted is not copied, so an object built this way starts with is_deleted false
			// whatever the detail holds.
			min_favorite = model.min_favorite;
			file_data = model.file_data;
			image = model.image;
			favorite = model.favorite;
			price = model.price;
			code = model.code;
			product_version = model.product_version;
			product_id = model.product_id;
			version_id = model.version_id;

            // Wraps the detail's parameter object in a new MyWalletProductParams; the detail
            // initializes that field to an empty instance, so it is null here only if a caller
            // replaced it.
            MyWalletProductParametres = new MyWalletProductParams(model.MyWalletProductParametres);
        }
    }
}
