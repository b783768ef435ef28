/*
 * Keeps the member list of a member segment. GenerateMemberListByMemberSegment clears the
 * segment's rows, refills them with one INSERT … SELECT built from the segment's stored bounds and
 * attributes, then reads them back through memberDetailSql, which GetMemberListByMemberSegmentId
 * and its alias share. Single members go through UpsertMemberSegmentMember and the base Insert and
 * Update, and GetTotalMembers counts with the same filters as the list.
 */
using Dapper;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    /// <summary>
    /// The members of a member segment, generated from the segment's rules or added one by one.
    /// </summary>
    public class MyProductMemberSegmentMemberRepository : DapperRepository<MyProductMemberSegmentMember>
    {
        #region Constructor

        public MyProductMemberSegmentMemberRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public MyProductMemberSegmentMemberRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #endregion

        #region Queries

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,member_id,member_segment_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_my_product_member_segment_member {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_my_product_member_segment_member {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_my_product_member_segment_member(member_id,member_segment_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:member_id,:member_segment_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                return @"UPDATE mag_my_product_member_segment_member
                            SET member_id=:member_id,member_segment_id=:member_segment_id,last_update=now(),last_user=:last_user,is_deleted=:is_deleted
                         WHERE id=:id
                         RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Unlike the custom attribute table's soft delete, this removes the row outright.
                return @"DELETE FROM mag_my_product_member_segment_member WHERE id=:id;";
            }
        }

        #endregion

        /// <summary>
        /// The LEFT JOIN keeps a member row even when no person matches member_id; its name and
        /// contact columns then come back null. Soft-deleted rows are left out, and rows come in id
        /// order.
        /// </summary>
        private const string memberDetailSql = @"SELECT m.id,m.member_id,m.member_segment_id,m.create_date,m.create_user,m.last_update,m.last_user,m.company_id,m.is_deleted,
                                                    p.first_name,p.last_name,p.username,p.email
                                                FROM mag_my_product_member_segment_member m
                                                LEFT JOIN person p ON p.person_id = m.member_id
                                                WHERE m.member_segment_id = :segmentID AND m.company_id = :companyID AND m.is_deleted = false
                                                ORDER BY m.id;";

        /// <summary>
        /// Rebuilds the segment's member list: the members whose custom field values match one of
        /// the segment's attributes and whose registration, comment, login, article comment count,
        /// status, age and country fall within the segment's bounds (a bound left empty admits all).
        /// </summary>
        public List<MyProductMemberSegmentMemberDetail> GenerateMemberListByMemberSegment(MyProductMemberSegmentDetail segment, int personID, int companyID)
        {
            // Every row of the segment is removed first, including hand-added and soft-deleted
            // ones, so only rule matches remain after the insert. Only segment.id is read from the
            // argument: the bounds come from the stored segment row, so unsaved edits to the
            // object have no effect.
            DeleteMemberByMemberSegmentId(companyID, segment.id);
            // DISTINCT gives one row per person even when several selected attributes match, and
            // the lateral join takes at most one member view row per person. A missing date
            // becomes -infinity, so it fails any from bound but passes any to bound. A missing
            // comment count becomes 0, so a min of 2 excludes that person and a max of 5 admits
            // them. Status, age and country must equal the view's value when set, so a person with
            // no view row fails them.
            context.conn.Execute(@"INSERT INTO mag_my_product_member_segment_member(member_id,member_segment_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
                    SELECT DISTINCT mcf.person_id, pms.id, now(), :personID, now(), :personID, pms.company_id, false
                    FROM mag_my_product_member_segment pms
                    INNER JOIN mag_my_product_member_segment_custom_attribute msca ON msca.member_segment_id = pms.id AND msca.is_deleted = false
                    INNER JOIN mag_member_custom_field mcf ON mcf.custom_field_setting_id = msca.custom_field_setting_id AND mcf.value = msca.attribute_id AND mcf.company_id = pms.company_id
                    LEFT JOIN LATERAL (SELECT * FROM mag_my_product_member_segment_member_view v WHERE v.member_id = mcf.person_id LIMIT 1) d ON true
                    WHERE pms.id = :segmentID AND pms.company_id = :companyID
                        AND (pms.user_registered_from IS NULL OR pms.user_registered_from <= coalesce(d.registered_date, '-infinity'))
                        AND (pms.user_registered_to IS NULL OR pms.user_registered_to >= coalesce(d.registered_date, '-infinity'))
                        AND (pms.user_last_comment_from IS NULL OR pms.user_last_comment_from <= coalesce(d.last_comment, '-infinity'))
                        AND (pms.user_last_comment_to IS NULL OR pms.user_last_comment_to >= coalesce(d.last_comment, '-infinity'))
                        AND (pms.user_last_login_from IS NULL OR pms.user_last_login_from <= coalesce(d.last_login, '-infinity'))
                        AND (pms.user_last_login_to IS NULL OR pms.user_last_login_to >= coalesce(d.last_login, '-infinity'))
                        AND (pms.user_article_total_comment_min IS NULL OR pms.user_article_total_comment_min <= coalesce(d.article_total_comment, 0))
                        AND (pms.user_article_total_comment_max IS NULL OR pms.user_article_total_comment_max >= coalesce(d.article_total_comment, 0))
                        AND (pms.user_status IS NULL OR pms.user_status = d.user_status)
                        AND (pms.user_age IS NULL OR pms.user_age = d.user_age)
                        AND (pms.user_country IS NULL OR pms.user_country = d.user_country);",
                new { personID, segmentID = segment.id, companyID });
            // All rows were inserted with is_deleted false, so the shared detail query returns
            // every one of them, with person names joined in.
            return GetMemberListByMemberSegmentId(segment.id, companyID);
        }

        /// <summary>
        /// Inserts the member into the segment when it has no id yet, else updates it.
        /// </summary>
        public MyProductMemberSegmentMemberDetail UpsertMemberSegmentMember(MyProductMemberSegmentMemberDetail data, int personID, int companyID)
        {
            // company_id and create_user only take effect on insert. updateSql neither sets them
            // nor filters by company; it matches the row by id alone.
            data.company_id = companyID;
            data.last_user = personID;
            if (data.id == 0)
                data.create_user = personID;
            var row = new MyProductMemberSegmentMember(data);
            row = data.id == 0 ? Insert(row) : Update(row);
            // RETURNING * supplies the id and the database-set create_date and last_update, which
            // are copied back so the caller sees the stored values.
            data.id = row.id;
            data.create_date = row.create_date;
            data.last_update = row.last_update;
            return data;
        }

        public List<MyProductMemberSegmentMemberDetail> GetMemberListByMemberSegmentId(int segmentID, int companyID)
        {
            return context.conn.Query<MyProductMemberSegmentMemberDetail>(memberDetailSql, new { segmentID, companyID }).ToList();
        }

        /// <summary>
        /// Returns exactly what GetMemberListByMemberSegmentId returns.
        /// </summary>
        public List<MyProductMemberSegmentMemberDetail> GetMemberList_ByMemberSegmentId(int segmentID, int companyID)
        {
            return GetMemberListByMemberSegmentId(segmentID, companyID);
        }

        public int GetTotalMembers(int segmentID, int companyID)
        {
            // Uses the same segment, company and is_deleted filters as memberDetailSql.
            return context.conn.ExecuteScalar<int>("SELECT count(id) FROM mag_my_product_member_segment_member WHERE member_segment_id = :segmentID AND company_id = :companyID AND is_deleted = false;", new { segmentID, companyID });
        }

        /// <summary>
        /// The segments, not deleted, that the member belongs to.
        /// </summary>
        public List<MyProductMemberSegmentDetail> GetMemberSegmentByMemberId(int person_id, int company_id)
        {
            // Both the segment and the membership row must be undeleted, and both are restricted
            // to the same company.
            return context.conn.Query<MyProductMemberSegmentDetail>(@"SELECT pms.* FROM mag_my_product_member_segment pms
                        WHERE pms.company_id = :company_id AND pms.is_deleted = false
                            AND pms.id IN (SELECT m.member_segment_id FROM mag_my_product_member_segment_member m WHERE m.member_id = :person_id AND m.company_id = :company_id AND m.is_deleted = false)
                        ORDER BY pms.id;", new { person_id, company_id }).ToList();
        }

        public void DeleteMemberByMemberSegmentId(int company_id, int member_segment_id)
        {
            // Hard-deletes every row of the segment in the company, soft-deleted ones included;
            // the segment itself and its attributes are untouched.
            context.conn.Execute("DELETE FROM mag_my_product_member_segment_member WHERE company_id = :company_id AND member_segment_id = :member_segment_id;", new { company_id, member_segment_id });
        }
    }
}
