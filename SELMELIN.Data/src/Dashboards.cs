/*
 * Builds a user group's dashboard tiles in one language by joining sys_dashboard rows to their
 * sys_dashboard_translation rows, either as ready-made HTML strings or as a list of tile objects.
 * GetDash and GetmDash write markup directly, while GetDashboardTiles returns DashboardTile
 * objects. GetDashboardTiles also resolves custom-control tiles to page content, adds a tile for
 * each questionnaire the logged-in person has pinned, and caches the list for fifteen minutes. The
 * nested pin class reads, adds and deletes that person's pins through SQLExecute, and the two
 * EntityMap classes bind row classes to their tables. Each public query method logs any exception
 * through ErrorHandler and returns an empty result.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Microsoft.AspNet.Identity.Owin;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.objects;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Dynamic;
using System.Web;
using System.Web.Caching;

namespace SELMELIN.Data
{
    /// <summary>
    /// Holds the context passed to the constructor for GetmDash and GetDashboardTiles, while
    /// GetDash takes its context from the current request instead.
    /// </summary>
    public class Dashboards
    {
        /// <summary>
        /// GetDashboardTiles wraps this context in a using block, so a database load there disposes
        /// it; any later query through it on the same instance would meet a disposed context.
        /// </summary>
        private ApplicationDbContext db { get; set; }

        /// <summary>
        /// Stores the given context as is; GetDash never reads it.
        /// </summary>
        public Dashboards(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        /// <summary>
        /// Returns one grid list item per tile, then one hidden anchor per tile, all joined into a
        /// single HTML string; the language match ignores case because both sides are lowered.
        /// </summary>
        public string GetDash(string language, int group_id)
        {
            try
            {
                // Needs a live HTTP request with an ApplicationDbContext registered on its OWIN
                // context; without one the lookup throws, and the catch below makes the method
                // return an empty string.
                var context = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
                // The query is deferred, so Count() below sends one query to the database and
                // ToList() sends it again.
                var Dashboard = context.sys_dashboard.Where(Dash => Dash.group_id == group_id && Dash.active == 1)
                                               .Join(context.sys_dashboard_translation, Dash => Dash.dashboard_id, Dashtranslation => Dashtranslation.dashboard_id, (Dash, Dashtranslation) => new { Dash, Dashtranslation }).Where(h => h.Dashtranslation.language.ToLower() == language.ToLower())
                                               .Select(h => new
                                               {
                                                   h.Dash.dashboard_id,
                                                   h.Dash.row,
                                                   h.Dash.column,
                                                   h.Dash.top,
                                                   h.Dash.left,
                                                   h.Dash.width,
                                                   h.Dash.height,
                                                   h.Dashtranslation.title,
                                                   h.Dashtranslation.tabtitle,
                                                   h.Dashtranslation.image,
                                                   h.Dashtranslation.subtitle,
                                                   h.Dashtranslation.link,
                                                   h.Dash.background,
                                                   h.Dashtranslation.custom_layout,
                                                   h.Dashtranslation.custom_control
                                               });
                // dash collects the list items and title collects the hidden anchors; title is
                // appended only after the loop, so every anchor comes after every list item.
                string dash = "";
                string title = "";
                // With no matching rows, the method returns just two line breaks, one added below
                // and one at the return.
                if (Dashboard.Count() > 0)
                {

                    var dashboardarr = Dashboard.ToList();

                    for (int i = 0; i <= dashboardarr.Count() - 1; i++)
                    {
                        // Each grid cell is 150 px with a 20 px gutter, so width 2 gives 2*150 +
                        // 20*1 = 320 px, and height 1 gives 150 + 0 - 20 = 130 px.
                        int mywidth = (dashboardarr[i].width * 150) + (20 * (dashboardarr[i].width - 1));
                        int myheight = (dashboardarr[i].height * 150) + (20 * (dashboardarr[i].height - 1)) - 20;
                        // Offsets come from row and column, not from the stored top and left: row
                        // 1 gives 10 px, row 3 gives 20*2 + 150*2 + 10 = 350 px.
                        int mytop = (20 * (dashboardarr[i].row - 1)) + (150 * (dashboardarr[i].row - 1)) + 10;
                        int myleft = (20 * (dashboardarr[i].column - 1)) + (150 * (dashboardarr[i].column - 1)) + 10;

                        title = title + "<a ";
                        // data-widget holds the same dashboard_id used in the list item id
                        // widgcont-{id} and the inner anchor id widget-{id}, which ties the three
                        // elements together.
                        title = title + " data-widget=" + '"' + dashboardarr[i].dashboard_id + '"' + " ";
                        title = title + " class=" + '"' + "dashvideo" + '"' + " ";

                        title = title + " Style = ";
                        title = title + '"';
                        title = title + " margin-top: " + mytop + "px; ";
                        title = title + " margin-left: " + myleft + "px;";
                        title = title + " width:  " + mywidth + "px; ";
                        title = title + " height:  " + myheight + "px; ";
                        // ToString() on a null background, link, layout, title, image or subtitle
                        // throws, and the catch then discards the whole result rather than just
                        // that tile.
                        if (dashboardarr[i].background.ToString().Trim().Length > 0)
                        { title = title + " background: " + dashboardarr[i].background + ";"; }
                        // Hidden anchors start with display none; the widths and offsets above are
                        // written into them anyway.
                        title = title + "display: none;" + '"' + " >";

                        title = title + "<div class=" + '"' + "blocktitle" + '"' + ">&nbsp;" + "</div>";
                        title = title + "<div class=" + '"' + "blockDesc" + '"' + ">&nbsp;" + "</div>";


                        title = title + "</a>";
                        title = title + "\r\n";

                        // The data-row, data-col, data-sizex and data-sizey attributes carry the
                        // tile's grid position and size in cells, not in pixels.
                        dash += "<li class=" + '"' + "dashblock" + '"';
                        dash += "  id=" + '"' + "widgcont-" + dashboardarr[i].dashboard_id + '"';
                        dash += " data-row=" + '"' + dashboardarr[i].row + '"';
                        dash += " data-col=" + '"' + dashboardarr[i].column + '"';
                        dash += " data-sizex=" + '"' + dashboardarr[i].width + '"';
                        dash += " data-sizey=" + '"' + dashboardarr[i].height + '"';
                        dash += "  >";
                        dash += "<div class=" + '"' + "blocktitle" + '"' + " style=" + '"' + "cursor:move; display:block;" + '"' + ">" + dashboardarr[i].title + "</div>";
                        dash += "<a id=" + '"' + "widget-" + dashboardarr[i].dashboard_id + '"';

                        dash += " class=" + '"' + "dashlink" + '"';

                        // Tiles with a blank link get no click handler; otherwise addnewTab gets
                        // the title, the link with every slash and backslash removed, and the raw
                        // link, so "Reports/List" yields "ReportsList".
                        if (dashboardarr[i].link.ToString().Trim().Length > 0)
                        { dash += " onclick=" + '"' + "addnewTab('" + dashboardarr[i].title + "','" + dashboardarr[i].link.Replace("/", "").Replace("\\", "") + "','" + dashboardarr[i].link + "'); " + '"'; }

                        dash += " Style = ";
                        dash += '"';
                        dash += " width:  " + mywidth + "px; ";
                        dash += " height:  " + myheight + "px; ";
                        // The inner anchor is pinned at left 0 inside its list item, because the
                        // item's grid attributes carry the position.
                        dash += " left:  0px; ";
                        if (dashboardarr[i].background.ToString().Trim().Length > 0)
                        { dash += " background: " + dashboardarr[i].background + ";"; }
                        dash += '"' + " >";
                        // Image and subtitle are written only for tiles with a blank custom_layout
                        // and a custom_control of zero or below; other tiles get an empty anchor.
                        if (dashboardarr[i].custom_layout.ToString().Trim().Length <= 0 && dashboardarr[i].custom_control <= 0)
                        {
                            // An image needs a non-blank title as well, and the leading slash
                            // makes its path relative to the site root.
                            if (dashboardarr[i].title.ToString().Trim().Length > 0 && dashboardarr[i].image.ToString().Trim().Length > 0)
                            { dash += " <img src=" + '"' + "/" + dashboardarr[i].image + '"' + " />"; }

                            if (dashboardarr[i].subtitle.ToString().Trim().Length > 0)
                            { dash += "<div class=" + '"' + "blockDesc" + '"' + ">" + dashboardarr[i].subtitle + "</div>"; }
                        }
                        dash += "</a></li>";
                        dash += "\r\n";
                    }
                }
                dash += title;
                dash += "\r\n";
                return dash + "\r\n";
            }
            catch (Exception Ex)
            {
                // The language is passed as the detail text of the log entry.
                ErrorHandler.ErrorLog(Ex.Message, "Data:Dashboards:UnValidated", language);
                return "";
            }
        }



        /// <summary>
        /// Returns one anchor per tile in a flat list, using the stored top, left, width and height
        /// pixel values as they are, instead of computing them from the grid the way GetDash does.
        /// </summary>
        public string GetmDash(string language, int group_id)
        {
            try
            {
                // Uses the injected context rather than the request's OWIN context.
                var Dashboard = db.sys_dashboard.Where(Dash => Dash.group_id == group_id && Dash.active == 1)
                                               .Join(db.sys_dashboard_translation, Dash => Dash.dashboard_id, Dashtranslation => Dashtranslation.dashboard_id, (Dash, Dashtranslation) => new { Dash, Dashtranslation }).Where(h => h.Dashtranslation.language.ToLower() == language.ToLower())
                                               .Select(h => new
                                               {
                                                   h.Dash.top,
                                                   h.Dash.left,
                                                   h.Dash.width,
                                                   h.Dash.height,
                                                   h.Dashtranslation.title,
                                                   h.Dashtranslation.tabtitle,
                                                   h.Dashtranslation.image,
                                                   h.Dashtranslation.subtitle,
                                                   h.Dashtranslation.link,
                                                   h.Dash.background,
                                                   h.Dashtranslation.custom_layout,
                                                   h.Dashtranslation.custom_control
                                               });
                string title = "";
                // As in GetDash, Count() and ToList() each run the query.
                if (Dashboard.Count() > 0)
                {

                    var dashboardarr = Dashboard.ToList();
                    for (int i = 0; i <= dashboardarr.Count() - 1; i++)
                    {
                        // target='_top' and the onclick that sets window.location make a click
                        // replace the whole page, not open a tab.
                        title += "<a target='_top' ";

                        title += " class=" + '"' + "dashblock" + '"' + " ";

                        if (dashboardarr[i].link.ToString().Trim().Length > 0)
                        { title += " href='#' onclick='window.location=" + '"' + dashboardarr[i].link + '"' + ";' "; }

                        title += " Style = ";
                        title += '"';
                        // Stored top and left become the margins directly, so a row with top 180
                        // is placed 180 px down.
                        title += " margin-top: " + dashboardarr[i].top + "px; ";
                        title += " margin-left: " + dashboardarr[i].left + "px;";
                        title += " width:  " + dashboardarr[i].width + "px; ";
                        title += " height:  " + dashboardarr[i].height + "px; ";
                        if (dashboardarr[i].background.ToString().Trim().Length > 0)
                        { title += " background: " + dashboardarr[i].background + ";"; }
                        title += "display: none;" + '"' + " > ";

                        // Title, image and subtitle are all inside this condition, so tiles with a
                        // custom layout or a positive custom_control get an empty anchor. Unlike
                        // GetDash, the image needs no title and its path gets no leading slash.
                        if (dashboardarr[i].custom_layout.ToString().Trim().Length <= 0 && dashboardarr[i].custom_control <= 0)
                        {
                            if (dashboardarr[i].title.ToString().Trim().Length > 0)
                            { title += "<div class=" + '"' + "blocktitle" + '"' + ">" + dashboardarr[i].title + "</div>"; }

                        if (dashboardarr[i].image.ToString().Trim().Length > 0)
                        {title += " <img src=" + '"' + dashboardarr[i].image + '"' + " />";}

                        if (dashboardarr[i].subtitle.ToString().Trim().Length > 0)
                        { title += "<div class=" + '"' + "blockDesc" + '"' + ">" + dashboardarr[i].subtitle + "</div>";}

                    }
                        // Every tile gets its closing tag and line break, whatever content was
                        // written.
                        title += "</a>";

                        title += "\r\n";

                    }
                }
                // An empty string means either no matching tiles or a caught exception.
                return title;
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:Dashboards:UnValidated", language);
                return "";
            }
        }

        /// <summary>
        /// Returns the group's active tiles for one company and language, plus the current person's
        /// pinned questionnaires as extra tiles, reusing a cached list when one exists.
        /// </summary>
        public List<DashboardTile> GetDashboardTiles(string language, int group_id, int companyID)
        {
            try
            {
                //The tiles depend on the company, group, language and the pinned questionnaires of the logged-in user.
                string cacheKey = "GetDashboardTiles" + companyID + "|" + group_id + "|" + (language ?? "").ToLower() + "|" + CurrentProfile.LoginUser.person_id;

                //Try to retrieve the dashboards from the cache
                try
                {
                    // A failed cache read is only logged, and the method goes on to the database;
                    // the as cast yields null if a different type was stored under the key.
                    if(HttpRuntime.Cache[cacheKey] != null)
                    { return HttpRuntime.Cache[cacheKey] as List<DashboardTile>; }
                }
                catch(Exception Ex)
                {
                    ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Dashboards::GetDashboardTiles", "Failed to retrieve cached dashboard tiles.");
                }
                
                //Retrieve the dashboards from the database if they aren't in the cache.
                List<DashboardTile> dashforReturn;
                // Filled by GetPinnedQuestionnaireTiles below.
                List<Questionnaire> qDashboards;
                
                //Retrieve the custom dashboard tiles.
                using(db)
                {
                    // Unlike the HTML methods, this query also filters on company_id. ToList runs
                    // it before the using block disposes the context.
                    dashforReturn = db.sys_dashboard.Where(Dash => Dash.group_id == group_id && Dash.active == 1 && Dash.company_id == companyID)
                        .Join(db.sys_dashboard_translation, Dash => Dash.dashboard_id, Dashtranslation => Dashtranslation.dashboard_id, (Dash, Dashtranslation) => new { Dash, Dashtranslation }).Where(h => h.Dashtranslation.language.ToLower() == language.ToLower())
                        .Select(h => new DashboardTile {
                            dashboard_id = h.Dash.dashboard_id,
                            row = h.Dash.row,
                            column = h.Dash.column,
                            top = h.Dash.top,
                            left = h.Dash.left,
                            width = h.Dash.width,
                            height = h.Dash.height,
                            title = h.Dashtranslation.title,
                            tabtitle = h.Dashtranslation.tabtitle,
                            image = h.Dashtranslation.image,
                            subtitle = h.Dashtranslation.subtitle,
                            link = h.Dashtranslation.link,
                            background = h.Dash.background,
                            custom_layout = h.Dashtranslation.custom_layout,
                            custom_control = h.Dashtranslation.custom_control
                        }).ToList();

                    //Retrieve the custom pages from the database.
                    web_page_type control_type = db.web_page_type.Where(t => t.type == 20).FirstOrDefault();
                    // Loads every web_page of the page type whose type is 20. For each tile with
                    // custom_control 1, custom_layout holds a page_id as text and is replaced by
                    // that page's page value, so "42" becomes the content of page 42. Non-numeric
                    // text or a missing page throws, and the outer catch then returns an empty
                    // list.
                    List<web_page> custom_pages = db.web_page.Where(p => p.page_type_id == control_type.id).ToList();

                    //Format the custom controls.
                    foreach (DashboardTile item in dashforReturn.FindAll(t => t.custom_control == 1))
                    { item.custom_layout = custom_pages.FirstOrDefault(c => c.page_id == int.Parse(item.custom_layout)).page; }
                }
                
                //Retrieve the questionnaires
                using (new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The pinned questionnaires are read for CurrentProfile.LoginUser, the same
                    // person whose id forms part of the cache key.
                    qDashboards = QuestionnairePinnedDashboardTile.GetPinnedQuestionnaireTiles();
                }

                //Turn the questionnaires into dashboard tiles
                foreach (Questionnaire q in qDashboards)
                {
                    // Each pin becomes a fixed 1x1 tile at top 180 and left 10. With language "en"
                    // and id 7, the link is
                    // "en/Questionnaires/SearchQuestionnaireAnswers/?id=7&questionnaire_id=7".
                    dashforReturn.Add(new DashboardTile
                    {
                        title = q.title,
                        link = language + "/Questionnaires/SearchQuestionnaireAnswers/?id=" + q.questionnaire_id + "&questionnaire_id=" + q.questionnaire_id,
                        image = @"Images\layout\answers.png",
                        width = 1,
                        height = 1,
                        top = 180,
                        left = 10,
                        background = "none repeat #668000",
                        active = 1,
                        column = 0,
                        row = 0,
                        subtitle = "<p>See questionnaire answers</p>",
                        custom_control = 100
                    }
                    );
                }

                //Save the content to the cache.
                HttpRuntime.Cache.Insert(cacheKey, dashforReturn, null, DateTime.UtcNow.AddMinutes(15), System.Web.Caching.Cache.NoSlidingExpiration);

                // The returned list is the same instance stored in HttpRuntime.Cache, so a caller
                // that changes it changes what later calls get until the fifteen-minute absolute
                // expiry; nothing in this class removes the entry when pins change.
                return dashforReturn;
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:Dashboards:UnValidated", language);
                // Any failure, including a missing login user while building the cache key, yields
                // an empty list rather than an exception.
                return new List<DashboardTile>();
            }
        }

        /// <summary>
        /// Holds the tile columns as public fields, plus group_id, description and order_by, which
        /// the query results above do not include.
        /// </summary>
        public class DashboardTileCustom
        {
            public int dashboard_id;
            public int group_id;
            public int width;
            public int height;
            public int top;
            public int left;
            public string background;
            public string description;
            public int active;
            public int order_by;
            public int row;
            public int column;
            public string title;
            public string tabtitle;
            public string image;
            public string subtitle;
            public string link;
            public string custom_layout;
            public int custom_control;
        }

        /// <summary>
        /// Shape of a questionnaire_pinned_dashboard_tiles row, with static helpers that always act
        /// for the currently logged-in person.
        /// </summary>
        public class QuestionnairePinnedDashboardTile
        {
            /// <summary>
            /// Marked as the key and read-only in the map below, so the value is not set by
            /// AddQuestionnaireDashboardTile.
            /// </summary>
            public int id { get; set; }
            public int questionnaire_id { get; set; }
            public int person_id { get; set; }
            public bool is_pinned { get; set; }

            /// <summary>
            /// Returns the full questionnaire rows joined to the current person's pins with
            /// is_pinned true; a questionnaire pinned twice comes back twice and so yields two
            /// tiles.
            /// </summary>
            public static List<Questionnaire> GetPinnedQuestionnaireTiles()
            {
                List<Questionnaire> questionnaires = null;
                
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    questionnaires = sql.Query<Questionnaire>("select questionnaire.* from questionnaire join questionnaire_pinned_dashboard_tiles on questionnaire_pinned_dashboard_tiles.questionnaire_id = questionnaire.questionnaire_id where person_id = " + CurrentProfile.LoginUser.person_id + " and is_pinned = true");
                }

                return questionnaires;
            }
            
            /// <summary>
            /// Inserts a new pin for the current person with no check for an existing one, so
            /// pinning the same questionnaire again adds a second row.
            /// </summary>
            public static void AddQuestionnaireDashboardTile(int questionnaire_id)
            {
                QuestionnairePinnedDashboardTile newTile = new QuestionnairePinnedDashboardTile { questionnaire_id = questionnaire_id, person_id = CurrentProfile.LoginUser.person_id, is_pinned = true };

                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    newTile = sql.Insert<QuestionnairePinnedDashboardTile>(newTile);
                }
            }

            /// <summary>
            /// Deletes every pin row for the current person and questionnaire, duplicates included,
            /// instead of setting is_pinned to false; a questionnaire that is not pinned deletes
            /// nothing.
            /// </summary>
            public static void RemoveQuestionnaireDashboardTile(int questionnaire_id)
            {
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sql.NonQuery("delete from questionnaire_pinned_dashboard_tiles where person_id = " + CurrentProfile.LoginUser.person_id + " and questionnaire_id = " + questionnaire_id);
                }
            }
        }

        /// <summary>
        /// Binds QuestionnairePinnedDashboardTile to the questionnaire_pinned_dashboard_tiles
        /// table, with id as the read-only key and the three other properties listed explicitly
        /// before AutoMap.
        /// </summary>
        public class QuestionnairePinnedDashboardTileMap : EntityMap<QuestionnairePinnedDashboardTile>
        {
            public QuestionnairePinnedDashboardTileMap()
            {
                EntityName = "questionnaire_pinned_dashboard_tiles";

                Map(f => f.id).Key().ReadOnly();
                Map(f => f.questionnaire_id);
                Map(f => f.person_id);
                Map(f => f.is_pinned);

                AutoMap();
            }
        }

        /// <summary>
        /// Shape of a dashboard_pinned_items row, which records a person's pinned item for a
        /// company with its link, dates and deleted flag.
        /// </summary>
        public class DashboardPinnedItems
        {
            public int dashboard_id { get; set; }
            public int person_id { get; set; }
            public int company_id { get; set; }
            public int tile_id { get; set; }
            public int entity_id { get; set; }
            public string link { get; set; }
            public string image_source { get; set; }
            public bool is_deleted { get; set; }
            public DateTime start_date { get; set; }
            public DateTime end_date { get; set; }
            public string comments { get; set; }
            public string name { get; set; }
            public int reference_id {get; set; }
        }

        /// <summary>
        /// Binds DashboardPinnedItems to dashboard_pinned_items with dashboard_id as the read-only
        /// key; image_source is the one property not listed explicitly before AutoMap.
        /// </summary>
        public class DashboardPinnedItemsMap : EntityMap<DashboardPinnedItems>
        {
            public DashboardPinnedItemsMap()
            {
                EntityName = "dashboard_pinned_items";

                Map(f => f.dashboard_id).Key().ReadOnly();
                Map(f => f.company_id);
                Map(f => f.person_id);
                Map(f => f.tile_id);
                Map(f => f.entity_id);
                Map(f => f.name);
                Map(f => f.comments);
                Map(f => f.end_date);
                Map(f => f.start_date);
                Map(f => f.is_deleted);
                Map(f => f.reference_id);
                Map(f => f.link);

                AutoMap();
            }
        }
    }
}
