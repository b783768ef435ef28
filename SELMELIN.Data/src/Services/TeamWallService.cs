/*
 * Handles a team's wall: listing and paging posts, saving and deleting posts, and exporting wall
 * posts or company-wide team ratings to Excel. Writes go through the post table repo and reads go
 * through view repos. After a save, the post is read back from the view so the caller gets the
 * full display record. The company rating export is the only method that uses the CompanyManager,
 * and only the constructor taking an ApplicationDbContext creates it.
 */
using BTInfra.Data;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.Utilities.Reporting;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services
{
    public class TeamWallService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private ApplicationDbContext db { get; set; }

        private TeamWallPostRepo wallPostsRepo { get; set; }
        private TeamWallPostCommentRepo wallPostCommentsRepo { get; set; }
        private TeamWallPostViewRepo wallPostsViewRepo { get; set; }
        private TeamWallPostCommentViewRepo wallPostCommentsViewRepo { get; set; }
        private CompanyManager cmpnManager { get; set; }

        public TeamWallService(string dbConnString, string dbProvider, ApplicationDbContext dbCtx)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            wallPostsRepo = new TeamWallPostRepo(dbconnstr, dbprovider, "post_id");
            wallPostCommentsRepo = new TeamWallPostCommentRepo(dbconnstr, dbprovider, "comment_id");
            wallPostsViewRepo = new TeamWallPostViewRepo(dbconnstr, dbprovider, "post_id");
            wallPostCommentsViewRepo = new TeamWallPostCommentViewRepo(dbconnstr, dbprovider, "comment_id");
            cmpnManager = new CompanyManager(dbCtx);
        }

        /// <summary>
        /// Leaves cmpnManager unset, so ExportTeamWallResults cannot work on an instance built this
        /// way.
        /// </summary>
        public TeamWallService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            wallPostsRepo = new TeamWallPostRepo(dbconnstr, dbprovider, "post_id");
            wallPostCommentsRepo = new TeamWallPostCommentRepo(dbconnstr, dbprovider, "comment_id");
            wallPostsViewRepo = new TeamWallPostViewRepo(dbconnstr, dbprovider, "post_id");
            wallPostCommentsViewRepo = new TeamWallPostCommentViewRepo(dbconnstr, dbprovider, "comment_id");
        }

        /// <summary>
        /// Takes ready-made repositories; like the two-string constructor, it sets no
        /// CompanyManager.
        /// </summary>
        public TeamWallService(TeamWallPostRepo postsRepo, TeamWallPostCommentRepo commentsRepo, TeamWallPostViewRepo postsViewRepo, TeamWallPostCommentViewRepo commentsViewRepo)
        {
            wallPostsRepo = postsRepo;
            wallPostCommentsRepo = commentsRepo;
            wallPostsViewRepo = postsViewRepo;
            wallPostCommentsViewRepo = commentsViewRepo;
        }

        #region Public Methods

        /// <summary>
        /// offset and limit page the list, with 15 posts by default; includeDeleted goes straight
        /// to the view repo.
        /// </summary>
        public List<TeamWallPostView> GetTeamWallPosts(int teamID, int offset = 0, int limit = 15, bool includeDeleted = false)
        {
            return wallPostsViewRepo.GetTeamWallPosts(teamID, offset, limit, includeDeleted);
        }

        public List<TeamWallPostView> GetMoreTeamWallPosts(int teamID, int offset = 0, int limit = 15, int headPostID = 0, bool includeDeleted = false)
        {
            return wallPostsViewRepo.GetMoreTeamWallPosts(teamID, offset, limit, headPostID, includeDeleted);
        }

        public TeamWallPostView SubmitTeamWallPost(TeamWallPost data)
        {
            TeamWallPost post = null;

            // A positive post_id means an existing post to update; 0 or below inserts a new one.
            if (data.post_id > 0)
            {
                post = wallPostsRepo.Update(data);
            }
            else
            {
                post = wallPostsRepo.Insert(data);
            }

            // Get The Entire Post Data
            return wallPostsViewRepo.Find(post.post_id);
        }

        public bool DeleteTeamWallPost(int postID, int personID)
        {
            return wallPostsRepo.DeleteTeamWallPost(postID, personID);
        }

        public byte[] ExportTeamWallData(int teamID)
        {
            // teamID is an int, so the interpolated filter can hold only digits and a minus sign.
            List<TeamWallPostView> model = wallPostsViewRepo.GetData($"team_id={teamID}", null).ToList();

            ExcelReport<TeamWallPostView> rpt = new ExcelReport<TeamWallPostView>();
            return rpt.ExportExcel(model, "Team Wall", true);
        }

        // Export Team Wall Results for Company
        public byte[] ExportTeamWallResults(int companyID)
        {
            List<CompanyTeamWallProfileView> teamWallProfiles = cmpnManager.GetCompanyTeamProfiles(companyID);

            ExcelReport<CompanyTeamWallProfileView> rpt = new ExcelReport<CompanyTeamWallProfileView>();

            // With no profiles, the summary cells are skipped and the sheet holds only the empty
            // list export.
            if (teamWallProfiles.Count > 0)
            {
                decimal totalAvgRating = 0;
                decimal quarterlyAvgRating = 0;
                int totalValidResponses = 0;
                int validResponses = 0;

                // Sum total response result to get total average rating
                // Sum quarter response result to get total average rating
                foreach (var profile in teamWallProfiles)
                {
                    // Zero ratings are left out of the divisors and add nothing to the sums, so
                    // totals of 80, 0 and 60 give 140 / 2 = 70.
                    if (profile.average_quarter_rating != 0)
                        validResponses++;

                    if (profile.average_total_rating != 0)
                        totalValidResponses++;

                    totalAvgRating += profile.average_total_rating;
                    quarterlyAvgRating += profile.average_quarter_rating;
                }

                // Avoids dividing by zero; if every rating is 0, the average stays 0.
                if (totalValidResponses != 0)
                    totalAvgRating = totalAvgRating / totalValidResponses;

                if (validResponses != 0)
                    quarterlyAvgRating = quarterlyAvgRating / validResponses;

                // Label and value pairs are written at (0,6)/(1,6) and (0,7)/(1,7) before
                // ExportExcel is called. The "0.##" format drops trailing zeros, so 70 becomes
                // "70" and 66.666 becomes "66.67".
                rpt.WriteValueToSpecificCell("Total %", 0, 6);
                rpt.WriteValueToSpecificCell(totalAvgRating.ToString("0.##"), 1, 6);
                rpt.WriteValueToSpecificCell("Quarter %", 0, 7);
                rpt.WriteValueToSpecificCell(quarterlyAvgRating.ToString("0.##"), 1, 7);
            }

            return rpt.ExportExcel(teamWallProfiles, "Team Wall", true);
        }

        #endregion
    }
}
