/*
 * Rebuilds the sys_module_permissions table from a list of permission nodes whose parent_id points
 * at a parent's pcode. DbInstallationPermissions sorts the list with PcodeDepth so every parent
 * comes before its children, then truncates the table and inserts the nodes one at a time. As it
 * goes, it rewrites each parent_id from a pcode into the node_id the database returned for that
 * parent, and raises depth_level by the number of ancestors already inserted. The CRUD SQL
 * templates are not provided, so the repository is used only through that method.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.ProjectConfiguration;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes
{
    public class InitializationDbRepository : DapperRepository<InitializationDbObj>
    {
        public InitializationDbRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// None of the inherited CRUD templates is available; reading selectSql, countSql,
        /// insertSql, updateSql or deleteSql throws NotSupportedException.
        /// </summary>
        public override string selectSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string countSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string insertSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string updateSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        

        /// <summary>
        /// Returns true once every node has been inserted and the transaction committed, or false
        /// after any exception, whose message is logged. The connection is opened here and closed
        /// in the finally block whichever way the method ends.
        /// </summary>
        public bool DbInstallationPermissions(List<SysModulePermission> data)
        {
            //Order the list again, just in case the data send as parameter is sent incorrectly to this method
            data = data.OrderBy(x => PcodeDepth(x, data)).ThenBy(x => x.parent_id).ToList();
            EnsureOpenConnection();
            using (var tx = context.conn.BeginTransaction())
            {
                try
                {
                    // RESTART IDENTITY also resets the table's identity sequence, so node_id
                    // values are generated from the start on each rebuild.
                    ExecuteQuery(string.Format(@"TRUNCATE TABLE sys_module_permissions RESTART IDENTITY;"));

                    // Holds the rows returned by the inserts so far; each child finds its parent
                    // here by pcode, which is why parents must be inserted first.
                    List<SysModulePermission> modPerm = new List<SysModulePermission>();
                    string sql=string.Empty;

                    foreach (var perm in data)
                    {
                        var permConfig = perm.Clone(perm);

                        if (permConfig.parent_id != 0)
                        {
                            //we need to set permConfig.parent_id to actual id in master node list                             
                            permConfig.parent_id = modPerm.Where(x => x.pcode == permConfig.parent_id).FirstOrDefault().node_id;
                            //check the depth parent of the last node 
                            if (modPerm.Any(x => x.node_id == permConfig.parent_id))
                            {
                                // Walks upward from the parent: each step that finds a node whose
                                // node_id equals parentID adds one level and moves to that node's
                                // parent_id. For A (parent_id 0) above B above C, inserting C
                                // starts at B and adds 1, moves to A and adds 1, then reaches 0
                                // and stops.
                                var parentID = modPerm.Where(x => x.node_id== permConfig.parent_id).FirstOrDefault().node_id;

                                while (modPerm.Any(x => x.node_id == parentID))
                                {
                                    permConfig.depth_level=permConfig.depth_level+1;
                                    parentID = modPerm.Where(x => x.node_id == parentID ).FirstOrDefault().parent_id;
                                }
                            }
                        }
                        ////Add to our DB
                        sql = string.Format(@"INSERT INTO sys_module_permissions (parent_id,title,depth_level,permission_types,minimum_licence,description,comments,pcode,""order"",show_dropdown) 
                                                VALUES({0},'{1}',{2},'{3}',{4},'{5}','{6}',{7},{8},{9}) RETURNING *;", 
                                                 permConfig.parent_id, Functions.EscapeSQLString(permConfig.title), permConfig.depth_level, Functions.EscapeSQLString(permConfig.permission_types),
                                                 permConfig.minimum_licence, Functions.EscapeSQLString(permConfig.description), Functions.EscapeSQLString(permConfig.comments), permConfig.pcode,
                                                 permConfig.order, permConfig.show_dropdown);
                        // RETURNING * gives back the inserted row with its generated node_id,
                        // which later children need for their parent_id.
                        modPerm.Add(QueryContext<SysModulePermission>(sql).FirstOrDefault());
                    }
                    tx.Commit();
                }
                catch (Exception e)
                {
                    // Any exception in the loop lands here, so the method rolls back the
                    // transaction and returns false without committing.
                    tx.Rollback();
                    ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:InitializationDbService:DbInstallationPermission", "");
                    return false;
                }
                finally
                {
                    context.conn.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Number of ancestors of a node found by following parent_id to pcode, so parents sort
        /// before their children.
        /// </summary>
        private static int PcodeDepth(SysModulePermission perm, List<SysModulePermission> all)
        {
            int depth = 0;
            var current = perm;
            // The depth <= all.Count bound stops the walk if parent links form a cycle, and a
            // parent pcode missing from the list makes current null. For pcodes 1 (parent 0), 2
            // (parent 1) and 3 (parent 2), node 3 gets depth 2 and node 1 gets depth 0.
            while (current != null && current.parent_id != 0 && depth <= all.Count)
            {
                var parentCode = current.parent_id;
                current = all.FirstOrDefault(x => x.pcode == parentCode);
                depth++;
            }
            return depth;
        }
    }
}
