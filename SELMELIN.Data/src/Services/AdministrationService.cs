/*
 * Handles company administration: roles and their module permissions, reminders, application
 * languages, per-company page translations, user store searches, batch user import checks and
 * users-bridge category mappings. Each operation is handed to a repository, a manager or the
 * translator factory. Role permissions come back from the repository as flat node lists and are
 * reshaped into a depth-first ordered list for display. A static per-role permission cache, shared
 * by every instance, is filled lazily and has a role's entry removed by SaveRole, the node-based
 * SaveRolePermissions and DeleteRole. Most public methods catch any exception, log it through
 * ErrorHandler and return null or false, so callers must treat those results as failure.
 * SearchUserStores, the users-bridge methods and the plain pass-through getters let exceptions
 * reach the caller.
 */
using SynoTo.Data.Repositories;
using log4net.Plugin;
using Microsoft.AspNet.Identity;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using Npgsql;
using SELMELIN.Data.Data_POCOS;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Translation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Linq.Dynamic;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Configuration;
using BarcodeLib;
using TYPE = BarcodeLib.TYPE;
using Microsoft.Win32;
using Selmelin.Data.Services;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services
{
    public class AdministrationService
    {
        /// <summary>
        /// Connection string and provider given to the first constructor; every repository that
        /// constructor creates is built from this pair.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private CompanyRoleRepository RoleRepo { get; set; }
        private CompanyReminderRepository ReminderRepo { get; set; }
        private TicketStatusRoleVisibleRepository ticketStatusRoleVisibleRepo { get; set; }
        private TicketParamRoleVisibleRepository ticketParamRoleVisibleRepo { get; set; }
        private SearchUserStoresRepository userStoresRepo { get; set; }
        private TranslationRepository translationRepo { get; set; }
        private UsersBridgeMapRepository usersBridgeMapRepo { get; set; }
        /// <summary>
        /// Entity context handed to listManager, SearchEngine and PersonManager. The second
        /// constructor may leave it null.
        /// </summary>
        ApplicationDbContext db;
        /// <summary>
        /// Static, so one dictionary keyed by role_id is shared by all instances for the life of
        /// the process. Whichever constructor runs first creates it, and later constructors keep
        /// the existing one. Entries are not refreshed on their own; a role's entry stays until one
        /// of the save or delete paths removes it.
        /// </summary>
        protected static Dictionary<int, List<CompanyRoleModulePermissionInfo>> RoleModulePermissionsCache { get; set; }

        /// <summary>
        /// Builds every repository from the connection string and provider. The third constructor
        /// argument is the key column each repository is given; the two ticket visibility
        /// repositories get an empty one.
        /// </summary>
        public AdministrationService(string dbConnString, string DbProvider, ApplicationDbContext dbCtx)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;

            RoleRepo = new CompanyRoleRepository(dbconnstr, dbprovider, "role_id");
            ReminderRepo = new CompanyReminderRepository(dbconnstr, dbprovider, "reminder_id");
            ticketStatusRoleVisibleRepo = new TicketStatusRoleVisibleRepository(dbconnstr, dbprovider, "");
            ticketParamRoleVisibleRepo = new TicketParamRoleVisibleRepository(dbconnstr, dbprovider, "");

            if (RoleModulePermissionsCache == null)
                RoleModulePermissionsCache = new Dictionary<int, List<CompanyRoleModulePermissionInfo>>();
            translationRepo = new TranslationRepository(dbconnstr, dbprovider, "id");
            userStoresRepo = new SearchUserStoresRepository(dbconnstr, dbprovider, "store_id");
            db = dbCtx;
            usersBridgeMapRepo = new UsersBridgeMapRepository(dbconnstr, dbprovider, "category_id");

        }

        /// <summary>
        /// Takes ready-made repositories instead of a connection string. ReminderRepo, dbconnstr
        /// and dbprovider are not assigned here, so only the repositories passed in are available
        /// on an instance built this way.
        /// </summary>
        public AdministrationService(CompanyRoleRepository RoleRepo, TicketStatusRoleVisibleRepository ticketStatusRoleVisibleRepo, TicketParamRoleVisibleRepository ticketParamRoleVisibleRepo, SearchUserStoresRepository userStoresRepo, TranslationRepository translationRepo, UsersBridgeMapRepository usrBrdgRepo, ApplicationDbContext dbCtx = null)
        {
            this.RoleRepo = RoleRepo;
            this.ticketStatusRoleVisibleRepo = ticketStatusRoleVisibleRepo;
            this.ticketParamRoleVisibleRepo = ticketParamRoleVisibleRepo;

            if (RoleModulePermissionsCache == null)
                RoleModulePermissionsCache = new Dictionary<int, List<CompanyRoleModulePermissionInfo>>();
            this.translationRepo = translationRepo;
            this.userStoresRepo = userStoresRepo;
            db = dbCtx;
            usersBridgeMapRepo = usrBrdgRepo;
        }

        #region Roles

        /// <summary>
        /// Attaches module permissions to each role, reading from the static cache when it holds
        /// the role_id. Otherwise it loads the permissions from RoleRepo and stores them first.
        /// Roles that share a role_id receive the same cached list object. A null or empty list is
        /// a no-op.
        /// </summary>
        public void MapPermissionDetailsToRoles(List<SELMELIN.POCOs.Company.CompanyRole> Roles)
        {
            if (Roles == null || Roles.Count == 0)
                return;

            Roles.ForEach(r =>
            {
                if (RoleModulePermissionsCache.ContainsKey(r.role_id))
                    r.PermissionsInfo = RoleModulePermissionsCache[r.role_id];
                else
                {
                    RoleModulePermissionsCache[r.role_id] = RoleRepo.GetRoleModulePermissionsOrDefault(r.role_id);
                    r.PermissionsInfo = RoleModulePermissionsCache[r.role_id];
                }
            });
        }

        public List<PermissionNode> GetSystemModulePermissions()
        {
            return RoleRepo.GetSystemModulePermissions();
        }

        /// <summary>
        /// Returns the permission nodes either for one role (roleID not 0) or company-wide (roleID
        /// 0), flattened into display order, with each node's selectable permission types resolved
        /// for the language. Any failure is logged and yields null.
        /// </summary>
        public List<PermissionNode> GetCompanyRolePermissions(int companyID, string language, int roleID)
        {
            try
            {
                listManager m = new listManager(db);
                List<PermissionNode> compRolePermissions = null;
                // Full list of permission type items for the language; it is used further down to
                // turn each node's comma-separated permission_types into item objects.
                List<POCOs.Generic_ListItem> allTypes = m.GetPermissionsList(language);

                if (roleID != 0)
                {
                    compRolePermissions = RoleRepo.GetCompanyRolePermissionsByRoleID(roleID, companyID);
                }
                else
                {
                    compRolePermissions = RoleRepo.GetCompanyRolePermissions(companyID);
                }

                #region Filter Permission nodes if Web Config has filter
                // The optional allowedRolePermissions app setting is a comma-separated list of
                // integer pcodes, and nodes whose pcode is not in it are dropped. For example,
                // "100,600" keeps only nodes with pcode 100 or 600. A non-numeric entry makes
                // int.Parse throw, which lands in the catch and returns null. An absent or empty
                // setting keeps every node.
                List<int> allowedPCodesOnInstallation = null;

                //from web.config
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["allowedRolePermissions"]))
                    allowedPCodesOnInstallation = ConfigurationManager.AppSettings["allowedRolePermissions"].ToString().Split(',').Select(x => int.Parse(x)).ToList();


                //Filter
                if (allowedPCodesOnInstallation != null && allowedPCodesOnInstallation.Count > 0)
                    compRolePermissions.RemoveAll(r => !allowedPCodesOnInstallation.Any(x => x == r.pcode));

                #endregion
                // Starts the walk only from nodes with depth_level 0, ordered by order and then
                // title. A node whose parent is not in the list, or was filtered out above, is
                // never reached and is left out of the result.
                var tree = new List<PermissionNode>();
                foreach (var parent in compRolePermissions.Where(o => o.depth_level == 0).OrderBy(x => x.order).ThenBy(x => x.title))
                {
                    parent.hasChildren = false;
                    appendOrderedChildren(compRolePermissions, parent, tree);
                }

                // Resolves the permission type items after the tree is built; this is done only
                // for nodes that made it into the tree.
                foreach (PermissionNode perm in tree)
                {
                    perm.permission_selection = GetPermissionsFromTypesString(perm.permission_types, allTypes);
                }

                #region  Fetch Related Roles to be attached
                // Related role ids are stored on the first node only. If the tree is empty,
                // tree[0] throws and the method returns null through the catch block.
                var roles = RoleRepo.GetCompanyRoleRelatedRoleByRoleID(roleID);
                tree[0].related_role_ids = new List<int>();
                foreach (var r in roles)
                    tree[0].related_role_ids.Add(r.role_id);
                #endregion

                return tree;
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:AdministrationService:GetCompanyRolePermissions", roleID.ToString());
                return null;
            }
        }

        public List<CompanyRoleRelatedRole> GetCompanyRoleRelatedRoleByRoleID(int roleID)
        {
            return RoleRepo.GetCompanyRoleRelatedRoleByRoleID(roleID);
        }

        public List<int> GetCompanyRoleRelatedRoleIDsByRoleID(int roleID)
        {
            return RoleRepo.GetCompanyRoleRelatedRoleIDs(roleID);
        }
        /// <summary>
        /// Depth-first pre-order flattening: it adds the parent, then each direct child sorted by
        /// order and then title, and recurses into each child before moving to the next sibling.
        /// For example, root A with children B (order 2) and C (order 1), where C has child D,
        /// yields A, C, D, B. The hasChildren flag is set to true when any node names this one as
        /// parent_id; otherwise it keeps the false value the caller assigned.
        /// </summary>
        public void appendOrderedChildren(List<PermissionNode> compRolePermissions, PermissionNode parent, List<PermissionNode> treeList)
        {
            parent.hasChildren = (compRolePermissions.Where(o => o.parent_id == parent.node_id).Count() > 0) ? true : parent.hasChildren;
            treeList.Add(parent);
            if (compRolePermissions.Where(o => o.parent_id == parent.node_id).Count() > 0)
            {
                foreach (var childNode in compRolePermissions.Where(o => o.parent_id == parent.node_id).ToList().OrderBy(x => x.order).ThenBy(x => x.title))
                {
                    childNode.hasChildren = false;
                    appendOrderedChildren(compRolePermissions, childNode, treeList); //recursive call
                }
            }
        }

        /// <summary>
        /// Saves the role header first and the permission list second, so that a new role has its
        /// generated role_id before its permissions are written. If the header save fails, null is
        /// returned. If the permission save fails, the role stays saved and permissions comes back
        /// null.
        /// </summary>
        public RoleDTO SaveRoleWithPermissions(RoleDTO data, int personID, int companyID)
        {
            Role role = this.SaveRole(data.role, companyID, personID);
            if (role == null)
                return null;
            List<RolePermissionDTO> rolePermissions = this.SaveRolePermissions(role.role_id, data.permissions, companyID);
            RoleDTO updatedData = new RoleDTO()
            {
                role = role,
                permissions = rolePermissions
            };
            return updatedData;
        }

        /// <summary>
        /// Writes the DTO permission list through the repository. An empty or null list throws
        /// inside the try, is logged, and returns null. Unlike the node-based overload, this one
        /// does not touch the permission cache.
        /// </summary>
        public List<RolePermissionDTO> SaveRolePermissions(int roleID, List<RolePermissionDTO> permissions, int companyID)
        {
            try
            {
                if (permissions == null || permissions.Count == 0)
                    throw new ArgumentNullException("Parameter permissions can not be null or empty.");

                return RoleRepo.SaveCompanyRolePermissionDetails(roleID, permissions, companyID);
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "AdministrationService:SaveRolePermissions", "");
                return null;
            }
        }

        /// <summary>
        /// Saves the header and then the node-based permissions, and replaces both parts of the
        /// passed object with what was saved. If SaveRole returns null, reading savedRole.role_id
        /// throws, so the whole call logs and returns null without saving any permissions.
        /// </summary>
        public RolePermissionsInfo SaveRoleInfo(RolePermissionsInfo rolePermsInfo, int companyID, int personID, string language, int nodeID)
        {
            try
            {
                Role savedRole = SaveRole(rolePermsInfo.role, companyID, personID);
                var permissions = SaveRolePermissions(savedRole.role_id, rolePermsInfo.rolePermissions, companyID, personID, language);
                rolePermsInfo.role = savedRole;
                rolePermsInfo.rolePermissions = permissions;

                return rolePermsInfo;
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "AdministrationService:SaveRoleInfo:SaveRole", "");
                return null;
            }
        }

        /// <summary>
        /// Three checks run in order. If the stored role has no pcode 600 entry with a value of
        /// 2000 or more, the role can be saved. Otherwise, if more than one person-role row exists
        /// among the company's roles that the repository returns for code 600, it can be saved.
        /// Otherwise it can be saved only when the submitted permissions still contain pcode 600
        /// with permission_type of 2000 or more.
        /// </summary>
        public bool CanSaveRole(RoleDTO rolePermsInfo, int companyID)
        {
            if (RoleRepo.GetCompanyRolePermissionsByRoleID(rolePermsInfo.role.role_id, companyID)
                .Where(p => p.pcode == 600 && p.permission_value_pcode >= 2000).Count() == 0)
            {
                return true;
            }

            // Role ids are joined into one comma-separated string, such as "3,8,12", for the
            // repository's person-role lookup.
            string roleIDs = string.Join(",", RoleRepo.GetAtLeastEnableCompanyRolesByRole(600.ToString(), companyID).Select(o => o.role_id).ToList());
            if (RoleRepo.GetPersonCompanyRoleByRoleIDs(companyID, roleIDs).Count() > 1)
                return true;

            return (rolePermsInfo.permissions
                    .Where(p => p.pcode == 600 && p.permission_type >= 2000).Count()) > 0 ? true : false;
        }

        /// <summary>
        /// A role_id below 1 means a new role: it is inserted, its related roles are added, and the
        /// ticket status and ticket parameter visibility rows are created for it. Otherwise the
        /// existing role is updated and its related-role set is reconciled. Returns roleHeader with
        /// role_id filled in, null when the role belongs to another company, or null on any error.
        /// </summary>
        public Role SaveRole(Role roleHeader, int companyID, int personID)
        {
            try
            {
                if (roleHeader.role_id < 1)
                {
                    POCOs.Company.CompanyRole role = new POCOs.Company.CompanyRole()
                    {
                        code = roleHeader.code,
                        description = roleHeader.description,
                        comments = roleHeader.comments,
                        active = roleHeader.active,
                        show_in_my_team = roleHeader.show_in_my_team,
                        is_default_member_role = roleHeader.is_default_member_role,

                        company_id = companyID,
                        create_date = DateTime.Now,
                        create_time = DateTime.Now.TimeOfDay,
                        create_user = personID,
                        last_update = DateTime.Now,
                        last_time = DateTime.Now.TimeOfDay,
                        last_user = personID
                    };

                    RoleRepo.Insert(role);
                    // The inserted object's role_id is copied back so that the related-role and
                    // visibility inserts below, and the caller, use the new id.
                    roleHeader.role_id = role.role_id;

                    if (roleHeader.relatedRoles != null)
                    {
                        foreach (string relatedRoleId in roleHeader.relatedRoles)
                        {
                            InsertRoleRelatedRole(roleHeader.role_id, relatedRoleId, companyID, personID);
                        }
                    }
                    ticketStatusRoleVisibleRepo.InsertStatusRoleAfterCreateNewRole(roleHeader.role_id, personID, companyID);
                    ticketParamRoleVisibleRepo.InsertParamRoleAfterCreateNewRole(roleHeader.role_id, personID, companyID);
                }
                else
                {
                    // If no role with this id exists, the update branch writes nothing, but
                    // roleHeader is still returned as if saved.
                    CompanyRole role = RoleRepo.Find(roleHeader.role_id);

                    // Refuses to edit a role owned by another company.
                    if (role != null && role.company_id != companyID)
                        return null;

                    if (role != null || (role != null && roleHeader.role_id == role.role_id))
                    {
                        role.code = roleHeader.code;
                        role.description = roleHeader.description;
                        role.comments = roleHeader.comments;
                        role.active = roleHeader.active;
                        role.show_in_my_team = roleHeader.show_in_my_team;
                        role.is_default_member_role = roleHeader.is_default_member_role;

                        role.last_update = DateTime.Now;
                        role.last_time = DateTime.Now.TimeOfDay;
                        role.last_user = personID;

                        RoleRepo.Update(role);

                        // Reloads the role with its related roles so the reconciliation below
                        // compares against what is stored, not against the object that was just
                        // updated.
                        role = RoleRepo.GetDataDeep(" role_id = " + roleHeader.role_id, null).FirstOrDefault();

                        // Reconciles related roles as a set difference. Stored codes missing from
                        // the submitted list are deleted, and submitted codes missing from storage
                        // are inserted. For example, stored {A, B} and submitted {B, C} deletes A
                        // and inserts C. A null submitted list deletes them all.
                        if (role.relatedRoles != null)
                        {
                            foreach (var prevRelatedRole in role.relatedRoles)
                            {
                                if (roleHeader.relatedRoles != null)
                                {
                                    if (!roleHeader.relatedRoles.Contains(prevRelatedRole))
                                        RoleRepo.DeleteRoleRelatedRole(roleHeader.role_id, prevRelatedRole, companyID);
                                }
                                else
                                {
                                    RoleRepo.DeleteRoleRelatedRole(roleHeader.role_id, prevRelatedRole, companyID);
                                }

                            }
                        }

                        if (roleHeader.relatedRoles != null)
                        {
                            foreach (var updatedRelatedRole in roleHeader.relatedRoles)
                            {
                                if (role.relatedRoles != null)
                                {
                                    if (!role.relatedRoles.Contains(updatedRelatedRole))
                                        InsertRoleRelatedRole(role.role_id, updatedRelatedRole, companyID, personID);
                                }
                                else
                                {
                                    InsertRoleRelatedRole(role.role_id, updatedRelatedRole, companyID, personID);
                                }
                            }
                        }
                    }
                }

                // Removes the cached permissions for this role so the next
                // MapPermissionDetailsToRoles call reloads them. This runs for both new and
                // updated roles.
                if (RoleModulePermissionsCache.ContainsKey(roleHeader.role_id))
                    RoleModulePermissionsCache.Remove(roleHeader.role_id);

                return roleHeader;
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:AdministrationService:SaveRole", "RoleID |" + roleHeader.role_id.ToString());
                return null;
            }
        }


        /// <summary>
        /// Applies the same first two checks as CanSaveRole: either the role has no pcode 600 entry
        /// with a value of 2000 or more, or more than one person-role row exists among the
        /// company's roles returned for code 600. The language argument is not used.
        /// </summary>
        public bool CanDeleteRole(int role_id, int companyID, string language)
        {
           
            if (RoleRepo.GetCompanyRolePermissionsByRoleID(role_id, companyID)
               .Where(p => p.pcode == 600 && p.permission_value_pcode >= 2000).Count() == 0)
            {
                return true;
            }

            string roleIDs = string.Join(",", RoleRepo.GetAtLeastEnableCompanyRolesByRole(600.ToString(), companyID).Select(o => o.role_id).ToList());
            if (RoleRepo.GetPersonCompanyRoleByRoleIDs(companyID, roleIDs).Count() > 1)
                return true;

            return false;
        }

        /// <summary>
        /// Deletes the role, its cache entry and its ticket status and parameter visibility rows,
        /// in that order. A role owned by another company returns false, and an id that matches no
        /// role returns true without doing anything.
        /// </summary>
        public bool DeleteRole(int roleID, int companyID)
        {
            try
            {
                var role = RoleRepo.Find(roleID);

                if (role != null)
                {
                    if (role.company_id != companyID)
                        return false;

                    RoleRepo.Delete(role);
                    if (RoleModulePermissionsCache.ContainsKey(role.role_id))
                        RoleModulePermissionsCache.Remove(role.role_id);
                    ticketStatusRoleVisibleRepo.DeleteStatusRoleAfterDeleteRole(role.role_id, companyID);
                    ticketParamRoleVisibleRepo.DeleteParamAfterDeleteRole(role.role_id, companyID);
                }
                return true;
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:AdministrationService:DeleteRole", "RoleID |" + roleID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Builds a related-role record that stores the related role by its code string rather than
        /// by id, stamps the creation and update user and time, and inserts it. Errors are logged
        /// and give null.
        /// </summary>
        public POCOs.Company.CompanyRoleRelatedRole InsertRoleRelatedRole(int roleID, string relatedRoleCode, int companyID, int personID)
        {
            try
            {
                POCOs.Company.CompanyRoleRelatedRole relatedRole = new POCOs.Company.CompanyRoleRelatedRole()
                {
                    role_id = roleID,
                    company_id = companyID,
                    related_role_code = relatedRoleCode,
                    create_user = personID,
                    create_date = DateTime.Now,
                    last_user = personID,
                    last_update = DateTime.Now
                };

                return RoleRepo.InsertCompanyRoleRelatedRole(relatedRole);
            }
            catch (System.Exception err)
            {

                ErrorHandler.ErrorLog(err.Message, "Data:AdministrationService:InsertRoleRelatedRole", "roleID |" + roleID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Turns a comma-separated id string into the matching items from allPerms, keeping the
        /// order of the string. Ids with no matching item are skipped, and a repeated id adds the
        /// same item twice. For example, "3,9" with no item 9 returns only item 3.
        /// </summary>
        public List<POCOs.Generic_ListItem> GetPermissionsFromTypesString(string commaSepTypes, List<POCOs.Generic_ListItem> allPerms)
        {
            var roleArr = new List<POCOs.Generic_ListItem>();
            foreach (var type in languagefunctions.convertCommaSepStrToIntList(commaSepTypes))
            {
                POCOs.Generic_ListItem node = new POCOs.Generic_ListItem();
                node = allPerms.Where(o => o.id == type).FirstOrDefault();
                if (node != null)
                    roleArr.Add(node);
            }
            return roleArr;
        }
        /// <summary>
        /// Inserts nodes whose permission_id is 0 as new permission rows. Nodes with a non-zero
        /// permission_id update the comments and value of the stored row that matches on both
        /// permission_id and pcode; nodes with no such match are ignored. It then returns the
        /// rebuilt permission tree for the role and removes the role from the cache.
        /// </summary>
        public List<PermissionNode> SaveRolePermissions(int roleID, List<PermissionNode> rolePermissions, int companyID, int personID, string language)
        {

            try
            {
                // Loads the role's stored permission rows once, before the inserts below, so rows
                // inserted in this call cannot be matched by the update loop.
                var allRolePermissions = RoleRepo.GetCompanyRoleModulePermissionsByRoleID(roleID, companyID);

                foreach (var perm in rolePermissions.Where(o => o.permission_id == 0).ToList())
                {
                    POCOs.CompanyRoleModulePermissions role = new POCOs.CompanyRoleModulePermissions()
                    {
                        company_id = companyID,
                        role_id=roleID,
                        pcode = perm.pcode,
                        comments=perm.comments,
                        permission_value_pcode=perm.permission_value_pcode
                    };
                    RoleRepo.InsertCompanyRoleModulePermission(role);
                }

                foreach (var perm in rolePermissions.Where(o => o.permission_id != 0).ToList())
                {
                    POCOs.CompanyRoleModulePermissions role = allRolePermissions.Where(o => o.permission_id == perm.permission_id
                    && o.pcode == perm.pcode ).FirstOrDefault();

                    if (role != null)
                    {
                        role.comments=perm.comments;
                        role.permission_value_pcode = perm.permission_value_pcode;
                        RoleRepo.UpdateCompanyRoleModulePermission(role);
                    }
                }

                // Rebuilds the tree through GetCompanyRolePermissions, so the config filter and
                // ordering apply to the returned value. If that rebuild fails, the result is null
                // even though the writes above were already made.
                var updatedRole = GetCompanyRolePermissions(companyID, language, roleID);
                if (RoleModulePermissionsCache.ContainsKey(roleID))
                    RoleModulePermissionsCache.Remove(roleID);

                return updatedRole;
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:AdministrationService:SaveRolePermissions", "roleID |" + roleID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Passes the check through to the repository; an exception is logged and read as false.
        /// </summary>
        public bool IsDefaultMemberRoleExists(int roleId,int companyId)
        {
            try
            {
                return RoleRepo.IsDefaultMemberRoleExists(roleId,companyId);
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:AdministrationService:IsDefaultMemberRoleExists", "roleID |" + roleId.ToString());
                return false;
            }
        }

        #endregion  

        #region Reminders

        /// <summary>
        /// Stamps audit fields with the login's company and person before the repository update.
        /// Any error is logged and returns null.
        /// </summary>
        public CompanyReminder UpdateReminder(CompanyReminder selectedReminder, LoginInfo LoginUser)
        {
            try
            {
                selectedReminder.setAuditFields(LoginUser.company, LoginUser.person_id);
                return ReminderRepo.UpdateReminder(selectedReminder);
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:AdministrationService:UpdateReminder", "Reminder ID: " + selectedReminder.reminder_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Updates the reminders one at a time. If one throws, the method returns null, but the
        /// reminders updated before it remain written.
        /// </summary>
        public List<CompanyReminder> UpdateReminders(List<CompanyReminder> selectedReminders, LoginInfo LoginUser)
        {
            try
            {
                List<CompanyReminder> updatedReminders = new List<CompanyReminder>();
                foreach (CompanyReminder selectedReminder in selectedReminders)
                {
                    selectedReminder.setAuditFields(LoginUser.company, LoginUser.person_id);
                    updatedReminders.Add(ReminderRepo.UpdateReminder(selectedReminder));
                }
                return updatedReminders;
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:AdministrationService:UpdateReminders", string.Empty);
                return null;
            }
        }


        /// <summary>
        /// Stamps audit fields and asks the repository to mark the reminder deleted; an error is
        /// logged and returns false.
        /// </summary>
        public bool MarkReminderAsDeleted(CompanyReminder selectedReminder, LoginInfo LoginUser)
        {
            try
            {
                selectedReminder.setAuditFields(LoginUser.company, LoginUser.person_id);
                return ReminderRepo.MarkReminderAsDeleted(selectedReminder);
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "Data:AdministrationService:UpdateReminders", string.Empty);
                return false;
            }
        }

        #endregion Reminders

        #region Languages

        /// <summary>
        /// Lists the application languages for the given language code. Errors are logged and
        /// return null.
        /// </summary>
        public List<Language> GetApplicationLanguages(string lang)
        {
            try
            {
                return translationRepo.GetApplicationLanguages(lang);
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "SELMELIN.Data.Services:AdministrationService:GetApplicationLanguages", "");
                return null;
            }
        }
        #endregion

        #region Customization

        /// <summary>
        /// Reads module, page_description, language, page_code and new_language from the paging
        /// filters; a missing filter key makes .value throw and the method return null. Returns one
        /// page of the company's translations for that page. When new_language is true, the same
        /// key/translation pairs are also upserted into the company 0 translator for
        /// selected_new_language before paging.
        /// </summary>
        public object GetCompanyPageTransaltions(PagingQuery Paging, int companyID, string frontPageTranslationPath)
        {
            try
            {
                int totalRecords = 0;
                // Turns the one-based page index into a skip count. For example, page 3 with a
                // page size of 20 skips 40 records.
                int skip = (Convert.ToInt32(Paging.pageIndex) - 1) * Convert.ToInt32(Paging.pageSize);
                string MODULE = EnumExtensions.GetDescription((Modules)Convert.ToInt32(Paging.filter.FirstOrDefault(f => f.key == "module").value));
                string PAGE_DESCRIPTION = Paging.filter.FirstOrDefault(f => f.key == "page_description").value;
                string language = Paging.filter.FirstOrDefault(f => f.key == "language").value;
                string PAGE_CODE = Paging.filter.FirstOrDefault(f => f.key == "page_code").value;
                var translations = TranslatorFactory.GetTranslator(companyID, MODULE, GetValidPageDescription(PAGE_DESCRIPTION), language, PAGE_CODE, TranslatorType.XML, frontPageTranslationPath).getTranslations("en");

                //check for new language insert into translation xml of other comapanies
                bool newLanguage = Convert.ToBoolean(Paging.filter.FirstOrDefault(f => f.key == "new_language").value);
                if (newLanguage)
                {
                    TranslatorFactory.GetTranslator(0, MODULE, GetValidPageDescription(PAGE_DESCRIPTION),
                            Paging.filter.FirstOrDefault(f => f.key == "selected_new_language").value,
                            PAGE_CODE, TranslatorType.XML, frontPageTranslationPath).upSert(translations.ToDictionary(x => x.key, x => x.translation));
                }

                totalRecords = translations.Count();


                // Rounds the page count up with integer arithmetic. For example, 45 records with a
                // page size of 20 gives (45 + 19) / 20 = 3 pages.
                return new
                {
                    totalPages = (totalRecords + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                    totalRecords = totalRecords,
                    data = translations.Skip(skip).Take(Convert.ToInt32(Paging.pageSize))
                };
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "SELMELIN.Data.Services:AdministrationService:GetCompanyPageTransaltions", "");
                return null;
            }
        }

        /// <summary>
        /// With EditAppTranslationPerm, the submitted translation values are first upserted into
        /// the company 0 translator for the page. The company's own translator then receives
        /// company_override values for every key that has a non-blank override now or had one
        /// before. This means clearing an override writes the blank value instead of leaving the
        /// old one. Duplicate keys make ToDictionary throw, so the method returns false.
        /// </summary>
        public bool UpsertCompanyPageTranslations(List<WordTranslation> translations, string page_code, string language, int companyID, string frontPageTranslationPath, bool EditAppTranslationPerm, Modules module, string page_description)
        {
            try
            {
                Dictionary<string, string> dict = null;
                ITranslator translator = null;
                if (EditAppTranslationPerm)
                {
                    translator = TranslatorFactory.GetTranslator(0, module.GetDescription(), GetValidPageDescription(page_description), language, page_code, TranslatorType.XML, frontPageTranslationPath);
                    dict = translations.ToDictionary(x => x.key, x => x.translation);
                    translator.upSert(dict);
                }
                translator = TranslatorFactory.GetTranslator(companyID, module.GetDescription(), GetValidPageDescription(page_description), language, page_code, TranslatorType.XML, frontPageTranslationPath);

                //Broadest txl filter ..recieves entire dict obj and if not empty upserts updated value
                var currentCompanyXMLtranslations = translator.getTranslations("en").Where(x => !string.IsNullOrWhiteSpace(x.company_override)).ToDictionary(x => x.key, x => x.translation);
                dict = translations.Where(x => !string.IsNullOrWhiteSpace(x.company_override) || currentCompanyXMLtranslations.ContainsKey(x.key)).ToDictionary(
                                        x => x.key, x => x.company_override);

                translator.upSert(dict);

                return true;
            }
            catch (System.Exception err)
            {
                ErrorHandler.ErrorLog(err.Message, "SELMELIN.Data.Services:AdministrationService:UpsertCompanyPageTranslations", "");
                return false;
            }
        }

        /// <summary>
        /// Strips the " (BACK)" and " (FRONT)" suffixes so the description matches the navigation
        /// entry. For example, "Orders (BACK)" becomes "Orders".
        /// </summary>
        private string GetValidPageDescription(string data)
        {
            //because of nav xml include entry pg desc WITHOUT (front|back) use this method to get it..fix for default orders
            return data.Replace(" (BACK)", "").Replace(" (FRONT)", "");
        }

        /// <summary>
        /// Adds company_id and user_id equality filters to the caller's Paging.filter list, which
        /// changes that list in place, and then runs the paged store search and the total count
        /// with the same filter. There is no try/catch, so a missing user_id filter or a
        /// non-numeric page value throws to the caller.
        /// </summary>
        public object SearchUserStores(PagingQuery Paging, int companyID)
        {
            SearchEngine searchEngine = new SearchEngine(db);
            string filtertext = string.Empty;
            dynamic userStores;
            int totalCount;
            dynamic filterParams = new ExpandoObject();
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            // Copies the user_id filter value into a new FilterNode built in the same form as the
            // company_id one.
            Paging.filter.Add(new FilterNode(Paging.filter.FirstOrDefault(x => x.key == "user_id").value, "user_id", "equals", ""));
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("store_description") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false,
            };

            if (Paging.filter.Count > 0)
            {
                searchEngine.FiltersAndWhere(ref filterParams, ref filtertext, Paging);
                userStores = userStoresRepo.GetData(filterParams, filtertext, pagingParams: pagingParams);
                totalCount = userStoresRepo.GetTotalCount(filterParams, filtertext, pagingParams: pagingParams);
            }
            else
            {
                totalCount = userStoresRepo.GetTotalCount(null, pagingParams);
                userStores = userStoresRepo.GetData(null, pagingParams).ToList();
            }
            // Page count is rounded up as in GetCompanyPageTransaltions.
            return new
            {
                totalPages = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalRecords = totalCount,
                data = userStores
            };
        }

        #endregion
        #region Batch Creation 
        /// <summary>
        /// Adds a status to each record's ImportStatus for every failed check: email format, email
        /// already used, password rules, username already used, store code unknown to the company,
        /// and role unknown to the company. The original list is returned with its statuses filled
        /// in. Any exception returns null without being logged.
        /// </summary>
        public object ValidateUserBatchImport(List<UserBatchImport> excel, int companyID)
        {
            try
            {
                PersonManager personManager = new PersonManager(db);
                ICollection<UserBatchImport> records = null;

                // When the list holds duplicates by Equals, checks run over a HashSet of the
                // distinct elements; otherwise they run over the list itself.
                if (excel.Count != excel.Distinct().Count())
                    records = new HashSet<UserBatchImport>(excel);   // set of unique elements
                else
                    records = excel;
                foreach (var record in records)
                {
                    //check email 
                    if (!new System.ComponentModel.DataAnnotations.EmailAddressAttribute().IsValid(record.Email))
                        record.ImportStatus.Add(_Enums.ImportStatus.InvalidEmail);

                    // check if email exists in db. if person_id greater than 1
                    if (personManager.GetIDfromEmail(record.Email) > 1)
                        record.ImportStatus.Add(_Enums.ImportStatus.EmailExists);

                    // validate password
                    var PasswordValidator = new PasswordValidator
                    {
                        RequiredLength = 6,
                        RequireNonLetterOrDigit = true,
                        RequireDigit = true,
                        RequireLowercase = true,
                        RequireUppercase = true,
                    };
                    if (PasswordValidator.ValidateAsync(record.Password).Result != IdentityResult.Success)
                        record.ImportStatus.Add(_Enums.ImportStatus.InvalidPassword);

                    //check username
                    if (personManager.GetIDfromUsername(record.Username) > 1)
                        record.ImportStatus.Add(_Enums.ImportStatus.UsernameExists);

                    //Check Store Code
                    if (!personManager.GetStoreCodes(companyID).Any(codes => codes == record.StoreCode))
                        record.ImportStatus.Add(_Enums.ImportStatus.StoreCodeNotExists);

                    //Check Role
                    if (!personManager.GetCompanyRoles(companyID).Any(codes => string.Equals(codes, record.Role, StringComparison.CurrentCultureIgnoreCase)))
                        record.ImportStatus.Add(_Enums.ImportStatus.RoleNotExists);

                }
                return excel;
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        #endregion

        #region  Users Bridge Map 
        /// <summary>
        /// Deletes through the repository and returns true; errors are not caught.
        /// </summary>
        public bool DeleteUsersBridgeMap(UsersBridgeMapRecord record)
        {
            usersBridgeMapRepo.Delete(record);
            return true;
        }

        /// <summary>
        /// Inserts or updates a users-bridge mapping, keeping source_category unique. Returns the
        /// repository result, or null when the mapping's source_category is already used by another
        /// record.
        /// </summary>
        public UsersBridgeMapRecord AddUpdateUsersBridgeMap(UsersBridgeMapRecord record, int personID, int companyID)
        {
            // backstop trim
            if (!string.IsNullOrEmpty(record.source_category)) { record.source_category = record.source_category.Trim(); }
            if (!string.IsNullOrEmpty(record.selmelin_role)) { record.selmelin_role = record.selmelin_role.Trim(); }

            var previous = GetUserBridgeMapRecordBySource(record.source_category);

            // Editing is allowed when no record has this source category, or when the only one is
            // this same record. Creating is allowed only when none exists. For example, with
            // record 7 holding "X", saving record 7 with "X" updates it, while a new record with
            // "X" returns null.
            bool editMode = previous.Count == 0 || (previous.Count == 1 && previous[0].category_id == record.category_id);
            bool creationMode = previous.Count == 0;

            // A category_id above 0 means an existing record, and one below 1 means a new one; the
            // non-short-circuit & gives the same result here because both sides are plain bools.
            if (record.category_id > 0 & editMode)
            {
                record.last_user = personID;
                return usersBridgeMapRepo.Update(record);
            }
            else if (record.category_id < 1 & creationMode)
            {
                record.create_user = personID;
                record.company_id = companyID;
                return usersBridgeMapRepo.Insert(record);
            }

            return null;

        }

        public List<UsersBridgeMapRecord> GetUserBridgeMapRecordBySource(string source)
        {
            return usersBridgeMapRepo.GetUserBridgeMapRecordBySource(source);
        }

        public List<UsersBridgeMapRecord> GetUserBridgeMapRecordByRole(string role)
        {
            return usersBridgeMapRepo.GetUserBridgeMapRecordByRole(role);
        }

        /// <summary>
        /// Reads previously imported rows through PersonManager; any exception returns null without
        /// being logged.
        /// </summary>
        public List<UserBatchImport> GetImportedValues()
        {
            try
            {
                PersonManager personManager = new PersonManager(db);
                return personManager.GetImportedValues();
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        #endregion
    }
}
