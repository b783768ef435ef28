/*
 * Reads and rewrites a company's expense approval chart. Rows of expense_roles_chart, joined to
 * expense_roles for code and description, form a tree through parent_id. CompanyChartRoles loads
 * the company's rows and hands them to GetNodes, which nests them recursively under a root node
 * carrying id 0 and the company description. UpdateChartRoles does the reverse inside one
 * transaction: it deletes every chart row of the company, then lets updateNodes walk the submitted
 * tree depth first, updating or adding one row per node through AddChartRole.
 * SearchUnusedCompanyRolesPaged pages through active roles not yet placed in the chart, and
 * PersonHasSimpleApprovalPermissionsOnly reads one row's simple_approval flag.
 */
using SELMELIN.Data.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        public ChartTitlesNode CompanyChartRoles(string query, LoginInfo LoginUser, PagingQuery Paging)
        {
            int CompanyID = LoginUser.company;
            try
            {

                // The inner join matches on both company and role, so a chart row whose role has
                // no expense_roles entry is dropped. ToList runs the database query, while the
                // following Select stays deferred until result.ToList() is called at the GetNodes
                // call.
                var result = (from o in db.expense_roles_chart
                              join t in db.expense_roles on o.company_id equals t.company_id
                              where o.role_id == t.role_id
                              && (o.company_id == CompanyID)
                              select new
                              {
                                  code = t.code,
                                  title = t.description,
                                  active = t.active,
                                  parent = o.parent_id,
                                  id = o.role_id,
                                  max_year = o.max_year,
                                  max_month = o.max_month,
                                  max_day = o.max_day,
                                  canoveride = o.canoveride,
                                  cantransactover = o.cantransactover,
                                  mustapproved = o.mustapproved,
                                  final_approval_notification = o.final_approval_notification,
                                  simple_approval = o.simple_approval,
                                  preview_only = o.preview_only
                              }).ToList().Select(x => new ChartTitlesNode
                              {
                                  code = x.code,
                                  title = x.title,
                                  active = x.active,
                                  parent = x.parent,
                                  id = x.id,
                                  canoveride = x.canoveride,
                                  max_day = x.max_day,
                                  max_year = x.max_year,
                                  max_month = x.max_month,
                                  mustapproved = x.mustapproved,
                                  cantransactover = x.cantransactover,
                                  final_approval_notification = x.final_approval_notification,
                                  simple_approval = x.simple_approval,
                                  preview_only = x.preview_only
                              });

                ChartTitlesNode chart = null;
                // A LINQ Select never returns null, so the root is always built. When the company
                // has no chart rows, the root simply has no children.
                if (result != null)
                {

                    // The root is not a stored row. Top-level chart rows are those with parent_id
                    // 0, because GetNodes picks children by parent == ParentNode.id.
                    chart = new ChartTitlesNode();
                    chart.id = 0;
                    chart.parent = 0;
                    chart.code = "";
                    chart.title = LoginUser.companydescription;
                    chart.active = true;
                    chart = GetNodes(chart, result.ToList<ChartTitlesNode>());
                }
                return chart;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:CompanyChartRoles", CompanyID.ToString());
                // Any failure, in the query or in building the tree, is logged under the company
                // id and yields null instead of a chart.
                return null;
            }
        }

        /// <summary>
        /// Attaches to ParentNode every node in Query whose parent equals its id, recursing on each
        /// so the whole subtree is built in place. Every call scans the full list, so n rows take
        /// about n·n comparisons. Example: rows {id 5, parent 0} and {id 7, parent 5} under root id
        /// 0 give root, then 5, then 7.
        /// </summary>
        public ChartTitlesNode GetNodes(ChartTitlesNode ParentNode, List<ChartTitlesNode> Query)
        {
            try
            {
                foreach (ChartTitlesNode r in Query)
                {
                    if (r.parent == ParentNode.id)
                    {
                        ChartTitlesNode node = new ChartTitlesNode();
                        // The freshly created node is immediately replaced by r itself, so the
                        // child added is the same object that sits in Query, not a copy.
                        node = GetNodes(r, Query);
                        ParentNode.children.Add(node);
                    }
                }
                return ParentNode;
            }
            catch (Exception ex)
            {
                // On an error, the node id is logged and null is returned in place of the node.
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:GetNodes", ParentNode.id.ToString());
                ParentNode = null;
                return ParentNode;
            }
        }

        /// <summary>
        /// Writes every descendant of ParentNode to expense_roles_chart depth first; ParentNode
        /// itself is not written, so the root with id 0 never becomes a row. Each row's parent_id
        /// comes from the child's own parent field, not from where the child sits in the tree.
        /// </summary>
        public void updateNodes(ChartTitlesNode ParentNode, LoginInfo LoginUser)
        {
            try
            {
                foreach (ChartTitlesNode child in ParentNode.children)
                {
                    //Find the current child
                    var rcrow = db.expense_roles_chart.Where(o => o.company_id == LoginUser.company
                                                                    && o.role_id == child.id).FirstOrDefault();

                    // After UpdateChartRoles has deleted the company's rows, this lookup finds
                    // nothing and the add path is taken. The update branch below applies when this
                    // method is called without that prior delete.
                    if (rcrow == null)
                    {
                        // AddChartRole signals failure only by returning false, so it is turned
                        // into an exception that the catch below logs and rethrows.
                        if (!AddChartRole(child, LoginUser))
                            throw new InvalidOperationException("Chart role " + child.id.ToString() + " was not saved.");
                    }
                    else
                    {
                        rcrow.max_day = child.max_day;
                        rcrow.max_month = child.max_month;
                        rcrow.max_year = child.max_year;
                        rcrow.parent_id = child.parent;
                        rcrow.canoveride = child.canoveride;
                        rcrow.cantransactover = child.cantransactover;
                        rcrow.mustapproved = child.mustapproved;
                        rcrow.final_approval_notification = child.final_approval_notification;
                        rcrow.simple_approval = child.simple_approval;
                        rcrow.preview_only = child.preview_only;
                        // The date is stored as a short date string in the current culture, the
                        // same way AddChartRole stores it.
                        rcrow.last_update = DateTime.Now.ToShortDateString();
                        rcrow.last_user = LoginUser.username;
                        rcrow.chart_id = 0;
                    }

                    // Saving after each child writes each row at once; under UpdateChartRoles'
                    // transaction a later exception rolls them all back.
                    db.SaveChanges();
                    //Move down the tree
                    if (child.children.Count() > 0)
                    {
                        // Recursion follows the submitted tree, so a child's own children are
                        // written right after the child itself.
                        updateNodes(child, LoginUser);
                    }
                }

            }
            catch (Exception ex)
            { ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:updateNodes", ParentNode.id.ToString()); throw; }
        }

        //Make a new Chart Role Record One By One
        public bool AddChartRole(ChartTitlesNode node, LoginInfo LoginUser)
        {
            try
            {
                // The new row is saved immediately, one SaveChanges per node. Under
                // UpdateChartRoles' transaction, it still stays uncommitted until Commit.
                EntityModels.expense_roles_chart chart_role = new EntityModels.expense_roles_chart();
                chart_role.company_id = LoginUser.company;
                chart_role.parent_id = node.parent;
                chart_role.canoveride = node.canoveride;
                chart_role.mustapproved = node.mustapproved;
                chart_role.cantransactover = node.cantransactover;
                chart_role.final_approval_notification = node.final_approval_notification;
                chart_role.simple_approval = node.simple_approval;
                chart_role.preview_only = node.preview_only;
                chart_role.max_day = node.max_day;
                chart_role.max_month = node.max_month;
                chart_role.max_year = node.max_year;
                chart_role.role_id = node.id;
                chart_role.chart_id = 0;
                chart_role.last_update = DateTime.Now.ToShortDateString();
                chart_role.last_user = LoginUser.username;
                db.expense_roles_chart.Add(chart_role);
                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:AddChartRole", LoginUser.username);
                // Failure is logged under the username and reported as false rather than thrown,
                // so callers such as updateNodes must check the result.
                return false;
            }
        }

        //Replaces entire chart with new chart
        public bool UpdateChartRoles(ChartTitlesNode node, LoginInfo LoginUser)
        {
            try
            {
                using (var transaction = db.Database.BeginTransaction())
                {
                    //Remove the current roles, loops each of them and adds new one!
                    var rows = db.expense_roles_chart.Where(x => x.company_id == LoginUser.company);
                    // Deleting every chart row for the company first makes this a full replacement:
                    // roles missing from the new tree stay removed. The delete and the inserts share
                    // one transaction, so if updateNodes fails partway nothing is committed and the
                    // old chart stays.
                    db.expense_roles_chart.RemoveRange(rows);
                    // Saving the delete first means the lookups in updateNodes query a table
                    // without the company's rows, so each node goes through AddChartRole.
                    db.SaveChanges();
                    // updateNodes logs its own failures and rethrows, so this method returns false
                    // when some nodes were not saved.
                    updateNodes(node, LoginUser);
                    transaction.Commit();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:UpdateChartRoles", LoginUser.username);
                return false;
            }
        }


        /// <summary>
        /// Returns an anonymous object with Pages and recs, holding one page of the company's
        /// active roles that have no chart row, or null on error.
        /// </summary>
        public object SearchUnusedCompanyRolesPaged(string query, LoginInfo LoginUser, PagingQuery Paging)
        {
            int CompanyID = LoginUser.company;
            try
            {
                //Get All Roles Already in Use
                //Exclude those from main query

                var result = (from o in db.expense_roles
                              where o.company_id == CompanyID
                              && o.active == true
                              && !db.expense_roles_chart.Any(x => x.role_id == o.role_id && x.company_id == o.company_id)
                              select o).ToList<SELMELIN.Data.EntityModels.expense_roles>();


                int totalPage = 0;
                List<SELMELIN.Data.EntityModels.expense_roles> ps = null;
                if (result != null)
                {
                    // Pages round up: 23 roles with pageSize 10 give 23 / 10 = 2, remainder 3, so
                    // totalPage becomes 3. A pageSize of 0 throws DivideByZeroException, which is
                    // caught and yields null.
                    totalPage = result.Count() / Convert.ToInt32(Paging.pageSize);
                    int rem;
                    Math.DivRem(result.Count(), Convert.ToInt32(Paging.pageSize), out rem);
                    if (rem > 0)
                        totalPage++;

                    // pageIndex is 1-based. Page 3 of size 10 skips 20 and takes the last 3 of 23
                    // roles. A negative skip count returns from the start, so pageIndex 0 behaves
                    // like page 1.
                    ps = result.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList<SELMELIN.Data.EntityModels.expense_roles>();

                }
                // Pages counts all matching roles, while recs holds only the requested page.
                return new { Pages = totalPage, recs = ps };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:SearchUnusedCompanyRolesPaged", CompanyID.ToString());
                return null;
            }
        }

        //Return true if this person has ONLY simple approval permissions
        public bool PersonHasSimpleApprovalPermissionsOnly(int company_id, int role_id)
        {
            try
            {
                // FirstOrDefault yields false when the role has no chart row, so an unplaced role
                // is not reported as simple-approval-only. The lookup is by role_id, not by a
                // person.
                return db.expense_roles_chart.Where(o => o.company_id == company_id && o.role_id == role_id).Select(o => o.simple_approval).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:PersonHasSimpleApprovalPermissionsOnly", company_id.ToString());
                // Errors are logged under the company id and also read as false.
                return false;
            }
        }

    }
}
