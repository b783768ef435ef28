/*
 * Stores member groups in the mag_member_group table and reads them through mag_member_group_view,
 * which adds a members column. Besides the base-class SQL templates, it offers an upsert chosen by
 * whether the id is 0, and a soft delete that only sets is_deleted. It also has a dropdown list of
 * the company's active, non-deleted groups. Titles are escaped before they go into quoted
 * literals.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Dapper;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class MemberGroupRepository : DapperRepository<MemberGroup>
    {
        public MemberGroupRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public MemberGroupRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,title,members,active,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_member_group_view {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_member_group_view {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_member_group(title,active,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:active,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,active,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // This template changes only title and active, so last_update, last_user and
                // is_deleted stay as they were; UpsertMemberGroup also writes those columns.
                return @"UPDATE mag_member_group 
                            SET title=:title,
                                active=:active
                         WHERE id=:id
                            RETURNING id,title,active,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_member_group WHERE id=:id;";
            }
        }

        /// <summary>
        /// personID is the acting user written to create_user and last_user. Returns the row from
        /// RETURNING *, or the default if none comes back.
        /// </summary>
        public MemberGroupDetail UpsertMemberGroup(MemberGroupDetail data, int personID, int companyID)
        {
            string addSQL = string.Empty;
            if (data.id == 0)
            {
                addSQL = string.Format(@"INSERT INTO mag_member_group(title,active,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}','{5}')
                        RETURNING *;",
                        EscapeSqlText(data.title), data.active,personID,personID, companyID, data.is_deleted);
            }
            else
            {
                // The update path can also flag the group as deleted through data.is_deleted, and
                // it stamps last_update with now().
                addSQL = string.Format(@"UPDATE mag_member_group 
                            SET title='{0}',
                                active='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;",
                    EscapeSqlText(data.title),
                    data.active,
                    personID,
                    data.is_deleted,
                    data.id
                    );
            }


            return this.QueryContext<MemberGroupDetail>(addSQL).FirstOrDefault();
        }

        /// <summary>
        /// Soft delete: the row stays, with is_deleted set to true, and its membership rows in
        /// mag_member_group_member are not touched here. An id of 0 does nothing, and the given id
        /// is returned either way.
        /// </summary>
        public int DeleteMemberGroup(int segmentId)
        {
            string addSQL = string.Empty;
            if (segmentId != 0)
            {
                addSQL = string.Format(@"UPDATE mag_member_group SET is_deleted = true WHERE id = {0};",
                        segmentId);
                this.ExecuteQuery(addSQL);
            }

            return segmentId;
        }

        public List<SELMELIN.POCOs.Generic_DropdownList> GetMemberGroupList(int company_id)
        {
            List<SELMELIN.POCOs.Generic_DropdownList> obj = new List<SELMELIN.POCOs.Generic_DropdownList>();
            // IS NOT TRUE also keeps groups whose is_deleted is null, which a plain is_deleted =
            // false would drop.
            string selectSQL = string.Format(@"SELECT id,title FROM mag_member_group WHERE company_id = {0} and active = true and is_deleted IS NOT TRUE;",
                       company_id);
            foreach (MemberGroupDetail i in this.QueryContext<MemberGroupDetail>(selectSQL).ToList())
            {
                obj.Add(new SELMELIN.POCOs.Generic_DropdownList() {
                    value = i.id,
                    text = i.title
                });
            }
            return obj;
        }

        /// <summary>
        /// Doubles each single quote so a title such as Bob's stays one literal, Bob''s; a null
        /// title becomes an empty string.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
