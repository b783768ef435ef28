/*
 * Plain data holder for one approval stage row: a code and description, an active flag, free-text
 * comments, audit user ids and timestamps, and the owning company id.
 */
using System;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Company
{
    public class CompanyApprovalStage
    {
        public int stage_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public string comments { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
    }
}
