/*
 * Manages the rows that link a person to a member group in mag_member_group_member. The overridden
 * properties give parameterized SQL to the generic repository base. The other methods format ids
 * straight into SQL and run it with QueryContext, or with ExecuteQuery for the delete. Removing a
 * membership deletes the row outright rather than setting is_deleted, and none of the reads filter
 * on is_deleted.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine;
using System.Collections.Generic;
using System.Linq;
using RestSharp;
using Dapper;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class MemberGroupMemberRepository : DapperRepository<MemberGroupMember>
    {
        public MemberGroupMemberRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public MemberGroupMemberRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,person_id,member_group_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_member_group_member {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_member_group_member {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_member_group_member(person_id,member_group_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:person_id,:member_group_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,person_id,member_group_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // last_update is bound from the caller's value, unlike UpsertMemberGroupMember,
                // which uses now().
                return @"UPDATE mag_member_group_member 
                            SET person_id=:person_id,
                                member_group_id=:member_group_id,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,person_id,member_group_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_member_group_member WHERE id=:id;";
            }
        }

        /// <summary>
        /// Inserts when data.id is 0 and updates otherwise. personID is the acting user and fills
        /// create_user and last_user, while the member and group come from data. Returns the row
        /// from RETURNING *, or the default if none comes back.
        /// </summary>
        public MemberGroupMemberDetail UpsertMemberGroupMember(MemberGroupMemberDetail data, int personID, int companyID)
        {
            string addSQL = string.Empty;
            if (data.id == 0)
            {
                addSQL = string.Format(@"INSERT INTO mag_member_group_member(person_id,member_group_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}','{5}')
                        RETURNING *;",
                        data.person_id, data.member_group_id, personID, personID, companyID, data.is_deleted);
            }
            else
            {
                // Only person, group, last_update, last_user and is_deleted change; company_id and
                // the create fields are kept.
                addSQL = string.Format(@"UPDATE mag_member_group_member 
                            SET person_id='{0}',
                                member_group_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;",
                    data.person_id,
                    data.member_group_id,
                    personID,
                    data.is_deleted,
                    data.id
                    );
            }


            return this.QueryContext<MemberGroupMemberDetail>(addSQL).FirstOrDefault();
        }

        /// <summary>
        /// An id of 0 does nothing. The id passed in is returned whether or not a row existed, so
        /// the return value does not confirm a deletion.
        /// </summary>
        public int DeleteMemberGroupMember(int memberGroupMemberId)
        {
            string addSQL = string.Empty;
            if (memberGroupMemberId != 0)
            {
                addSQL = string.Format(@"DELETE FROM mag_member_group_member WHERE id = {0};",
                       memberGroupMemberId);
                this.ExecuteQuery(addSQL);
            }

            return memberGroupMemberId;
        }

        public List<MemberGroupMemberDetail> GetMemberGroupMemberList(int company_id, int person_id)
        {
            // There is no is_deleted condition, so rows flagged as deleted are returned as well.
            string selectSQL = string.Format(@"SELECT * FROM mag_member_group_member WHERE company_id = {0} AND person_id = {1};",
                       company_id, person_id);
            return this.QueryContext<MemberGroupMemberDetail>(selectSQL).ToList();
        }

        public List<MemberGroupMemberDetail> GetMemberGroupListByGroupId(int company_id, int group_id)
        {
            // Lists every membership of one group within the company, again without an is_deleted
            // condition.
            string selectSQL = string.Format(@"SELECT * FROM mag_member_group_member WHERE company_id = {0} AND member_group_id = {1};",
                       company_id, group_id);
            return this.QueryContext<MemberGroupMemberDetail>(selectSQL).ToList();
        }

        public List<MemberGroupMemberDropdownSelected> getMagazineMemberGroupMemberByUserID(int company_id, int person_id)
        {
            // Produces value/text pairs of group id and group title for a dropdown. The inner join
            // drops memberships whose group row no longer exists, but deleted or inactive groups
            // are still included.
            string selectSQL = string.Format(@"SELECT mg.id AS value, mg.title as text FROM mag_member_group_member mgm INNER JOIN mag_member_group mg ON mgm.member_group_id = mg.id WHERE mgm.company_id = {0} AND mgm.person_id = {1};",
                   company_id, person_id);
            return this.QueryContext<MemberGroupMemberDropdownSelected>(selectSQL).ToList();
        }

        public List<MemberGroupMemberDetail> getMagazineMemberGroupMemberListByUserID(int company_id, int person_id)
        {
            // Runs the same query as GetMemberGroupMemberList and returns full membership rows.
            string selectSQL = string.Format(@"SELECT * FROM mag_member_group_member WHERE company_id = {0} AND person_id = {1};",
                   company_id, person_id);
            return this.QueryContext<MemberGroupMemberDetail>(selectSQL).ToList();
        }
    }
}
