/*
 * Event participation records in two forms, a stored MagEventParticipant and a plain
 * MagEventParticipantDetail, plus MagEventParticipantDTO carrying just an event ID and a status.
 * The two full forms hold the same ten fields, and each has a constructor copying from the other,
 * so a record can move between them keeping every value. Only the stored form has State, which is
 * excluded from AutoMapper mappings. Audit dates here are non-nullable, unlike the other event
 * records.
 */
using System;
using AutoMapper;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class MagEventParticipant: IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int person_id { get; set; }
        public int mag_event_id { get; set; }
        public int status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        #region Constructors
        public MagEventParticipant() { }
        /// <summary>
        /// Copies field by field, including id, so the result refers to the same row, and State
        /// stays unset. A null model throws NullReferenceException.
        /// </summary>
        public MagEventParticipant(MagEventParticipantDetail model)
        {
            this.id = model.id;
            this.person_id = model.person_id;
            this.mag_event_id = model.mag_event_id;
            this.status = model.status;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
        }
        #endregion
        #region IObjectWithState
        [IgnoreMap]
        public State State
        {
            get;
            set;
        }
        #endregion
    }
    public class MagEventParticipantDetail
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public int mag_event_id { get; set; }
        public int status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        #region Constructors

        public MagEventParticipantDetail() { }
        /// <summary>
        /// Mirror of the stored-form constructor. State has no counterpart here, so it is dropped.
        /// </summary>
        public MagEventParticipantDetail(MagEventParticipant model)
        {
            this.id = model.id;
            this.person_id = model.person_id;
            this.mag_event_id = model.mag_event_id;
            this.status = model.status;
            this.create_date = model.create_date;
            this.create_user = model.create_user;
            this.last_update = model.last_update;
            this.last_user = model.last_user;
            this.company_id = model.company_id;
            this.is_deleted = model.is_deleted;
        }
        #endregion
    }
    public class MagEventParticipantDTO
    {
        public int event_id { get; set; }
        public int status { get; set; }
    }
}
