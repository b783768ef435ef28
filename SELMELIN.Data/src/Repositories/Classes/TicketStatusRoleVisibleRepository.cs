/*
 * Keeps, for each custom ticket status, one row per company role that may see it, keyed by
 * (custom_status_id, role_id). An allow_selection flag says whether that role may also pick the
 * status. Role lists come from a CompanyRoleRepository and status lists from a
 * TicketStatusRepository, both built from the same connection settings or context. Results are
 * tuples whose Item1 lists visible roles and Item2 lists selectable roles, with {-1} standing for
 * all roles. Other methods sync the rows with every role and react to role creation or deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using BTInfra.Data;
using log4net;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data.Repositories.Classes
{
    public class TicketStatusRoleVisibleRepository : DapperRepository<TicketStatusRoleVisible>
    {
        public CompanyRoleRepository roleRepo;
        public TicketStatusRepository ticketStatusRepo;

        public TicketStatusRoleVisibleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) {
            roleRepo = new CompanyRoleRepository(connstr, providerName, "role_id");
            ticketStatusRepo = new TicketStatusRepository(connstr, providerName, "custom_status_id");
        }

        public TicketStatusRoleVisibleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) {
            roleRepo = new CompanyRoleRepository(ctx, "role_id");
            ticketStatusRepo = new TicketStatusRepository(ctx, "custom_status_id");
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	custom_status_id,role_id,create_date,create_user,last_update,last_user,company_id,allow_selection
                        FROM company_ticket_status_role_visible {where} {orderby};";
            }

        }

        public override string countSql {
            
            get
            {
                return @"SELECT count(custom_status_id) FROM company_ticket_status_role_visible {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO company_ticket_status_role_visible(custom_status_id,role_id,create_date,create_user,last_update,last_user,company_id,allow_selection)
						VALUES ( :custom_status_id, :role_id, now(), :create_user, now(), :last_user, :company_id, :allow_selection)
                        RETURNING custom_status_id,role_id,create_date,create_user,last_update,last_user,company_id,allow_selection;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only last_update, last_user and allow_selection change. Visibility itself is
                // changed by inserting or deleting rows.
                return @"UPDATE company_ticket_status_role_visible 
                            SET last_update=now(),
                            last_user=:last_user,
                            allow_selection=:allow_selection
                         WHERE custom_status_id=:custom_status_id AND role_id=:role_id
                            RETURNING custom_status_id,role_id,create_date,create_user,last_update,last_user,company_id,allow_selection;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM company_ticket_status_role_visible WHERE custom_status_id=:custom_status_id AND role_id=:role_id;";
            }
        }

        /// <summary>
        /// If the status has a row for as many roles as the company has, Item1 is {-1}. In that
        /// case Item2 is {-1} when every row allows selection, or else the selectable role ids.
        /// Example: with roles 1, 2 and 3 and allow_selection true, false, true, the result is
        /// ({-1}, {1, 3}). With rows only for roles 1 and 2, both lists hold explicit ids.
        /// </summary>
        public Tuple<List<int>, List<int>> GetRoleIDsStatusRolesVisibility(int custom_status_id, int companyID)
        {
            List<TicketStatusRoleVisible> tsrve = GetData("custom_status_id=" + custom_status_id + " and company_id=" + companyID).ToList();
            int roleC = roleRepo.GetTotalCount("company_id=" + companyID);

            if (tsrve.Count == roleC)
            {
                if(tsrve.Any(x=>x.allow_selection == false))
                {
                    return Tuple.Create( new List<int>() { -1 }, tsrve.Where(i=>i.allow_selection).Select(x=>x.role_id).ToList());
                }
                else
                {
                    return Tuple.Create(new List<int>() { -1 }, new List<int>() { -1 });
                }
            }
            else
                return Tuple.Create(tsrve.Select(x=>x.role_id).ToList(), tsrve.Where(i=>i.allow_selection).Select(x=>x.role_id).ToList());
        }

        /// <summary>
        /// Makes the status visible to every company role. A role may select it when
        /// RoleIDsSelection lists its id or contains -1. Existing rows are updated only when their
        /// flag differs, and rows for roles outside the company's list are deleted.
        /// </summary>
        public Tuple<List<int>, List<int>> InsertAllStatusRoles(int custom_status_id, List<int> RoleIDsSelection, int personID, int companyID)
        {
            List<CompanyRole> realRoles = roleRepo.GetCompanyRolesByCompanyID(companyID);
            List<TicketStatusRoleVisible> actualStatusRoles = GetData("custom_status_id=" + custom_status_id + " and company_id=" + companyID).ToList();

            List<int> default_selection_rolID = new List<int>();

            foreach (CompanyRole role in realRoles)
            {
                if (!actualStatusRoles.Any(x=>x.role_id == role.role_id))
                {
                    // -1 in RoleIDsSelection grants selection to every inserted row.
                    Insert(new TicketStatusRoleVisible() { company_id = companyID, custom_status_id = custom_status_id, role_id = role.role_id, create_user = personID, last_user = personID, allow_selection = RoleIDsSelection.Any(x=>x==role.role_id || x==-1) });
                    // Only explicitly listed ids are collected here. The -1 case is handled when
                    // the result is built.
                    if(RoleIDsSelection.Any(x=>x==role.role_id)){
                        default_selection_rolID.Add(role.role_id);
                    }
                }
                else
                {
                    // FirstOrDefault cannot be null here, because this branch runs only when a row
                    // with this role_id exists.
                    if(actualStatusRoles.Where(x=>x.role_id == role.role_id).FirstOrDefault().allow_selection != RoleIDsSelection.Any(x=>x==role.role_id || x==-1))
                    {
                        // The entity carries exactly the values updateSql binds: the key pair,
                        // last_user and the flag.
                        Update(new TicketStatusRoleVisible() {custom_status_id = custom_status_id, role_id = role.role_id, last_user = personID, allow_selection = RoleIDsSelection.Any(x=>x==role.role_id || x==-1) });
                    }

                    if(RoleIDsSelection.Any(x=>x==role.role_id)){
                        default_selection_rolID.Add(role.role_id);
                    }

                    if (actualStatusRoles.Count > 0)
                    {
                        actualStatusRoles.RemoveAll(x => x.role_id == role.role_id);
                    }
                }
            }

            // What is left here are rows for roles the company no longer has.
            foreach(TicketStatusRoleVisible psrolvis in actualStatusRoles)
            {
                Delete(psrolvis);
            }

            // Example: with roles {1, 2, 3} and RoleIDsSelection {2}, roles 1 and 3 get
            // allow_selection false and 2 gets true, and the result is ({-1}, {2}). With {-1}, all
            // three may select, and the result is ({-1}, {-1}).
            return Tuple.Create(new List<int>() { -1 }, RoleIDsSelection.Any(x=>x == -1) ? new List<int>() { -1 } : default_selection_rolID);
        }

        /// <summary>
        /// Gives the new role a selectable row for each status that was visible to every other
        /// role; rolesC already counts the new role. This loop runs over all of the company's
        /// statuses, so a status with no rows has a count of 0. That status gets a row only when
        /// the new role is the company's only role.
        /// </summary>
        public void InsertStatusRoleAfterCreateNewRole(int roleID, int personID, int companyID)
        {
            int rolesC = roleRepo.GetTotalCount("company_id=" + companyID);

            List<CompanyTicketStatus> allStatus = ticketStatusRepo.GetData("company_id=" + companyID).ToList();
            List<TicketStatusRoleVisible> preExistantTSRV = GetData(" company_id = " + companyID).ToList();

            foreach (CompanyTicketStatus st in allStatus)
            {
                // Runs one count query per status.
                int statusc = GetTotalCount("custom_status_id=" + st.custom_status_id + " and company_id=" + companyID);

                if (rolesC == (statusc + 1))
                {
                    Insert(new TicketStatusRoleVisible() { company_id = companyID, custom_status_id = st.custom_status_id, role_id = roleID, create_user = personID, last_user = personID, allow_selection = true });
                }
            }
        }

        /// <summary>
        /// Each row is deleted by its (custom_status_id, role_id) key.
        /// </summary>
        public void DeleteStatusRoleAfterDeleteRole(int roleID, int companyID)
        {
            List<TicketStatusRoleVisible> status_roles = GetData("role_id=" + roleID + " and company_id=" + companyID).ToList();

            foreach (TicketStatusRoleVisible tsrv in status_roles)
            {
                Delete(tsrv);
            }
        }
    }
}
