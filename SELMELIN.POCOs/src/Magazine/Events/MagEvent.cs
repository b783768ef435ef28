/*
 * Defines the stored event entity, a wider detail shape for display, and a compact event view.
 * MagEvent and MagEventDetail each have a constructor that copies fields from the other, but the
 * copies are not symmetric. Going from detail to entity skips the entity's IgnoreMap fields, while
 * going from entity to detail carries the category description and the date range. Detail-only
 * fields are set by neither constructor and stay null or zero: the label and date strings,
 * attachment data, user lists, suggestions, tags and participation status.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class MagEvent : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int event_category_id { get; set; }
        /// <summary>
        /// date_time is nullable, so an event may have no date. The numeric fields duration, price
        /// and max_registrations default to zero.
        /// </summary>
        public DateTime? date_time { get; set; }
        public int duration { get; set; }
        public string place { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public decimal price { get; set; }
        public int max_registrations { get; set; }
        public string description { get; set; }
        public int status { get; set; }
        public bool active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public int rendering_layout_template_id { get; set; }
        public string title { get; set; }

        public int role_id { get; set; }

        /// <summary>
        /// The IgnoreMap fields below are skipped by AutoMapper, and the constructor from
        /// MagEventDetail does not set them either. After that conversion they keep their default
        /// values.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
        [IgnoreMap]
        public int attachmentId { get; set; }
        [IgnoreMap]
        public string category_description { get; set; }
        [IgnoreMap]
        public DateTime? event_date_from { get; set; }
        [IgnoreMap]
        public DateTime? event_date_to { get; set; }

        /// <summary>
        /// event_req_id has no IgnoreMap and is copied in both constructors, so the link to an
        /// event request survives either conversion.
        /// </summary>
        public int event_req_id { get; set; }

        public MagEvent() { }

        /// <summary>
        /// Copies the stored fields from a detail. category_description, attachmentId,
        /// event_date_from, event_date_to and State are not set, so a detail converted to an entity
        /// and back comes out with a null category description and a null date range.
        /// </summary>
        public MagEvent(MagEventDetail eventDetail)
        {
            this.id = eventDetail.id;
            this.event_category_id = eventDetail.event_category_id;
            this.date_time = eventDetail.date_time;
            this.duration = eventDetail.duration;
            this.place = eventDetail.place;
            this.latitude = eventDetail.latitude;
            this.longitude = eventDetail.longitude;
            this.price = eventDetail.price;
            this.max_registrations = eventDetail.max_registrations;
            this.description = eventDetail.description;
            this.status = eventDetail.status;
            this.active = eventDetail.active;
            this.create_date = eventDetail.create_date;
            this.create_user = eventDetail.create_user;
            this.last_update = eventDetail.last_update;
            this.last_user = eventDetail.last_user;
            this.company_id = eventDetail.company_id;
            this.is_deleted = eventDetail.is_deleted;
            this.is_auto_publish = eventDetail.is_auto_publish;
            this.auto_publish_date = eventDetail.auto_publish_date;
            this.is_auto_archive = eventDetail.is_auto_archive;
            this.auto_archive_date = eventDetail.auto_archive_date;
            this.rendering_layout_template_id = eventDetail.rendering_layout_template_id;
            this.title = eventDetail.title;

            this.role_id = eventDetail.role_id;

            this.event_req_id = eventDetail.event_req_id;
        }
    }

    /// <summary>
    /// Display shape that adds to the entity's fields a category description, a status label,
    /// preformatted date strings, up to two attachment ids with image strings, and an attachment
    /// object. It also holds several lists of users, suggestions, tags and a participation status.
    /// </summary>
    public class MagEventDetail
    {
        public int id { get; set; }
        public int event_category_id { get; set; }
        public string category_description { get; set; }
        public DateTime? date_time { get; set; }
        /// <summary>
        /// The string forms of the dates are set by neither constructor, so they stay null until
        /// assigned.
        /// </summary>
        public string date_time_string { get; set; }
        public DateTime? event_date_from { get; set; }
        public DateTime? event_date_to { get; set; }
        public int duration { get; set; }
        public string place { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public decimal price { get; set; }
        public int max_registrations { get; set; }
        public string description { get; set; }
        public int status { get; set; }
        public string status_label { get; set; }
        public bool active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public bool is_auto_publish { get; set; }
        public DateTime? auto_publish_date { get; set; }
        public string auto_publish_date_string { get; set; }
        public bool is_auto_archive { get; set; }
        public DateTime? auto_archive_date { get; set; }
        public string auto_archive_date_string { get; set; }
        public int rendering_layout_template_id { get; set; }
        public string title { get; set; }
        public int attachmentId { get; set; }
        public string attachmentImage1 { get; set; }
        public int attachmentId2 { get; set; }
        public string attachmentImage2 { get; set; }
        public MagEventAttachment Attachments { get; set; }
        /// <summary>
        /// Every list property here starts null. Code that adds to one must create the list first.
        /// </summary>
        public List<MagEventVisibleToUser> MagEventVisibleToUser { get; set; }
        public List<MagEventVisibleToUser> MagEventVisibleToParticipentUser { get; set; }
        public List<MagEventVisibleToUser> MagEventVisibleToNonParticipentUser { get; set; }
        public List<MagEventVisibleToUser> MagEventVisibleToPendingUser { get; set; }
        public List<MagEventVisibleToUser> MagEventVisibleToMaybeUser { get; set; }
        public List<MagEventSuggested> MagEventSuggested { get; set; }
        public List<POCOs.Magazine.MagEventTagDetail> Tags { get; set; }
        public string event_location { get; set; }
        public string event_date { get; set; }
        public int role_id { get; set; }

        public int event_req_id { get; set; }
        public int participation_status { get; set; }

  
        public MagEventDetail() { }
        /// <summary>
        /// Copies the entity's stored fields plus category_description, event_date_from and
        /// event_date_to; attachmentId is not copied. For an entity with status 20, the detail gets
        /// status 20, a null status_label and participation_status 0.
        /// </summary>
        public MagEventDetail(MagEvent eventModel)
        {
            this.id = eventModel.id;
            this.event_category_id = eventModel.event_category_id;
            this.category_description = eventModel.category_description;
            this.date_time = eventModel.date_time;
            this.duration = eventModel.duration;
            this.place = eventModel.place;
            this.latitude = eventModel.latitude;
            this.longitude = eventModel.longitude;
            this.price = eventModel.price;
            this.max_registrations = eventModel.max_registrations;
            this.description = eventModel.description;
            this.status = eventModel.status;
            this.active = eventModel.active;
            this.create_date = eventModel.create_date;
            this.create_user = eventModel.create_user;
            this.last_update = eventModel.last_update;
            this.last_user = eventModel.last_user;
            this.company_id = eventModel.company_id;
            this.is_deleted = eventModel.is_deleted;
            this.is_auto_publish = eventModel.is_auto_publish;
            this.auto_publish_date = eventModel.auto_publish_date;
            this.is_auto_archive = eventModel.is_auto_archive;
            this.auto_archive_date = eventModel.auto_archive_date;
            this.rendering_layout_template_id = eventModel.rendering_layout_template_id;
            this.title = eventModel.title;
            this.event_date_from = eventModel.event_date_from;
            this.event_date_to = eventModel.event_date_to;

            this.role_id = eventModel.role_id;
            this.event_req_id = eventModel.event_req_id;
        }
    }


    /// <summary>
    /// A compact event card. Here date_time is non-nullable, unlike on MagEvent, and image is raw
    /// bytes.
    /// </summary>
    public class EventView
    {
        public int id { get; set; }
        public string title { get; set; }
        public int category_id { get; set; }
        public DateTime date_time { get; set; }
        public byte[] image { get; set; }

        /// <summary>
        /// Nothing in this class derives event_month, event_day or event_date from date_time; each
        /// is set on its own.
        /// </summary>
        public string event_month { get; set; }
        public string event_day { get; set; }
        public string event_date { get; set; }
        public string event_location { get; set; }
        public int participation_status { get; set; }

        public EventView()
        {

        }
    }

}
