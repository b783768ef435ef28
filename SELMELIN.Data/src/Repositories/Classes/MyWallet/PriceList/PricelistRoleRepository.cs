/*
 * Keeps the rows that assign a price list to targets. role_id holds the target's id and
 * pricelist_detail_id holds the target type code. UpsertpricelistRole inserts or updates by id,
 * and DeletePriceListRole flags every row of a header as deleted. GetpricelistrolesList joins
 * person and company-role names onto the rows and labels each with a type name for display.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.PriceList;
using SELMELIN.Utilities;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.PriceList
{
    public class PriceListRoleRepository : DapperRepository<PriceListRoles>
    {
        public PriceListRoleRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public PriceListRoleRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                return "SELECT	* FROM mywallet_pricelists_roles {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM mywallet_pricelists_roles {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // is_deleted is not among the insert columns, so the value UpsertpricelistRole
                // sets on data never reaches this statement.
                return @"INSERT INTO mywallet_pricelists_roles(pricelist_header_id,create_date,create_user,last_update,last_user,company_id,role_id,IsActive,pricelist_detail_id)
						VALUES (:pricelist_header_id,now(),:create_user,now(),:last_user,:company_id,:role_id,:IsActive,:pricelist_detail_id)
                        RETURNING id,pricelist_header_id,create_date,create_user,last_update,last_user,company_id,role_id,IsActive,pricelist_detail_id;";
            }
        }
        public override string updateSql
        {
            get
            {
                // pricelist_header_id and company_id are not in the SET list, so a role row cannot
                // move to another price list or company.
                return @"UPDATE mywallet_pricelists_roles 
                            SET role_id=:role_id,pricelist_detail_id=:pricelist_detail_id,last_update =:last_update,last_user =:last_user,IsActive=:IsActive
                         WHERE id=:id
                            RETURNING id,pricelist_header_id,create_date,create_user,last_update,last_user,company_id,is_deleted,role_id,IsActive,pricelist_detail_id;";
            }
        }
        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mywallet_pricelists_roles WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 stamps company, creator and timestamps before Insert. Any other id stamps
        /// only last_update and last_user before Update. The result is rebuilt from the entity the
        /// base call returns.
        /// </summary>
        public PriceListRoles_Detail UpsertpricelistRole(PriceListRoles_Detail data, int personID, int companyID)
        {
            PriceListRoles result = new PriceListRoles();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                result = new PriceListRoles(data);
                result = Insert(result);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new PriceListRoles(data);
                result = Update(result);
            }
            return new PriceListRoles_Detail(result);
        }
        /// <summary>
        /// The id is a header id, not a role row id: every role row of that price list gets
        /// is_deleted set at once. An id of 0 is skipped.
        /// </summary>
        public int DeletePriceListRole(int id)
        {
            var deleteQuery = string.Empty;
            if (id != 0)
            {
                deleteQuery = string.Format("UPDATE mywallet_pricelists_roles SET is_deleted = true WHERE pricelist_header_id = {0};", id);
                ExecuteQuery(deleteQuery);
            }
            return id;
        }

        /// <summary>
        /// Each non-deleted role row of the company becomes an entry whose value is the row id. The
        /// rows are read through PriceListHeader_Detail.
        /// </summary>
        public List<Generic_DropdownList> GetPriceListRoleList(int company_id)
        {
            var itemlist = new List<Generic_DropdownList>();
            var qry = string.Format("SELECT id,target_type FROM mywallet_pricelists_roles WHERE company_id = {0} and is_deleted = false;", company_id);
            var roleList = QueryContext<PriceListHeader_Detail>(qry).ToList();
            foreach (var item in roleList)
            {
                itemlist.Add(new Generic_DropdownList() { value = item.id, text = item.pricelist_description });
            }
            return itemlist;
        }
        /// <summary>
        /// A non-positive id gives an empty object, no row gives null, and an exception is logged
        /// and gives null.
        /// </summary>
        public PriceListRoles_Detail GetPricelistEntries(int id, int companyID)
        {
            try
            {
                var result = new PriceListRoles_Detail();
                if (id > 0)
                {
                    var qry = "SELECT c.* FROM mywallet_pricelists_roles c WHERE id = " + id;
                    result = QueryContext<PriceListRoles_Detail>(qry).FirstOrDefault();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListRoleRepository:GetEntries", "id: " + id);
                return null;
            }
        }

        /// <summary>
        /// Builds the display list for one header from two queries merged into query2. The first
        /// covers person targets and the second covers company-role targets. A non-positive id
        /// gives an empty list, and an exception is logged and gives null.
        /// </summary>
        public List<PriceListRoles_Detail> GetpricelistrolesList(int id, int companyID)
        {
            try
            {
                var type = "";
                var result = new List<PriceListRoles_Detail>();
                var query1 = new List<PriceListRoles_Detail>();
                var query2 = new List<PriceListRoles_Detail>();
                var query3 = new List<PriceListRoles_Detail>();


                if (id > 0)
                {
                    // Joins on person_id = role_id for every non-deleted row of the header,
                    // whatever its type code, and takes the username as person_name.
                    var qry3 = "SELECT mywallet_pricelists_roles.id,mywallet_pricelists_roles.role_id as target_id,mywallet_pricelists_roles.role_id,mywallet_pricelists_roles.pricelist_header_id,mywallet_pricelists_roles.pricelist_detail_id as type,person.username as person_name FROM mywallet_pricelists_roles  join person  on person.person_id = mywallet_pricelists_roles.role_id WHERE mywallet_pricelists_roles.is_deleted =false and pricelist_header_id = " + id;
                    query2 = QueryContext<PriceListRoles_Detail>(qry3).ToList();
                    // Joins company_role for rows whose type code is 2 and takes the role
                    // description as person_name. A type-2 row whose role_id also matches a person
                    // id therefore appears twice, once from each query.
                    var qry = "SELECT mywallet_pricelists_roles.id,mywallet_pricelists_roles.pricelist_detail_id as type,mywallet_pricelists_roles.role_id as target_id,mywallet_pricelists_roles.role_id,mywallet_pricelists_roles.pricelist_header_id,company_role.description as person_name FROM mywallet_pricelists_roles inner join company_role  on company_role.role_id = mywallet_pricelists_roles.role_id WHERE pricelist_header_id = " + id + " and mywallet_pricelists_roles.is_deleted = false and mywallet_pricelists_roles.pricelist_detail_id = 2";
                    query3 = QueryContext<PriceListRoles_Detail>(qry).ToList();
                    if (query3.Count > 0)
                    {
                        for (var i = 0; i < query3.Count; i++)
                        {
                            query2.Add(query3[i]);
                        }
                    }
                    // type is reassigned for every row, so no label carries over. A row whose type
                    // is MyWalletTargetType.User gets "User", Group gets "Group", and any other
                    // code falls to "Store". For example, a User row with role_id 7 yields
                    // target_id 7, that person's username and type_name "User".
                    if (query2 != null && query2.Count > 0)
                    {
                        foreach (var item in query2)
                        {
                            if (item.type == (int)Enums.MyWalletTargetType.User) { type = "User"; }
                            else if (item.type == (int)Enums.MyWalletTargetType.Group) { type = "Group"; }
                            else { type = "Store"; }
                            result.Add(new PriceListRoles_Detail()
                            {
                                id = item.id,
                                role_id = item.role_id,
                                target_id = item.target_id,
                                pricelist_header_id = item.pricelist_header_id,
                                type = item.type,
                                person_name = item.person_name,
                                type_name = type
                            });
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Log the exception
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PriceListRoleRepository:GetpricelistrolesList", "id: " + id);
                return null;
            }
        }
    }
}
