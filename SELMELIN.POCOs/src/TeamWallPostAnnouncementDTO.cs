/*
 * Carries wall post content for a list of teams: team_ids takes the place of the single team_id of
 * TeamWallPost. There are no post id, last-update or deletion fields, and unlike the post types it
 * does not implement IObjectWithState.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    public class TeamWallPostAnnouncementDTO
    {
        public List<int> team_ids { get; set; }
        public string post_header { get; set; }
        public string post_body { get; set; }
        public int post_source_media { get; set; }
        public string media_post_url { get; set; }
        public string media_post_id { get; set; }
        public DateTime? media_post_date { get; set; }
        public int post_rating { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int company_id { get; set; }
    }
}
