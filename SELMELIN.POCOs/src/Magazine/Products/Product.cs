/*
 * Defines the stored magazine product and the shapes built around it: an editing and display form,
 * a list row and a search request. Product and ProductDetail share thirty fields and convert into
 * each other field by field. The detail form also holds labels, a favourite flag, and lists of
 * related products, categories, images and custom parameters. The conversion from the entity
 * leaves these at their defaults, and the conversion back drops them. ProductView and
 * ProductSearch stand alone, and no conversion for them is shown.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Products
{
    /// <summary>
    /// Magazine product row (mag_product) with its publishing schedule, prices and characteristics.
    /// </summary>
    public class Product : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string name { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        /// <summary>
        /// status holds the int value of ProductStatusEnum, for example 20 for Published. The field
        /// is not typed as the enum, so any int can be stored in it.
        /// </summary>
        public int status { get; set; }
        public int rendering_layout_template_id { get; set; }
        public string description { get; set; }
        /// <summary>
        /// weight is decimal while the four prices are float. Float holds only about seven
        /// significant digits, so price values with more digits than that are rounded; decimal
        /// weight keeps its digits.
        /// </summary>
        public decimal weight { get; set; }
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
        public bool active { get; set; }
        /// <summary>
        /// min_favorite and total_favorites are plain counts copied by both constructors, and
        /// nothing here keeps total_favorites in step with stored favourites.
        /// </summary>
        public int min_favorite { get; set; }
        public int total_favorites { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public Product() { }

        /// <summary>
        /// Copies the thirty stored fields from the detail form. status_label,
        /// rendering_layout_template_name, is_favorite and the seven related-item members are not
        /// carried over.
        /// </summary>
        public Product(ProductDetail data)
        {
            this.id = data.id;
            this.name = data.name;
            this.is_auto_publish = data.is_auto_publish;
            this.auto_publish_date = data.auto_publish_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.status = data.status;
            this.rendering_layout_template_id = data.rendering_layout_template_id;
            this.description = data.description;
            this.weight = data.weight;
            this.price_initial = data.price_initial;
            this.price_wholesale = data.price_wholesale;
            this.price_net = data.price_net;
            this.price_final = data.price_final;
            this.character_ingredients = data.character_ingredients;
            this.character_formula = data.character_formula;
            this.character_fact_yes = data.character_fact_yes;
            this.character_fact_no = data.character_fact_no;
            this.character_information = data.character_information;
            this.character_how_to_use = data.character_how_to_use;
            this.character_weight_detail = data.character_weight_detail;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.active = data.active;
            this.min_favorite = data.min_favorite;
            this.total_favorites = data.total_favorites;
        }

        /// <summary>
        /// Stored status values; they are those of Enums.ProductStatus.
        /// </summary>
        public enum ProductStatusEnum
        {
            /// <summary>
            /// The values are 10 and 20, not 0 and 1, so the status of 0 on a new Product() matches
            /// neither member.
            /// </summary>
            Created = 10,
            Published = 20
        }
    }

    /// <summary>
    /// Product shape for editing and display: the row plus its labels, categories, related products,
    /// images and custom parameters.
    /// </summary>
    public class ProductDetail
    {
        public int id { get; set; }
        public string name { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public int status { get; set; }
        /// <summary>
        /// status_label and rendering_layout_template_name are text kept beside their ids. The
        /// entity has no fields for them, so the constructor from Product does not set them.
        /// </summary>
        public string status_label { get; set; }
        public int rendering_layout_template_id { get; set; }
        public string rendering_layout_template_name { get; set; }
        public string description { get; set; }
        public decimal weight { get; set; }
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
        public bool active { get; set; }
        public int min_favorite { get; set; }
        public int total_favorites { get; set; }
        /// <summary>
        /// is_favorite has no counterpart on Product, so it stays false after conversion.
        /// </summary>
        public bool is_favorite { get; set; }

        /// <summary>
        /// After new ProductDetail(product), related_products, categories and the other list
        /// members are null, so callers must set them or check for null before iterating.
        /// </summary>
        public List<ProductSuggested> related_products { get; set; }
        public List<ProductMultipleCategory> categories { get; set; }
        public List<ProductImage> attachments { get; set; }
        /// <summary>
        /// attachments and attachments2 hold different image types, ProductImage and
        /// ProductDetailImage, side by side.
        /// </summary>
        public List<ProductDetailImage> attachments2 { get; set; }
        /// <summary>
        /// ProductParametres holds a single object, while ProductParameterSettings and
        /// CustomProperties are lists of ProductCustomFieldSetting and ProductParamDTO.
        /// </summary>
        public ProductParamsDetail ProductParametres { get; set; }
        public List<ProductCustomFieldSetting> ProductParameterSettings { get; set; }
        public List<ProductParamDTO> CustomProperties { get; set; }

        public ProductDetail() { }

        /// <summary>
        /// Copies the thirty stored fields; the entity's State is not carried.
        /// </summary>
        public ProductDetail(Product data)
        {
            this.id = data.id;
            this.name = data.name;
            this.is_auto_publish = data.is_auto_publish;
            this.auto_publish_date = data.auto_publish_date;
            this.is_auto_archive = data.is_auto_archive;
            this.auto_archive_date = data.auto_archive_date;
            this.status = data.status;
            this.rendering_layout_template_id = data.rendering_layout_template_id;
            this.description = data.description;
            this.weight = data.weight;
            this.price_initial = data.price_initial;
            this.price_wholesale = data.price_wholesale;
            this.price_net = data.price_net;
            this.price_final = data.price_final;
            this.character_ingredients = data.character_ingredients;
            this.character_formula = data.character_formula;
            this.character_fact_yes = data.character_fact_yes;
            this.character_fact_no = data.character_fact_no;
            this.character_information = data.character_information;
            this.character_how_to_use = data.character_how_to_use;
            this.character_weight_detail = data.character_weight_detail;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.active = data.active;
            this.min_favorite = data.min_favorite;
            this.total_favorites = data.total_favorites;
        }
    }

    /// <summary>
    /// Product row as listed: name read as title, with prices and favourite counts.
    /// </summary>
    public class ProductView
    {
        /// <summary>
        /// product_category_id holds a single category id, whereas ProductDetail holds a list of
        /// categories; this row carries no status, dates or deletion flag.
        /// </summary>
        public int id { get; set; }
        public string title { get; set; }
        public int product_category_id { get; set; }
        public float price_initial { get; set; }
        public float price_wholesale { get; set; }
        public float price_net { get; set; }
        public float price_final { get; set; }
        public int total_favorites { get; set; }
        public int min_favorite { get; set; }
    }

    /// <summary>
    /// Search text sent by the app.
    /// </summary>
    public class ProductSearch
    {
        /// <summary>
        /// keyword is the only filter, and the type does no checking, so a null or empty value
        /// passes through as is.
        /// </summary>
        public string keyword { get; set; }
    }
}
