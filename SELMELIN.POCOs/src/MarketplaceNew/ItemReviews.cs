/*
 * Holds a marketplace item review in two shapes with the same nineteen columns. ItemReviews is the
 * stored row with a primary key and a State, and ItemReviews_Detail is a plain copy without State.
 * Each has a constructor that copies every column from the other, so data moves between the two
 * field by field. ItemReviews_DetailNodeDTO is a listing shape with reviewer and item fields the
 * row lacks, and itemReviewDTO bundles such nodes with a count and an average.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>
    /// A person's review and rating of a marketplace item (marketplace_item_reviews).
    /// </summary>
    public class ItemReviews : IObjectWithState
    {
        /// <summary>
        /// [Key] marks id as the primary key for DataAnnotations-aware mappers.
        /// </summary>
        [Key]
        public int id { get; set; }
        public int item_id { get; set; }
        public string description { get; set; }
        public string display_name { get; set; }
        public int status { get; set; }
        public int parent_id { get; set; }
        public int rating { get; set; }
        /// <summary>
        /// Nullable, so a review may have no comment time; create_date and last_update are not
        /// nullable and hold DateTime.MinValue on a new instance until set.
        /// </summary>
        public DateTime? comment_time { get; set; }
        public string code { get; set; }
        public string vat { get; set; }
        public DateTime? date_from { get; set; }
        public DateTime? date_to { get; set; }
        public bool IsActive { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// IgnoreMap keeps AutoMapper from mapping State, and neither copy constructor touches it,
        /// so a row built from a detail keeps its default State.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Declaring the copy constructor removes the implicit parameterless one, so it is restated
        /// here for code that creates the object with new() or by reflection.
        /// </summary>
        public ItemReviews() { }

        /// <summary>
        /// Copies each column one to one, and a null data throws NullReferenceException. A column
        /// added to one class must be added to both classes and both constructors, or it is
        /// silently lost in the copy.
        /// </summary>
        public ItemReviews(ItemReviews_Detail data)
        {
            this.id = data.id;
            this.item_id = data.item_id;
            this.description = data.description;
            this.display_name = data.display_name;
            this.status = data.status;
            this.parent_id = data.parent_id;
            this.rating = data.rating;
            this.comment_time = data.comment_time;
            this.code = data.code;
            this.vat = data.vat;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.IsActive = data.IsActive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// Same columns as ItemReviews, but without [Key] or State.
    /// </summary>
    public class ItemReviews_Detail
    {
        public int id { get; set; }
        public int item_id { get; set; }
        public string description { get; set; }
        public string display_name { get; set; }
        public int status { get; set; }
        public int parent_id { get; set; }
        public int rating { get; set; }
        public DateTime? comment_time { get; set; }
        public string code { get; set; }
        public string vat { get; set; }
        public DateTime? date_from { get; set; }
        public DateTime? date_to { get; set; }
        public bool IsActive { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public ItemReviews_Detail() { }

        public ItemReviews_Detail(ItemReviews data)
        {
            this.id = data.id;
            this.item_id = data.item_id;
            this.description = data.description;
            this.display_name = data.display_name;
            this.status = data.status;
            this.parent_id = data.parent_id;
            this.rating = data.rating;
            this.comment_time = data.comment_time;
            this.code = data.code;
            this.vat = data.vat;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.IsActive = data.IsActive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// A review as listed, with the reviewer's name, city and image.
    /// </summary>
    public class ItemReviews_DetailNodeDTO
    {
        public int item_id { get; set; }
        public string item_name { get; set; }
        public string display_name { get; set; }
        public string person_name { get; set; }
        public string city { get; set; }
        public DateTime? comment_time { get; set; }
        public string description { get; set; }
        public int rating { get; set; }
        public byte[] image { get; set; }
        public string person_image { get; set; }
    }

    /// <summary>
    /// Number of reviews of an item and their average rating.
    /// </summary>
    public class itemReviewDTO
    {
        public int Count { get; set; }
        /// <summary>
        /// AVG is an int, so it holds no fraction: the 4.5 average of two ratings of 4 and 5 cannot
        /// be stored as is.
        /// </summary>
        public int AVG { get; set; }
        /// <summary>
        /// Null on a new instance until assigned.
        /// </summary>
        public List<ItemReviews_DetailNodeDTO> Listdata { get; set; }
    }
}
