/*
 * Models a person's notification setting in three shapes. NotificationPreferences is the stored
 * row with a key and State, NotificationPreferencesDetail is its plain copy, and
 * NotificationPreferencesDTO keeps only id, value and is_active. The row and the detail copy all
 * ten columns to each other through their constructors, and NotificationPreferenceList wraps a
 * list of the DTOs.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MobileApp
{
    /// <summary>
    /// Row of notification_preferences: one kind of notification a person has switched on or off.
    /// </summary>
    public class NotificationPreferences : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        /// <summary>
        /// value is free text, and nothing here prevents two rows for one person from carrying the
        /// same value.
        /// </summary>
        public string value { get; set; }
        public bool is_active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int person_id { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public NotificationPreferences()
        {
        }

        /// <summary>
        /// Copies the ten columns, and State keeps its default. A null data throws
        /// NullReferenceException.
        /// </summary>
        public NotificationPreferences(NotificationPreferencesDetail data)
        {
            this.id = data.id;
            this.value = data.value;
            this.is_active = data.is_active;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.person_id = data.person_id;
        }
    }

    public class NotificationPreferencesDetail
    {
        public int id { get; set; }
        public string value { get; set; }
        public bool is_active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int person_id { get; set; }

        public NotificationPreferencesDetail()
        {
        }

        public NotificationPreferencesDetail(NotificationPreferences data)
        {
            this.id = data.id;
            this.value = data.value;
            this.is_active = data.is_active;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.person_id = data.person_id;
        }
    }

    /// <summary>
    /// A preference as the app sends and receives it.
    /// </summary>
    public class NotificationPreferencesDTO
    {
        /// <summary>
        /// The DTO has no person_id or company_id, so code turning it into a row must supply them
        /// from elsewhere.
        /// </summary>
        public int id { get; set; }
        public string value { get; set; }
        public bool is_active { get; set; }
    }

    public class NotificationPreferenceList
    {
        /// <summary>
        /// Null on a new instance until assigned, so callers must check it before iterating.
        /// </summary>
        public List<NotificationPreferencesDTO> NotificationPreferencelist { get; set; }
    }
}
