/*
 * Performs the administrative reads and writes for one company: job titles, user groups, the title
 * chart, approval charts, title and group membership, quote request rules, positions, licences,
 * login and user-log reports, and bridge exclusions. Two data paths sit side by side. Entity
 * Framework work goes through the shared context and is committed by SaveChanges. Approval charts,
 * reports and exclusions use SQLExecute, which opens its own connection for each call. Almost
 * every public method catches its own exceptions, logs them through ErrorHandler, and returns
 * null, false, 0 or -1 instead of throwing, so callers must check the result. The chart title tree
 * is the exception: updateNodes rethrows so that UpdateChartTitles can abandon its transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using Binarytree.Data;
using SELMELIN.POCOs;
using System.Linq.Dynamic;
using SELMELIN.POCOs.Profile;
using SELMELIN.Data.Data_Helpers;
using System.Data.SqlClient;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs.Company;
using Dapper;
using SELMELIN.Utilities.Reporting;
using FilterNode = Binarytree.Data.Extenders.FilterNode;
using SortNode = Binarytree.Data.Extenders.SortNode;

namespace SELMELIN.Data {
  /// <summary>
  /// Most methods scope rows to a company, taken either from the LoginInfo argument or from the
  /// ambient CurrentProfile.LoginUser; the ID getters and getgroupPeopleById filter by id alone.
  /// </summary>
  public class AdmininistrationManager {

    /// <summary>
    /// Every Entity Framework method here tracks entities in this one context, so any SaveChanges
    /// call commits all changes pending in it, not only the ones made by the current method.
    /// </summary>
    private ApplicationDbContext db { get; set; }
    private CompanyManager companyMng { get; set; }

    /// <summary>
    /// The caller supplies the context and controls its lifetime; the same context is handed to
    /// CompanyManager so both managers see the same tracked state.
    /// </summary>
    public AdmininistrationManager(ApplicationDbContext dbCtx) {
      db = dbCtx;
      companyMng = new CompanyManager(db);
    }


    #region COMPANY TITLES


    /// <summary>
    /// A title_id of 0 marks a new title and routes it to addTitle; any other value is treated as
    /// an existing row and routed to updateTitle.
    /// </summary>
    public company_titles AddUpdateTitle(company_titles title, LoginInfo LoginUser) {
      try {
        // The company is always overwritten from the login, whatever company_id the caller sent,
        // so the add path inserts under the logged-in company and the update path looks the row up
        // under it.
        title.company_id = LoginUser.company;

        if (title.title_id == 0) {
          title = addTitle(title, LoginUser);
        }
        else {
          title = updateTitle(title, LoginUser);
        }

        return title;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdateTitle", LoginUser.username);
        return null;
      }
    }

    /// <summary>
    /// Each element goes through AddUpdateTitle, which catches its own errors, so a failed item
    /// shows up as null at the same position in the returned list rather than stopping the loop.
    /// </summary>
    public List<company_titles> AddUpdateTitles(List<company_titles> title, LoginInfo LoginUser) {

      try {
        List<company_titles> retList = new List<company_titles>();
        foreach (company_titles t in title) {
          company_titles returnT = AddUpdateTitle(t, LoginUser);
          retList.Add(returnT);
        }
        return retList;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdateTitle", LoginUser.username);
        return null;
      }
    }




    /// <summary>
    /// Copies only code, description, active and comments from the incoming object onto the stored
    /// row, plus audit fields; other columns keep their stored values.
    /// </summary>
    public company_titles updateTitle(company_titles title, LoginInfo LoginUser) {
      try {
        company_titles tittle = db.company_titles
          .Where(o => o.title_id == title.title_id && o.company_id == LoginUser.company)
          .FirstOrDefault();
        // When no row matches the id within the login's company, tittle is null, this assignment
        // throws, and the catch returns null.
        tittle.code = title.code;
        tittle.description = title.description;
        tittle.active = title.active;
        tittle.comments = title.comments;

        // The timestamp is stored as text built from the server's current culture, short date plus
        // short time, so its format changes with the culture settings.
        tittle.last_update = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

        tittle.last_user = LoginUser.username;


        db.SaveChanges();
        return tittle;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:updateTitle", LoginUser.username);
        return null;
      }

    }



    /// <summary>
    /// Inserts the caller's object as given, stamping both create and last-update fields with the
    /// same culture-formatted time and user; the returned object carries whatever key the database
    /// assigned on SaveChanges.
    /// </summary>
    public company_titles addTitle(company_titles title, LoginInfo LoginUser) {
      try {

        title.last_update = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
        title.last_user = LoginUser.username;
        title.create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
        title.create_user = LoginUser.username;

        db.company_titles.Add(title);
        db.SaveChanges();
        return title;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:addTitle", LoginUser.username);
        return null;
      }
    }



    /// <summary>
    /// Returns -1 when the title is still placed in the company's title chart, 1 when it was
    /// deleted or did not exist, and 0 when an exception was logged.
    /// </summary>
    public int DeleteTitle(company_titles title, LoginInfo LoginUser) {
      try {
        company_titles TitleToDelete = db.company_titles
          .Where(o => o.title_id == title.title_id && o.company_id == LoginUser.company)
          .FirstOrDefault();
        company_titles_chart charttitle = null;

        // The chart lookup needs a found title; without one charttitle stays null and the method
        // falls through to return 1 without deleting anything.
        if (TitleToDelete != null) {
          charttitle = db.company_titles_chart.Where(c => c.title_id == TitleToDelete.title_id).FirstOrDefault();
        }

        // A title still used in the chart is refused outright, so the chart row must be removed
        // first, for example through UpdateChartTitles.
        if (charttitle != null) {
          return -1;
        }
        else {
          if (TitleToDelete != null) {
            db.company_titles.Remove(TitleToDelete);

            // Person links to the title are removed along with it, and all removals go out in the
            // single SaveChanges below, so either all persist or none do.
            List<company_titles_people> peoptodlete = db.company_titles_people.Where(p => p.title_id == TitleToDelete.title_id).ToList();
            for (int i = 0; i < peoptodlete.Count(); i++) {
              db.company_titles_people.Remove(peoptodlete[i]);
            }

            db.SaveChanges();

          }

          return 1;

        }



      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:deleteTitle", LoginUser.username);
        return 0;
      }
    }


    /// <summary>
    /// Looks up by id alone, with no company filter, and returns null both when nothing matches and
    /// when an error was logged.
    /// </summary>
    public company_titles getTitleByID(int ID) {
      try {
        company_titles title;

        title = db.company_titles
          .Where(o => o.title_id == ID)
          .FirstOrDefault();


        return title;
      }
      catch (Exception e) {
        ErrorHandler.ErrorLog(e.Message, "Data:AdmininistrationManager:getTitleByID", ID.ToString());
        return null;
      }
    }

    #endregion

    #region USER GROUPS


    /// <summary>
    /// Same add-or-update split as AddUpdateTitle: group_id 0 inserts and anything else updates,
    /// with the company forced to the login's company.
    /// </summary>
    public company_groups AddUpdateUserGroup(company_groups Group, LoginInfo LoginUser) {
      try {
        Group.company_id = LoginUser.company;

        if (Group.group_id == 0) {
          Group = addUserGroup(Group, LoginUser);
        }
        else {
          Group = updateUserGroup(Group, LoginUser);
        }

        return Group;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdateUserGroup", LoginUser.username);
        return null;
      }
    }

    /// <summary>
    /// A failed group comes back as null at its position in the list, because AddUpdateUserGroup
    /// absorbs its own exceptions.
    /// </summary>
    public List<company_groups> AddUpdateUserGroups(List<company_groups> Group, LoginInfo LoginUser) {

      try {
        List<company_groups> retList = new List<company_groups>();
        foreach (company_groups g in Group) {
          company_groups returnG = AddUpdateUserGroup(g, LoginUser);
          retList.Add(returnG);
        }
        return retList;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdateUserGroups", LoginUser.username);
        return null;
      }
    }




    /// <summary>
    /// Only code, description, active and comments are copied onto the stored group; a group not
    /// found under the login's company makes the first assignment throw, and the catch returns
    /// null.
    /// </summary>
    public company_groups updateUserGroup(company_groups Group, LoginInfo LoginUser) {
      try {
        company_groups gr = db.company_groups
          .Where(o => o.group_id == Group.group_id && o.company_id == LoginUser.company)
          .FirstOrDefault();
        gr.code = Group.code;
        gr.description = Group.description;
        gr.active = Group.active;
        gr.comments = Group.comments;

        gr.last_update = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

        gr.last_user = LoginUser.username;


        db.SaveChanges();
        return gr;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:updateUserGroup", LoginUser.username);
        return null;
      }

    }



    /// <summary>
    /// Create and last-update fields receive the same culture-formatted timestamp and the login's
    /// username before the insert.
    /// </summary>
    public company_groups addUserGroup(company_groups Group, LoginInfo LoginUser) {
      try {

        Group.last_update = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
        Group.last_user = LoginUser.username;
        Group.create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
        Group.create_user = LoginUser.username;

        db.company_groups.Add(Group);
        db.SaveChanges();
        return Group;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:addUserGroup", LoginUser.username);
        return null;
      }
    }



    /// <summary>
    /// Only the group row itself is removed; company_groups_people links are not touched here.
    /// </summary>
    public bool DeleteUserGroup(company_groups Group, LoginInfo LoginUser) {
      try {
        company_groups GroupToDelete = db.company_groups
          .Where(o => o.group_id == Group.group_id && o.company_id == LoginUser.company)
          .FirstOrDefault();

        if (GroupToDelete != null) {
          db.company_groups.Remove(GroupToDelete);

          db.SaveChanges();

        }

        // A group that was not found under the login's company still yields true, so true means
        // "not present afterwards" rather than "deleted now".
        return true;

      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:DeleteUserGroup", LoginUser.username);
        return false;
      }
    }

    /// <summary>
    /// Filters by group id alone, with no company check.
    /// </summary>
    public company_groups getUserGroupByID(int ID) {
      try {
        company_groups gr;

        gr = db.company_groups
          .Where(o => o.group_id == ID)
          .FirstOrDefault();


        return gr;
      }
      catch (Exception e) {
        ErrorHandler.ErrorLog(e.Message, "Data:AdmininistrationManager:getUserGroupsByID", ID.ToString());
        return null;
      }
    }

    #endregion

    #region chart titles

    /// <summary>
    /// Builds the company's title chart as a tree under a synthetic top node with id 0, labelled
    /// with the company description; chart rows whose parent_id is 0 become its direct children.
    /// </summary>
    public ChartTitlesNode CompanyChartTitles(string query, LoginInfo LoginUser, PagingQuery Paging) {
      int CompanyID = LoginUser.company;
      try {

        // The join drops chart rows whose title no longer exists in company_titles, and each
        // node's id is the title_id, so parent_id values refer to title ids.
        List<ChartTitlesNode> titleze = (from o in db.company_titles_chart
                                         join t in db.company_titles
                                         on o.title_id equals t.title_id
                                         where o.company_id == CompanyID
                                         select new ChartTitlesNode() {
                                           code = t.code,
                                           title = t.description,
                                           active = t.active,
                                           parent = o.parent_id,
                                           id = o.title_id,
                                           canoveride = o.canoveride,
                                           max_day = o.max_day,
                                           max_month = o.max_month,
                                           max_year = o.max_year,
                                           mustapproved = o.mustapproved,
                                           cantransactover = o.cantransactover

                                         }).ToList();


        // ToList never returns null, so the synthetic top node is always built; with no chart rows
        // it comes back with no children.
        ChartTitlesNode TopNode = new ChartTitlesNode();
        if (titleze != null) {
          TopNode.id = 0;
          TopNode.parent = 0;
          TopNode.code = "";
          TopNode.title = LoginUser.companydescription;
          TopNode.active = true;

          // GetNodes fills children on the node objects inside titleze itself, so the returned
          // tree shares those objects with the flat list.
          TopNode = GetNodes(TopNode, titleze);
        }

        return TopNode;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:CompanyChartTitles", CompanyID.ToString());
        return null;
      }
    }


    /// <summary>
    /// Recursive depth-first build: for each entry whose parent equals ParentNode.id, the entry is
    /// expanded first and then attached. For example, rows (id 5, parent 0) and (id 7, parent 5)
    /// give top → 5 → 7. The data must not contain a parent cycle, because there is no visited set
    /// and such a cycle would recurse without end.
    /// </summary>
    public ChartTitlesNode GetNodes(ChartTitlesNode ParentNode, List<ChartTitlesNode> Query) {
      try {
        foreach (ChartTitlesNode T in Query) {
          // Scanning the whole list at every level makes the build quadratic in the number of
          // chart rows.
          if (T.parent == ParentNode.id) {

            ChartTitlesNode Node = new ChartTitlesNode();
            // The node that gets attached is the entry from Query itself, expanded in place, not
            // the freshly constructed object.
            Node = GetNodes(T, Query);

            ParentNode.children.Add(Node);

          }
        }
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:GetNodes", ParentNode.id.ToString());
        ParentNode = null;
      }
      return ParentNode;
    }



    /// <summary>
    /// Walks the tree depth-first and writes each child of ParentNode to company_titles_chart,
    /// inserting when no row exists for that title in the company and updating otherwise;
    /// ParentNode itself is never written, so the synthetic top node produces no row.
    /// </summary>
    public void updateNodes(ChartTitlesNode ParentNode, LoginInfo LoginUser) {

      try {
        foreach (ChartTitlesNode item in ParentNode.children) {

          // Rows are matched by company and title_id, so each title can appear at most once in a
          // company's chart.
          company_titles_chart chartTitle = db.company_titles_chart.Where(o => o.company_id == LoginUser.company && o.title_id == item.id).FirstOrDefault();

          if (chartTitle == null) {
            AddChartTitle(item, LoginUser);
          }
          else {

            chartTitle.max_day = item.max_day;
            chartTitle.max_month = item.max_month;
            chartTitle.max_year = item.max_year;
            chartTitle.parent_id = item.parent;
            chartTitle.canoveride = item.canoveride;
            chartTitle.cantransactover = item.cantransactover;
            chartTitle.mustapproved = item.mustapproved;
            chartTitle.last_update = DateTime.Now.ToShortDateString();
            chartTitle.last_user = LoginUser.username;
            // chart_id is reset to 0 on every update, the same value that AddChartTitle writes for
            // new rows.
            chartTitle.chart_id = 0;
          }

          // Saving after each node keeps every parent row persisted before its children are
          // processed.
          db.SaveChanges();

          if (item.children.Count() > 0) {
            updateNodes(item, LoginUser);
          }
        }

      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:updateNodes", ParentNode.id.ToString());
        // Rethrowing, unlike the rest of the class, lets UpdateChartTitles skip its Commit so the
        // transaction is rolled back when the context transaction is disposed.
        throw;
      }

    }




    /// <summary>
    /// Writes one chart row from a tree node, using the node's id as title_id and its parent as
    /// parent_id; the last_update stamp holds the date only, with no time.
    /// </summary>
    public bool AddChartTitle(ChartTitlesNode node, LoginInfo LoginUser) {
      try {
        company_titles_chart chart = new company_titles_chart();
        chart.company_id = LoginUser.company;
        chart.parent_id = node.parent;
        chart.canoveride = node.canoveride;
        chart.mustapproved = node.mustapproved;
        chart.cantransactover = node.cantransactover;
        chart.max_day = node.max_day;
        chart.max_month = node.max_month;
        chart.max_year = node.max_year;
        chart.title_id = node.id;
        chart.chart_id = 0;
        chart.last_update = DateTime.Now.ToShortDateString();
        chart.last_user = LoginUser.username;

        db.company_titles_chart.Add(chart);
        db.SaveChanges();


        return true;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddChartTitle", LoginUser.username);
        return false;
      }
    }



    /// <summary>
    /// Replaces the company's whole title chart inside one database transaction: every existing row
    /// is deleted and saved, then the tree is written again from node's children.
    /// </summary>
    public bool UpdateChartTitles(ChartTitlesNode node, LoginInfo LoginUser) {
      try {
        // The transaction covers only work done through db; SQLExecute connections are not part of
        // it.
        using (var tx = db.Database.BeginTransaction()) {
          var titlesToDelete = from x in db.company_titles_chart where x.company_id == LoginUser.company select x;
          // Because every row is removed first, each lookup in updateNodes misses and every node
          // goes through AddChartTitle, which logs its own failures and returns false without
          // throwing.
          db.company_titles_chart.RemoveRange(titlesToDelete);
          db.SaveChanges();

          updateNodes(node, LoginUser);

          // Commit is reached only when updateNodes did not throw; otherwise disposing tx rolls
          // back the deletions as well.
          tx.Commit();
        }

        return true;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddChartTitle", LoginUser.username);
        return false;
      }

    }

    #endregion

    #region Approval Chart(s)
    /// <summary>
    /// Loads every chart of a type for a company through a filtered SQLExecute select, then loads
    /// each chart's nodes with a separate query per chart.
    /// </summary>
    public List<CompanyChart> GetCompanyChartsByType(int typeID, int companyID) {
      try {
        //START THE PAGING GETTER
        PagingExtender px = new PagingExtender {
          totalPages = 1,
          totalRows = 1,
          pageIndex = 0,
          pageSize = 10,
          filter = new List<FilterNode> {
              new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() },
              new FilterNode { key = "chart_type", mark = "equals", value = typeID.ToString() }
            },

          sort = new List<SortNode>(),
          quickFilter = new List<FilterNode>()
        };

        // Passing false makes Select return a list, which is assigned to charts here, while the
        // true calls elsewhere return a single record.
        List<CompanyChart> charts = null;
        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          charts = qx.Select<CompanyChart>(px.GetExtender<CompanyChart>(), false);
        }
        // nodes must be assigned before MapChartNodes runs on the chart; if the select failed and
        // charts is null, this call throws and the catch returns null.
        charts.ForEach(x => {
          x.nodes = GetCompanyChartNodes(x.chart_id, companyID);
          x.MapChartNodes();
        });


        return charts;
      } catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:GetCompanyChartsByType", "CompanyID: " + companyID + " | TypeID: " + typeID);
        return null;
      }
    }

    /// <summary>
    /// Fetches one chart by company and chart id and attaches its nodes; when no chart matches,
    /// chart is null, the next line throws, and the catch returns null.
    /// </summary>
    public CompanyChart GetCompanyChartByID(int chartID, int companyID) {
      try {
        //START THE PAGING GETTER
        PagingExtender px = new PagingExtender {
          totalPages = 1,
          totalRows = 1,
          pageIndex = 0,
          pageSize = 10,
          filter = new List<FilterNode> {
              new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() },
              new FilterNode { key = "chart_id", mark = "equals", value = chartID.ToString() }
            },

          sort = new List<SortNode>(),
          quickFilter = new List<FilterNode>()
        };

        CompanyChart chart = null;
        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          chart = qx.Select<CompanyChart>(px.GetExtender<CompanyChart>(), true);
        }
        chart.nodes = GetCompanyChartNodes(chart.chart_id, companyID);
        chart.MapChartNodes();

        return chart;
      } catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:GetCompanyChartByID", "CompanyID: " + companyID + " | ChartID: " + chartID);
        return null;
      }
    }

    /// <summary>
    /// Returns the flat node list of a chart, filtered by company and chart id, in whatever order
    /// the select yields.
    /// </summary>
    public List<CompanyChartNode> GetCompanyChartNodes(int chartID, int companyID) {
      try {
        //START THE PAGING GETTER
        PagingExtender px = new PagingExtender {
          totalPages = 1,
          totalRows = 1,
          pageIndex = 0,
          pageSize = 10,
          filter = new List<FilterNode> {
              new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() },
              new FilterNode { key = "chart_id", mark = "equals", value = chartID.ToString() }
            },

          sort = new List<SortNode>(),
          quickFilter = new List<FilterNode>()
        };

        List<CompanyChartNode> nodes = null;
        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          nodes = qx.Select<CompanyChartNode>(px.GetExtender<CompanyChartNode>(), false);
        }
        // Every node gets a non-null childrenNodes list, so code that later links children can add
        // to it without checking for null.
        nodes.ForEach(x => {
          if (x.childrenNodes == null) {
            x.childrenNodes = new List<CompanyChartNode>();
          }
        });

        return nodes;
      } catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:GetCompanyChartNodes", "CompanyID: " + companyID + " | ChartID: " + chartID);
        return null;
      }
    }

    /// <summary>
    /// Saves a chart and rebuilds its whole node tree: the chart is upserted first, all of its
    /// existing nodes are deleted, and the root node's tree is then inserted again. Audit, company
    /// and chart fields flow down from the saved chart.
    /// </summary>
    public CompanyChart SaveApprovalChart(CompanyChart chart, int personID, int companyID) {
      try {
        // A chart_id of 0 marks a new chart; only then are the create stamps set, on both the
        // chart and its root node, from personID and the current time.
        if (chart.chart_id == 0) {
          chart.create_date = chart.root_node.create_date = DateTime.Now;
          chart.create_user = chart.root_node.create_user = personID;
        }
        chart.last_user = chart.root_node.last_user = personID;
        chart.last_update = chart.root_node.last_update = DateTime.Now;
        // The company always comes from the companyID argument, overriding whatever the caller's
        // chart and root carried.
        chart.company_id = chart.root_node.company_id = companyID;

        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          chart = qx.UpSert<CompanyChart>(chart);
          if (chart == null) {
            return null;
          }

          // The SQL text is formatted from two ints; deleting first means nodes are never matched
          // against stored rows, and every save writes the tree as new rows.
          qx.Query<int>(String.Format("delete from company_chart_node where chart_id={0} AND company_id={1};", chart.chart_id, companyID));
          // After the delete, the root node takes depth 0 and copies the saved chart's audit
          // fields, chart id and company, so the tree below inherits them.
          chart.root_node.node_depth = 0;
          chart.root_node.create_date = chart.create_date;
          chart.root_node.create_user = chart.create_user;
          chart.root_node.last_user = chart.last_user;
          chart.root_node.last_update = chart.last_update;
          chart.root_node.chart_id = chart.chart_id;
          chart.root_node.company_id = chart.company_id;
          // When part of the tree fails to save, SaveCompanyChartNodeTree returns null and
          // root_node becomes null, yet the chart is still returned.
          chart.root_node = SaveCompanyChartNodeTree(chart.root_node);
        }

        return chart;
      } catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:SaveApprovalChart", "CompanyID: " + companyID + " | Chart Title: " + chart.title);
        return null;
      }
    }

    /// <summary>
    /// Pre-order recursive save: the node is upserted first so its database node_id is known, and
    /// then each child takes that id as parent_node_id plus the parent's depth, audit fields, chart
    /// and company before being saved itself.
    /// </summary>
    public CompanyChartNode SaveCompanyChartNodeTree(CompanyChartNode root) {
      try {
        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          // Every recursive call opens its own SQLExecute connection while its caller's connection
          // is still open, so a tree of depth d holds d+1 connections at once.
          CompanyChartNode saved = qx.UpSert<CompanyChartNode>(root);
          if (saved == null) {
            ErrorHandler.ErrorLog("CompanyChartNode failed to save.", "Data:AdmininistrationManager:SaveApprovalChart", "NodeID: " + root.node_id);
            return null;
          }
          // Later steps read from the upserted result, so the children iterated below are the
          // childrenNodes of the object UpSert returned.
          root = saved;

          //recursively save child nodes...
          root.childrenNodes.ForEach(n => {
            // Depth grows by one per level: the root saved by SaveApprovalChart is 0, its children
            // 1 and their children 2, which is the value GetCompanyChartDepth reports as the
            // maximum.
            n.node_depth = root.node_depth + 1;
            n.parent_node_id = root.node_id;
            n.create_date = root.create_date;
            n.create_user = root.create_user;
            n.last_user = root.last_user;
            n.last_update = root.last_update;
            n.chart_id = root.chart_id;
            n.company_id = root.company_id;
            n = SaveCompanyChartNodeTree(n);
          });
          return root;
        }
      } catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:SaveCompanyChartNodeTree", "NodeID: " + root.node_id);
        return null;
      }
    }

    public CompanyChartNode SaveApprovalChartNode(CompanyChartNode node) {
      try {
        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          return qx.UpSert<CompanyChartNode>(node);
        }
      } catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:SaveApprovalChartNode", "CompanyID: " + node.company_id + " | ChartID: " + node.chart_id);
        return null;
      }
    }

    /// <summary>
    /// Lists the company's active titles, optionally narrowed to those whose description contains
    /// query, and returns one page as an anonymous object with totalPages and Employees properties.
    /// </summary>
    public object SearchUnusedCompanyTitlesPaged(string query, int companyID, PagingQuery Paging, int chartID) {
      try {
        List<company_titles> titles = null;
        // Apostrophes are stripped from the search text before it becomes part of the Contains
        // filter, so a search for O'Neil matches descriptions containing ONeil.
        if (!string.IsNullOrEmpty(query)) {
          titles = db.company_titles.Where(o => o.company_id == companyID && o.active == true && o.description.Contains(query.Replace("'", ""))).ToList();
        } else {
          titles = db.company_titles.Where(o => companyID == o.company_id && o.active == true).ToList();
        }



        // The full matching list is loaded into memory and then paged with LINQ to Objects.
        int pageCount = 0;
        List<company_titles> Paged = null;
        if (titles != null) {
          pageCount = titles.Count() / Convert.ToInt32(Paging.pageSize);
          int rem = 0;
          // Ceiling division done by hand: 23 titles with pageSize 10 give 23 / 10 = 2 with
          // remainder 3, so pageCount becomes 3. A pageSize of 0 throws DivideByZeroException,
          // which the catch turns into null.
          Math.DivRem(titles.Count(), Convert.ToInt32(Paging.pageSize), out rem);
          if (rem > 0) {
            pageCount++;
          }

          // pageIndex is 1-based: pageIndex 2 with pageSize 10 skips 10 and takes the next 10;
          // pageIndex 0 gives a negative skip, which Skip treats as 0, so the first page is
          // returned.
          Paged = titles
            .Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1))
            .Take(Convert.ToInt32(Paging.pageSize)).ToList();
        }


        return new {
          totalPages = pageCount,
          Employees = Paged
        };
      } catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:SearchCompanyTitlesPaged", companyID.ToString());
        return null;
      }
    }

    /// <summary>
    /// Returns the deepest node_depth stored for the chart, 0 for a chart with only its root, and
    /// -1 when an error was logged.
    /// </summary>
    public int GetCompanyChartDepth(int chartID) {
      try {
        // chartID is an int, so the interpolated SQL can only receive a number.
        string sql = $"select max(node_depth) from company_chart_node where chart_id = {chartID};";

        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          return qx.Query<int>(sql).FirstOrDefault();
        }
      } catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:GetCompanyChartDepth", "ChartID: " + chartID);
        return -1;
      }
    }
    #endregion

    /// <summary>
    /// Same 1-based paging as SearchUnusedCompanyTitlesPaged, over all active titles of the login's
    /// company, with no text search applied.
    /// </summary>
    public object SearchCompanyTitlesPaged(string query, LoginInfo LoginUser, PagingQuery Paging) {

      int CompanyID = LoginUser.company;
      try {
        // With a pageSize of 0 the division below throws, and the method returns null.
        List<company_titles> titles = db.company_titles.Where(o => CompanyID == o.company_id && o.active == true).ToList();

        int pageCount = 0;
        List<company_titles> Paged = null;
        if (titles != null) {
          pageCount = titles.Count() / Convert.ToInt32(Paging.pageSize);
          int rem = 0;
          Math.DivRem(titles.Count(), Convert.ToInt32(Paging.pageSize), out rem);
          if (rem > 0) {
            pageCount++;
          }

          Paged = titles
            .Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1))
            .Take(Convert.ToInt32(Paging.pageSize)).ToList();
        }


        return new {
          totalPages = pageCount,
          Employees = Paged
        };
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:SearchCompanyTitlesPaged", CompanyID.ToString());
        return null;
      }
    }


    /// <summary>
    /// Adds a person to a title only when no link exists yet for that company, title and person; an
    /// existing link is left alone and the method still returns true.
    /// </summary>
    public bool AddUpdateTitlePerson(int ID, person person, LoginInfo Loggeduser) {
      try {
        // The result reflects only exceptions raised here; addNewTitlePerson logs its own failures
        // and reports them as -1, which does not change the return value.
        if (db.company_titles_people.Where(o => o.company == Loggeduser.company && o.title_id == ID && o.person_id == person.person_id).Count() == 0) {
          ID = addNewTitlePerson(person, ID, Loggeduser);
        }

        return true;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdateTitle", ID.ToString());
        return false;
      }
    }

    /// <summary>
    /// Removing a link that does not exist still returns true; false means an exception was logged.
    /// </summary>
    public bool DeleteTitlePerson(int ID, int company_ID, person person) {
      try {
        company_titles_people titletoDelete = db.company_titles_people.Where(o => o.title_id == ID && o.person_id == person.person_id && o.company == company_ID).FirstOrDefault();

        if (titletoDelete != null) {
          db.company_titles_people.Remove(titletoDelete);
          db.SaveChanges();

        }

        return true;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:deleteTitle", ID.ToString());
        return false;
      }
    }


    /// <summary>
    /// Inserts one title-person link under the login's company and returns the title id it was
    /// given, or -1 after logging a failure.
    /// </summary>
    public int addNewTitlePerson(person person, int title_id, LoginInfo Loggeduser) {
      try {
        company_titles_people titlePerson = new company_titles_people();
        titlePerson.company = Loggeduser.company;
        titlePerson.title_id = title_id;
        titlePerson.person_id = person.person_id;
        db.company_titles_people.Add(titlePerson);
        db.SaveChanges();
        return titlePerson.title_id;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:addNewTitlePerson", Loggeduser.username);
        return -1;
      }
    }

    /// <summary>
    /// Joins the company's title-person links for title ID to the person table and returns the
    /// matching person entities; a person linked twice would appear twice.
    /// </summary>
    public List<person> getPersonsByApprovalStageID(int ID, int companyID) {
      try {
        return db.company_titles_people
          .Where(o => o.company == companyID)
          .Where(o => o.title_id == ID)
          .Join(db.person, o => o.person_id, p => p.person_id, (o, p) => p).ToList();
      }
      catch (Exception e) {
        ErrorHandler.ErrorLog(e.Message, "Data:AdmininistrationManager:getTitleById", ID.ToString());
        return null;
      }
    }



    /// <summary>
    /// Group counterpart of AddUpdateTitlePerson: inserts a link only when none exists for the
    /// company, group and person, and returns true whenever nothing throws here.
    /// </summary>
    public bool AddUpdateGroupPerson(int ID, person person, LoginInfo Loggeduser) {
      try {
        if (db.company_groups_people.Where(o => o.company == Loggeduser.company && o.group_id == ID && o.person_id == person.person_id).Count() == 0) {
          ID = addNewgroupPerson(person, ID, Loggeduser);
        }

        return true;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdateGroup", ID.ToString());
        return false;
      }
    }

    /// <summary>
    /// Returns true whether or not a matching link existed.
    /// </summary>
    public bool DeleteGroupPerson(int ID, int company_ID, person person) {
      try {
        company_groups_people Grouptodelete = db.company_groups_people.Where(o => o.group_id == ID && o.person_id == person.person_id && o.company == company_ID).FirstOrDefault();

        if (Grouptodelete != null) {
          db.company_groups_people.Remove(Grouptodelete);
          db.SaveChanges();

        }

        return true;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:deletegroup", ID.ToString());
        return false;
      }
    }


    /// <summary>
    /// Inserts one group-person link under the login's company and returns the group id, or -1
    /// after logging.
    /// </summary>
    public int addNewgroupPerson(person person, int group_id, LoginInfo Loggeduser) {
      try {
        company_groups_people GroupPerson = new company_groups_people();
        GroupPerson.company = Loggeduser.company;
        GroupPerson.group_id = group_id;
        GroupPerson.person_id = person.person_id;
        db.company_groups_people.Add(GroupPerson);
        db.SaveChanges();
        return GroupPerson.group_id;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:addNewgroupPerson", Loggeduser.username);
        return -1;
      }
    }

    /// <summary>
    /// Filters links by group id only, with no company condition, and returns the joined person
    /// rows.
    /// </summary>
    public List<person> getgroupPeopleById(int ID) {
      try {
        return db.company_groups_people
          .Where(o => o.group_id == ID)
          .Join(db.person, o => o.person_id, p => p.person_id, (o, p) => p).ToList();
      }
      catch (Exception e) {
        ErrorHandler.ErrorLog(e.Message, "Data:AdmininistrationManager:getgroupById", ID.ToString());
        return null;
      }
    }



    /// <summary>
    /// Detaches a person from the current profile's company in three saved steps: ClearLicense logs
    /// and zeroes the licence, the company_people row is removed, and a removal log entry is
    /// written while the permissions row is deactivated.
    /// </summary>
    public bool RemovePerson(person person) {
      try {
        company_people Person =
          db.company_people
            .Where(o => o.person_id == person.person_id && o.company_id == CurrentProfile.LoginUser.company)
            .FirstOrDefault();

        if (Person != null) {

          // ClearLicense saves before the rest runs, so the permissions read below already hold
          // license_type 0 and company_subscription_id 0, and this log entry records those zeros.
          ClearLicense(Person.person_id);


          // This removal is saved before the permissions row is read, so a missing permissions row
          // makes the following lines throw after the person is already gone; the method then
          // returns false.
          db.company_people.Remove(Person);
          db.SaveChanges();

          PersonManager personMng = new PersonManager(db);

          // The permissions row is matched on the ambient company and the person, and is kept but
          // deactivated rather than deleted.
          person_permissions perms =
            db.person_permissions
              .Where(p => p.company_id == CurrentProfile.LoginUser.company && p.person_id == Person.person_id)
              .FirstOrDefault();

          person_permissions_log personLog = new person_permissions_log();
          personLog.person_id = Person.person_id;
          // The log captures the active flag as it was before the change, and company_removed
          // marks the entry as a removal.
          personLog.active = perms.active;
          personLog.company_added = false;
          personLog.company_id = CurrentProfile.LoginUser.company;
          personLog.company_removed = true;
          personLog.create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
          personLog.create_user = CurrentProfile.LoginUser.username;
          personLog.license_type = perms.license_type;
          personLog.person_id = perms.person_id;
          personLog.company_subscription_id = perms.company_subscription_id;
          personLog.user_type = perms.user_type;
          db.person_permissions_log.Add(personLog);

          // Deactivation and the log entry go out in the same SaveChanges.
          perms.active = false;

          db.SaveChanges();


        }

        return true;

      }
      catch (Exception e) {
        ErrorHandler.ErrorLog(e.Message, "Data:AdmininistrationManager:RemovePerson", "");
        return false;
      }
    }

    /// <summary>
    /// Assigns a subscription's licence to a person in the current profile's company, adding a log
    /// entry with the new licence values alongside the unchanged user type and previous active
    /// flag; both are committed by a single SaveChanges.
    /// </summary>
    public bool SetLicense(int person_id, CompanySubscriptions subscription) {
      try {
        company_people Person =
          db.company_people
            .Where(o => o.person_id == person_id && o.company_id == CurrentProfile.LoginUser.company)
            .FirstOrDefault();

        if (Person != null) {

          PersonManager personMng = new PersonManager(db);

          person_permissions perms =
            db.person_permissions
              .Where(p => p.company_id == CurrentProfile.LoginUser.company && p.person_id == person_id)
              .FirstOrDefault();

          // An unknown person makes the method skip all work and return true; a person without a
          // permissions row makes this block throw on perms, so it returns false.
          person_permissions_log personLog = new person_permissions_log();
          personLog.person_id = Person.person_id;
          personLog.active = perms.active;
          personLog.company_added = false;
          personLog.company_id = CurrentProfile.LoginUser.company;
          personLog.company_removed = false;
          personLog.create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
          personLog.create_user = CurrentProfile.LoginUser.username;
          personLog.person_id = perms.person_id;
          personLog.license_type = subscription.license_type;
          personLog.company_subscription_id = subscription.company_subscription_id;
          personLog.user_type = perms.user_type;
          db.person_permissions_log.Add(personLog);


          // The permissions row receives the same licence type and subscription id that were just
          // logged.
          perms.license_type = subscription.license_type;
          perms.company_subscription_id = subscription.company_subscription_id;

          db.SaveChanges();


        }

        return true;

      }
      catch (Exception e) {
        ErrorHandler.ErrorLog(e.Message, "Data:AdmininistrationManager:SetLicense", "");
        return false;
      }
    }

    /// <summary>
    /// Zeroes a person's licence type and subscription id, writing a log entry with those zeros
    /// first; RemovePerson depends on this saving before it reads the permissions row.
    /// </summary>
    public bool ClearLicense(int person_id) {
      try {
        company_people Person =
          db.company_people
            .Where(o => o.person_id == person_id && o.company_id == CurrentProfile.LoginUser.company)
            .FirstOrDefault();

        if (Person != null) {

          PersonManager personMng = new PersonManager(db);

          person_permissions perms =
            db.person_permissions
              .Where(p => p.company_id == CurrentProfile.LoginUser.company && p.person_id == person_id)
              .FirstOrDefault();

          person_permissions_log personLog = new person_permissions_log();
          personLog.person_id = Person.person_id;
          personLog.active = perms.active;
          personLog.company_added = false;
          personLog.company_id = CurrentProfile.LoginUser.company;
          personLog.company_removed = false;
          personLog.create_date = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
          personLog.create_user = CurrentProfile.LoginUser.username;
          personLog.person_id = perms.person_id;
          // Zero stands for "no licence" both in the log and on the permissions row below.
          personLog.license_type = 0;
          personLog.company_subscription_id = 0;
          personLog.user_type = perms.user_type;
          db.person_permissions_log.Add(personLog);


          perms.license_type = 0;
          perms.company_subscription_id = 0;

          db.SaveChanges();


        }

        return true;

      }
      catch (Exception e) {
        ErrorHandler.ErrorLog(e.Message, "Data:AdmininistrationManager:ClearLicense", "");
        return false;
      }
    }

    /// <summary>
    /// Exports the company user search to an Excel workbook with a "Company Users" sheet; on
    /// failure it returns a workbook built from an empty list with an "Error" sheet, so callers
    /// always receive bytes.
    /// </summary>
    public byte[] exportXls(LoginInfo LoginUser, PagingQuery Paging, string language = "en") {


      try {

        SearchEngine Search = new SearchEngine(db);
        // The same paging query the search screen uses is passed straight through, so the export
        // contains whatever rows GetCompanyUsers returns for it.
        List<CompanyUserSearch> temp = Search.GetCompanyUsers(LoginUser, Paging);

        byte[] Report = new ExcelReport<CompanyUserSearch>()
          .ExportExcel(temp, "Company Users");

        return Report;

      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdministrationManager:exportXLs", "");
        return new ExcelReport<int>().ExportExcel(new List<int>(), "Error", false);
      }
    }

    #region Quote Request Rules

    /// <summary>
    /// An id of 0 inserts a new rule and anything else updates; the company always comes from the
    /// current profile.
    /// </summary>
    public quote_request_rule AddUpdateRule(quote_request_rule Rule) {
      try {
        // Setting company_id before the branch makes the company of a new rule the ambient one,
        // whatever the caller sent.
        Rule.company_id = CurrentProfile.LoginUser.company;

        if (Rule.id == 0) {
          Rule = addRule(Rule);
        }
        else {
          Rule = updateRule(Rule);
        }

        return Rule;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdateRule", "");
        return null;
      }
    }

    /// <summary>
    /// Each failed rule comes back as null at its position, because AddUpdateRule catches its own
    /// errors.
    /// </summary>
    public List<quote_request_rule> AddUpdateRules(List<quote_request_rule> Rules) {

      try {
        List<quote_request_rule> retList = new List<quote_request_rule>();
        foreach (quote_request_rule r in Rules) {
          quote_request_rule returnR = AddUpdateRule(r);
          retList.Add(returnR);
        }
        return retList;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdateRule", "");
        return null;
      }
    }

    /// <summary>
    /// Copies code, description, active and comments onto the stored rule of the current profile's
    /// company; a rule not found there makes the first assignment throw and the method returns
    /// null.
    /// </summary>
    public quote_request_rule updateRule(quote_request_rule Rule) {
      try {
        int companyID = CurrentProfile.LoginUser.company;
        quote_request_rule rul = db.quote_request_rule
          .Where(o => o.id == Rule.id && o.company_id == companyID)
          .FirstOrDefault();
        rul.code = Rule.code;
        rul.description = Rule.description;
        rul.active = Rule.active;
        rul.comments = Rule.comments;

        db.SaveChanges();
        return rul;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:updateRule", "");
        return null;
      }

    }

    /// <summary>
    /// Inserts the rule as given, with no audit stamps; the company has already been set by
    /// AddUpdateRule.
    /// </summary>
    public quote_request_rule addRule(quote_request_rule Rule) {
      try {
        db.quote_request_rule.Add(Rule);
        db.SaveChanges();
        return Rule;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:addRule", "");
        return null;
      }
    }

    /// <summary>
    /// Deletes only within the current profile's company and returns true when nothing matched as
    /// well.
    /// </summary>
    public bool DeleteRule(quote_request_rule Rule) {
      try {
        int companyID = CurrentProfile.LoginUser.company;
        quote_request_rule RuleToDelete = db.quote_request_rule
          .Where(o => o.id == Rule.id && o.company_id == companyID)
          .FirstOrDefault();

        if (RuleToDelete != null) {
          db.quote_request_rule.Remove(RuleToDelete);
          db.SaveChanges();
        }

        return true;

      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:deleteRule", "");
        return false;
      }
    }

    /// <summary>
    /// Looks up a rule by id with no company filter.
    /// </summary>
    public quote_request_rule getRuleByID(int ID) {
      try {
        quote_request_rule rule;

        rule = db.quote_request_rule
          .Where(o => o.id == ID)
          .FirstOrDefault();


        return rule;
      }
      catch (Exception e) {
        ErrorHandler.ErrorLog(e.Message, "Data:AdmininistrationManager:getRuleByID", ID.ToString());
        return null;
      }
    }
    #endregion



    /// <summary>
    /// Matches on position id and the login's company, and returns true when no position matched.
    /// </summary>
    public bool DeletePosition(company_position position, LoginInfo loginUser) {
      try {

        company_position PosDelete = db.company_position.
                                     Where(p => p.position_id == position.position_id & p.company_id == loginUser.company).
                                     FirstOrDefault();

        if (PosDelete != null) {
          db.company_position.Remove(PosDelete);
          db.SaveChanges();
        }


        return true;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:DeletePosition", "");
        return false;
      }
    }
    /// <summary>
    /// Unlike the title and group methods, the company is set only on the add path; updates rely on
    /// the company filter inside updatePosition.
    /// </summary>
    public company_position AddUpdatePosition(company_position position, LoginInfo loginUser) {
      try {
        if (position.position_id == 0) {
          position = addPosition(position, loginUser);
        }
        else {
          position = updatePosition(position, loginUser);
        }

        return position;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdatePosition", "");
        return null;
      }
    }
    public List<company_position> AddUpdatePositions(List<company_position> positions, LoginInfo loginUser) {

      try {
        List<company_position> retList = new List<company_position>();
        foreach (company_position t in positions) {
          company_position returnT = AddUpdatePosition(t, loginUser);
          retList.Add(returnT);
        }
        return retList;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:AddUpdatePositions", "");
        return null;
      }
    }
    /// <summary>
    /// The new position is placed in the login's company before insertion.
    /// </summary>
    public company_position addPosition(company_position position, LoginInfo loginUser) {
      try {

        position.company_id = loginUser.company;
        // A null comments value becomes an empty string before insertion, so stored positions
        // never carry null comments from this path.
        if (position.comments == null) { position.comments = ""; }

        db.company_position.Add(position);
        db.SaveChanges();
        return position;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:addPosition", "");
        return null;
      }
    }
    /// <summary>
    /// Copies code, description, active and comments onto the stored position of the login's
    /// company; a missing position makes the first assignment throw and the method returns null.
    /// </summary>
    public company_position updatePosition(company_position position, LoginInfo loginUser) {
      try {

        company_position pos = db.company_position.Where(p => p.position_id == position.position_id & p.company_id == loginUser.company).FirstOrDefault();

        pos.code = position.code;
        pos.description = position.description;
        pos.active = position.active;
        pos.comments = position.comments;

        db.SaveChanges();
        // The caller's object is returned, not the tracked row, so any stored columns not copied
        // above are not reflected in the result.
        return position;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdmininistrationManager:updatePosition", "");
        return null;
      }

    }



    //Report Section
    public byte[] LoginsReport(string dateFrom, string dateTo) {
      // Builds an Excel "Login Activity" workbook of CompanyLoginsView rows whose in_date lies
      // between dateFrom and dateTo inclusive; the date strings go into the filter unchanged, and
      // no company filter is added here.
      try {
        //START THE PAGING GETTER
        PagingExtender px = new PagingExtender {
          totalPages = 1,
          totalRows = 1,
          pageIndex = 0,
          pageSize = 10,
          filter = new List<FilterNode> {
              new FilterNode { key = "in_date", mark = ">=", value = dateFrom },
              new FilterNode { key = "in_date", mark = "<=", value = dateTo }
            },

          sort = new List<SortNode>(),
          quickFilter = new List<FilterNode>()
        };

        // Select with false returns the whole filtered list, which replaces this empty starting
        // list.
        List<CompanyLoginsView> employees = new List<CompanyLoginsView>();
        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          employees = qx.Select<CompanyLoginsView>(px.GetExtender<CompanyLoginsView>(), false);
        }

        // Unlike exportXls, a failure in this method yields null rather than an error workbook.
        byte[] Report = new ExcelReport<CompanyLoginsView>().ExportExcel(employees, "Login Activity");

        return Report;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdministrationManager:LoginsReport", string.Empty);
        return null;
      }
    }

    /// <summary>
    /// Exports CompanyUserLogView rows whose create_date equals dateFrom exactly, using the same
    /// select-then-export path as LoginsReport.
    /// </summary>
    public byte[] UserLogReport(string dateFrom) {
      try {
        //START THE PAGING GETTER
        PagingExtender px = new PagingExtender {
          totalPages = 1,
          totalRows = 1,
          pageIndex = 0,
          pageSize = 10,
          filter = new List<FilterNode> {
              new FilterNode { key = "create_date", mark = "=", value = dateFrom }
            },

          sort = new List<SortNode>(),
          quickFilter = new List<FilterNode>()
        };

        List<CompanyUserLogView> employees = new List<CompanyUserLogView>();
        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          employees = qx.Select<CompanyUserLogView>(px.GetExtender<CompanyUserLogView>(), false);
        }

        byte[] Report = new ExcelReport<CompanyUserLogView>().ExportExcel(employees, "user Log Activity");

        return Report;
      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:AdministrationManager:UserLogReport", string.Empty);
        return null;
      }
    }

    #region User Bridge Exclusions
    /// <summary>
    /// Adds or updates a single PersonBridgeExclusion.
    /// If the exclusion already exists, it will update it based on the ID parameter passed in.
    /// If the exclusion doesn't already exist, it will add it.
    /// </summary>
    public PersonBridgeExclusion AddUpdateUserBridgeExlusion(PersonBridgeExclusion exclusion, int personID, int companyID) {
      // Updates an exclusion when person_bridge_exclusion_id is above 0 and inserts one otherwise,
      // then re-reads the saved row as a PersonBridgeExclusion. The update lookup filters on
      // company, object_id and id together, so it finds the row only when the stored object_id
      // equals the one sent; otherwise the method returns null.
      try {

        PersonManager pm = new PersonManager(db);

        //START THE PAGING GETTER
        PagingExtender px = new PagingExtender {
          totalPages = 1,
          totalRows = 1,
          pageIndex = 0,
          pageSize = 10,
          filter = new List<FilterNode> {
              new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() },
              new FilterNode { key = "object_id", mark = "equals", value = exclusion.object_id.ToString() },
              new FilterNode { key = "person_bridge_exclusion_id", mark = "equals", value = exclusion.person_bridge_exclusion_id.ToString() },
            },

          sort = new List<SortNode>(),
          quickFilter = new List<FilterNode>()
        };


        PersonBridgeExclusionTable pet = new PersonBridgeExclusionTable();

        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {

          // For person exclusions, both branches look the person up and copy its employee code and
          // id; for role exclusions only object_id is copied; for any other type only the audit
          // fields change.
          if (exclusion.person_bridge_exclusion_id > 0) {
            pet = qx.Select<PersonBridgeExclusionTable>(px.GetExtender<PersonBridgeExclusionTable>(), true);
            // A missing row returns null directly from inside the using block, without logging.
            if (pet == null) { return null; }
            pet.last_update = DateTime.Now;
            pet.last_user = personID;

            // The Person lookup has to succeed, because a null result throws on the next line and
            // the catch returns null.
            if (exclusion.exclucion_type == (int)Enums.SysExclutionType.Person) {
              Person p = pm.GetPersonByID(exclusion.object_id);
              pet.employee_code = p.employee_code;
              pet.object_id = p.person_id;
              pet.exclucion_type = (int)Enums.SysExclutionType.Person;
            }
            else if (exclusion.exclucion_type == (int)Enums.SysExclutionType.Role) {
              pet.object_id = exclusion.object_id;
              pet.exclucion_type = (int)Enums.SysExclutionType.Role;
            }
            pet = qx.UpSert<PersonBridgeExclusionTable>(pet);
          }
          else {
            // New rows receive create and last-update stamps from personID and the current time,
            // under the companyID argument.
            pet.create_date = DateTime.Now;
            pet.create_user = personID;
            pet.company_id = companyID;
            pet.last_update = DateTime.Now;
            pet.last_user = personID;

            if (exclusion.exclucion_type == (int)Enums.SysExclutionType.Person) {
              Person p = pm.GetPersonByID(exclusion.object_id);
              pet.employee_code = p.employee_code;
              pet.object_id = p.person_id;
              pet.exclucion_type = (int)Enums.SysExclutionType.Person;
            }
            else if (exclusion.exclucion_type == (int)Enums.SysExclutionType.Role) {
              pet.object_id = exclusion.object_id;
              pet.exclucion_type = (int)Enums.SysExclutionType.Role;
            }
            // After the upsert, the trailing select uses the id UpSert returned, so the caller
            // gets the row as it is stored rather than the input object.
            pet = qx.UpSert<PersonBridgeExclusionTable>(pet);
          }

          // RETURN THE POCO
          return qx.Select<PersonBridgeExclusion>(new QueryExtender { Where = " person_bridge_exclusion_id = " + pet.person_bridge_exclusion_id }, true);
        }
      } catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:AddUpdateUserBridgeExlusion", "");
        return null;
      }
    }


    /// <summary>
    /// Takes in a list of Person Bridge Exlusions and sends them to the single add / update person bridge exlusions method
    /// </summary>
    public List<PersonBridgeExclusion> AddUpdateUsersBridgeExlusion(List<PersonBridgeExclusion> exclusion, int personID, int companyID) {
      // Each exclusion goes through AddUpdateUserBridgeExlusion, and null results are dropped, so
      // the returned list can be shorter than the input and does not keep input positions.
      try {

        List<PersonBridgeExclusion> rs = new List<PersonBridgeExclusion>();
        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          foreach (PersonBridgeExclusion pbe in exclusion) {
            PersonBridgeExclusion returnCC = AddUpdateUserBridgeExlusion(pbe, personID, companyID);
            if (returnCC != null) { rs.Add(returnCC); };
          }
        }
        return rs;

      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:AddUpdateUsersBridgeExlusion", "");
        return null;
      }
    }


    /// <summary>
    /// Deletes a person bridge exclusion by the passed in object.
    /// </summary>
    public bool DeleteUsersBridgeExlusion(PersonBridgeExclusionTable exclusion) {
      // Deletes an exclusion only after confirming that its id exists; returns false when it is
      // not found or when an error was logged.
      try {

        //START THE PAGING GETTER
        PagingExtender px = new PagingExtender {
          totalPages = 1,
          totalRows = 1,
          pageIndex = 0,
          pageSize = 10,
          filter = new List<FilterNode> {
              new FilterNode { key = "person_bridge_exclusion_id", mark = "equals", value = exclusion.person_bridge_exclusion_id.ToString() },
            },

          sort = new List<SortNode>(),
          quickFilter = new List<FilterNode>()
        };

        using (var qx = new SQLExecute(ConnectionHelpers.GetConnectionInfo())) {
          // Existence is checked by id alone, with no company filter, and the object actually
          // deleted is the one the caller passed in.
          if (qx.Select<PersonBridgeExclusionTable>(px.GetExtender<PersonBridgeExclusionTable>(), true) != null) {
            return qx.Delete<PersonBridgeExclusionTable>(exclusion);
          }
          else {
            return false;
          }
        }


      }
      catch (Exception ex) {
        ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:DeleteUsersBridgeExlusion", "");
        return false;
      }
    }


    #endregion
  }
}
