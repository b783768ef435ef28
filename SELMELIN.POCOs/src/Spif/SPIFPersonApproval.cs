using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// SPIF Person Approval POCO/DTO 
    /// </summary>
    /// <remarks>
    /// Created on May 23 2017 02:45:00 PM
    /// </remarks>
    public class SPIFPersonApproval
    {
        /// <summary>
        /// Gets or sets Record Id.
        /// </summary>
        [PrimaryKey]
        public int record_id { get; set; }
        /// <summary>
        /// Gets or sets Approval Guid.
        /// </summary>
        public string approval_guid { get; set; }
        /// <summary>
        /// Gets or sets Spif Id.
        /// </summary>
        public int spif_id { get; set; }
        /// <summary>
        /// Gets or sets Approval Chart Id.
        /// </summary>
        public int approval_chart_id { get; set; }
        /// <summary>
        /// Gets or sets Node Id.
        /// </summary>
        public int node_id { get; set; }
        /// <summary>
        /// Gets or sets Person Id.
        /// </summary>
        public int person_id { get; set; }
        /// <summary>
        /// Gets or sets Status.
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// Gets or sets Approver Comments.
        /// </summary>
        public string approver_comments { get; set; }
        /// <summary>
        /// Gets or sets Create Date.
        /// </summary>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Gets or sets Last Update.
        /// </summary>
        public DateTime last_update { get; set; }
        /// <summary>
        /// Gets or sets Company Id.
        /// </summary>
        public int company_id { get; set; }
    }

    /// <summary>
    /// SPIF Person Approval Mapper 
    /// </summary>
    /// <remarks>
    /// Created on May 23 2017 02:45:00 PM
    /// </remarks>
    public class SPIFPersonApprovalMap : EntityMap<SPIFPersonApproval>
    {
        public SPIFPersonApprovalMap()
        {
            // One row per person and approval chart node for a SPIF; approval_guid groups the rows
            // of one approval round as a string.
            EntityName = "spif_person_approval";

            // record_id is read-only, so it is set by the database on insert.
            Map(f => f.record_id).Column("record_id").Key().ReadOnly();
            Map(f => f.spif_id).Column("spif_id");
            Map(f => f.approval_chart_id).Column("approval_chart_id");
            Map(f => f.approval_guid).Column("approval_guid");
            Map(f => f.node_id).Column("node_id");
            Map(f => f.person_id).Column("person_id");
            // status is a plain int; its meaning comes from the code that reads and writes it.
            Map(f => f.status).Column("status");
            // approver_comments may be null when the approver left no comment.
            Map(f => f.approver_comments).Column("approver_comments");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");
            // This table has no create_user or last_user columns, unlike the other SPIF tables.
            Map(f => f.company_id).Column("company_id");

            AutoMap();
        }
    }
}
