/*
 * Carries an invitation row and its detail copy, converting between them field by field in either
 * direction. The entity adds uname and role_id, which the detail form lacks. Both are marked
 * IgnoreMap, so AutoMapper leaves them alone, and a round trip through the detail form resets them
 * to null and 0.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Invitation of a person to write for the magazine; status 0 is open, 1 settled. uname and
    /// role_id are filled from the person while the invitation is made.
    /// </summary>
    public class ArticleSendInvitation : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string description { get; set; }
        public int person_id { get; set; }
        /// <summary>
        /// status is a plain int, and both conversion constructors copy it without checking it
        /// against the open and settled values.
        /// </summary>
        public int status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public string uname { get; set; }
        [IgnoreMap]
        public int role_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }

        public ArticleSendInvitation() { }

        /// <summary>
        /// Copies the ten shared fields; uname, role_id and State stay at their defaults, so
        /// callers that need them must set them after construction.
        /// </summary>
        public ArticleSendInvitation(ArticleSendInvitationDetail data)
        {
            this.id = data.id;
            this.description = data.description;
            this.person_id = data.person_id;
            this.status = data.status;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    public class ArticleSendInvitationDetail
    {
        public int id { get; set; }
        public string description { get; set; }
        public int person_id { get; set; }
        public int status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public ArticleSendInvitationDetail() { }

        /// <summary>
        /// Copies only the ten stored fields, so uname and role_id set on the entity do not reach
        /// the detail form.
        /// </summary>
        public ArticleSendInvitationDetail(ArticleSendInvitation data)
        {
            this.id = data.id;
            this.description = data.description;
            this.person_id = data.person_id;
            this.status = data.status;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}
