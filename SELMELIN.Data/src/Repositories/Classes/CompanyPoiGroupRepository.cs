/*
 * Keeps a company's POI groups in three tables: company_group_poi_header holds one row per group,
 * company_group_poi_detail holds the POIs in each group, and company_group_poi_user holds the user
 * assignments. The overridden SQL properties cover the header table. The extra methods build their
 * own statements for details and users, mostly by formatting values straight into the SQL text and
 * running it through QueryContext. Deletes on all three tables are soft: they set is_deleted and
 * stamp last_user, and the reads that filter on is_deleted = false skip those rows. Only the user
 * lookup by group id binds its value through Dapper on the context's connection.
 */
using System.Linq;
using System.Collections.Generic;

using Dapper;
using SynoTo.Data.Dapper;

using SELMELIN.POCOs;
using SELMELIN.POCOs.Notifications;

namespace SELMELIN.Data.Repositories.Classes
{
    public class CompanyPoiGroupRepository : DapperRepository<PoiGroup>
    {
        public CompanyPoiGroupRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
          
        }

        public CompanyPoiGroupRepository(DapperContext ctx, string keyColumn)
          : base(ctx, keyColumn)
        {
        } 

        public override string selectSql
        {
            get
            {
                // No is_deleted filter is built in, so hiding soft-deleted groups is left to the
                // {where} text.
                return @"SELECT	company_group_poi_id,code,title,description,comments,company_id,create_user,create_date,last_user,last_update,is_deleted
                        FROM company_group_poi_header {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(company_group_poi_id) FROM company_group_poi_header {where}";
            }
        }

        public override string insertSql
        {
            get
            {
                // is_deleted comes from the entity, create_date and last_update come from now(),
                // and the new row comes back with its generated company_group_poi_id.
                return @"INSERT INTO company_group_poi_header( code,title,description,comments,company_id,create_user,create_date,last_user,last_update,is_deleted)
						VALUES ( :code, :title, :description, :comments, :company_id, :create_user, now(), :last_user,now(),:is_deleted)
                        RETURNING company_group_poi_id,code,title,description,comments,company_id,create_user,create_date,last_user,last_update,is_deleted";
            }
        }

        public override string updateSql
        {
            get
            {
                // Overwrites code, title, description and comments; company_id, is_deleted and the
                // create fields keep their values.
                return @"UPDATE company_group_poi_header SET code=:code,title=:title,description=:description,comments=:comments,last_user=:last_user,last_update=now()
							WHERE company_group_poi_id=:company_group_poi_id;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Soft delete: the row stays and is flagged, and last_update comes from the caller
                // rather than now().
                return @"
                    UPDATE company_group_poi_header SET is_deleted = true,last_update=:last_update,last_user=:last_user where company_group_poi_id = :company_group_poi_id
                ";
            }
        }

        public PoiGroupDetail InsertPoiInPoiGroup(PoiGroupDetail poi)
        {
            // Values are formatted into the SQL as text, and is_deleted prints as True or False,
            // which PostgreSQL reads as a boolean. Unlike InsertPoiToPoiGroup, this method keeps
            // the caller's is_deleted.
            string sql = string.Format(@"INSERT INTO company_group_poi_detail( company_group_poi_id,poi_id,company_id,is_deleted,create_date,create_user,last_update,last_user)
						VALUES ( {0}, {1}, {2}, {3}, now(), {4}, now(), {5}) RETURNING * ;", poi.company_group_poi_id, poi.poi_id, poi.company_id, poi.is_deleted,poi.create_user, poi.last_user);
            // RETURNING * sends back the inserted row with its new company_group_poi_detail_id;
            // FirstOrDefault gives null if no row comes back.
            return this.QueryContext<PoiGroupDetail>(sql).FirstOrDefault();
        }


        public List<PoiGroupDetail> GePoiGroupDetailsByGroupID(int company_group_poi_id)
        {
            // Lists only the POIs still active in the group; an unknown group gives an empty list.
            string sql = string.Format(@"SELECT * FROM company_group_poi_detail WHERE company_group_poi_id = {0} AND is_deleted = false;", company_group_poi_id);
            return this.QueryContext<PoiGroupDetail>(sql).ToList();

        }

        public PoiGroupDetail GePoiGroupPoiDetailsID(int company_group_poi_detail_id)
        {
            string sql = string.Format(@"SELECT * FROM company_group_poi_detail WHERE company_group_poi_detail_id = {0};", company_group_poi_detail_id);
            return this.QueryContext<PoiGroupDetail>(sql).FirstOrDefault();

        }

        /// <summary>
        /// Matches deleted and active detail rows alike, so a POI removed by DeletePoiToPoiGroup
        /// still gives true here.
        /// </summary>
        public bool PoiExistsFromPoiGroupDetail(int company_group_poi_id,int poi_id)
        {
            string sql = string.Format(@"SELECT * FROM company_group_poi_detail WHERE company_group_poi_id = {0} AND poi_id= {1};"
                ,company_group_poi_id,poi_id);
            var detail = this.QueryContext<PoiGroupDetail>(sql).FirstOrDefault();
            // Any matching row gives true, even when there are duplicates; only the absence of a
            // row gives false.
            return detail != null ? true : false;
        }


        public PoiGroupUser InsertUserToPoiGroup(PoiGroupUser GroupUser)
        {
            // is_deleted is always inserted as false, and both timestamps come from now().
            string sql = string.Format(@"INSERT INTO company_group_poi_user( user_id,company_group_poi,create_user,create_date,last_update,last_user,company_id,is_deleted)
						VALUES ( {0}, {1}, {2}, now(), now(), {3}, {4}, false) RETURNING * ;", 
                        GroupUser.user_id, GroupUser.company_group_poi, GroupUser.create_user, GroupUser.last_user, GroupUser.company_id);
            return this.QueryContext<PoiGroupUser>(sql).FirstOrDefault();
        }

        public PoiGroupUser UpdateUserToPoiGroup(PoiGroupUser GroupUser)
        {
            // Rewrites the user and the group of the assignment identified by
            // company_group_poi_user.
            string sql = string.Format(@"UPDATE company_group_poi_user SET user_id= {0},company_group_poi= {1},last_user= {2},last_update= now()
							WHERE company_group_poi_user= {3};", GroupUser.user_id, GroupUser.company_group_poi, GroupUser.last_user, GroupUser.company_group_poi_user);
            this.QueryContext<PoiGroupUser>(sql);
            // Returns the argument as passed, so the last_update set by the database does not
            // appear in it.
            return GroupUser;
        }

        public bool DeleteUserToPoiGroup(PoiGroupUser GroupUser)
        {
            // Soft delete; the method returns true whenever the call does not throw, whether or
            // not a row matched.
            string sql = string.Format(@"UPDATE company_group_poi_user SET last_update = now(),last_user={0},is_deleted = true where company_group_poi_user = {1};", 
                GroupUser.last_user, GroupUser.company_group_poi_user);
            this.QueryContext(sql);

            return true;
        }

        public PoiGroupUser GetPoiGroupUserByID(int company_group_poi_user)
        {
            string sql = string.Format(@"SELECT * FROM company_group_poi_user WHERE company_group_poi_user = {0};", company_group_poi_user);
            return this.QueryContext<PoiGroupUser>(sql).FirstOrDefault();
        }

        public PoiGroupUser GetPoiGroupUserByGroupID(int company_group_poi)
        {
            string sql = @"SELECT * FROM company_group_poi_user WHERE company_group_poi = :company_group_poi AND is_deleted = false;";
            // Takes the first active assignment found for the group, or null when there is none;
            // the group id is sent as a bound Dapper parameter.
            return this.context.conn.Query<PoiGroupUser>(sql, new { company_group_poi = company_group_poi }).FirstOrDefault();
        }


        public PoiGroupDetail InsertPoiToPoiGroup(PoiGroupDetail GroupPoi)
        {
            // Same insert as InsertPoiInPoiGroup, except that is_deleted is fixed to false
            // whatever the entity holds.
            string sql = string.Format(@"INSERT INTO company_group_poi_detail( company_group_poi_id,poi_id,company_id,is_deleted,create_date,create_user,last_update,last_user)
						VALUES ( {0}, {1}, {2}, false, now(), {3}, now(), {4}) RETURNING * ;", GroupPoi.company_group_poi_id, GroupPoi.poi_id,
                        GroupPoi.company_id, GroupPoi.create_user, GroupPoi.last_user);
            return this.QueryContext<PoiGroupDetail>(sql).FirstOrDefault();
        }

        public PoiGroupDetail UpdatePoiToPoiGroup(PoiGroupDetail GroupPoi)
        {
            // Can move a detail row to another group or another POI; as with the user update, the
            // input object is returned without reading the row again.
            string sql = string.Format(@"UPDATE company_group_poi_detail SET company_group_poi_id= {0},poi_id= {1},last_user= {2},last_update= now()
							WHERE company_group_poi_detail_id= {3};", GroupPoi.company_group_poi_id, GroupPoi.poi_id, GroupPoi.last_user, GroupPoi.company_group_poi_detail_id);
            this.QueryContext<PoiGroupDetail>(sql);
            return GroupPoi;
        }

        public bool DeletePoiToPoiGroup(PoiGroupDetail GroupPoi)
        {
            // Flags the detail row as deleted, which hides it from GePoiGroupDetailsByGroupID but
            // not from PoiExistsFromPoiGroupDetail.
            string sql = string.Format(@"UPDATE company_group_poi_detail SET last_update = now(),last_user={0},is_deleted = true where company_group_poi_detail_id = {1};",
                GroupPoi.last_user, GroupPoi.company_group_poi_detail_id);
            this.QueryContext(sql);

            return true;
        }
    }
}
