/*
 * Stores member segments and works out which segments a member belongs to. A segment is a row of
 * optional bounds on member data (registration, last comment, last login and last visit dates,
 * article comment count, status, age, country) plus selected items from custom-field lists. The
 * base DapperRepository receives the SQL templates from the overridden properties, and the custom
 * methods use its Insert, Update, QueryContext and ExecuteQuery.
 * GenerateMemberSegmentListByMemberId asks getAllFilteredSegment which active segments a member
 * matches, then rewrites that member's rows in mag_my_product_member_segment_member through a
 * second repository that each constructor creates. The scheduling helpers list segments that are
 * due to activate or archive, and they set a new status on a segment.
 */
using Dapper;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    #region Repos

    /// <summary>
    /// Provides a repository for the description method of MyProductMemberSegmentRepository .
    /// </summary>
    /// 
    /// <example>
    /// <code>
    /// MyProductMemberSegmentRepository MyProductMemberSegmentRepository = new MyProductMemberSegmentRepository(Connstr, SELMELIN.POCOs.Constants.DbProviderName.POSTGRESQL, "id");
    /// </code>
    /// </example>


    public class MyProductMemberSegmentRepository : DapperRepository<MyProductMemberSegment>
    {
        #region Decalration Secton

        ///<value>MyProductMemberSegmentMemberRepository object declration</value>
        private MyProductMemberSegmentMemberRepository myProductMemberSegmentMemberRepo { get; set; }

        #endregion
        #region Constructor

        //See DapperRepository Init function for definition
        public MyProductMemberSegmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            // The member repository gets the same connection string and provider, but its key
            // column is always "id" whatever keyColumn is passed here.
            myProductMemberSegmentMemberRepo = new MyProductMemberSegmentMemberRepository(connstr, providerName, "id");
        }

        /// <summary>
        /// Overload that reuses an existing DapperContext, so the segment repository and its member
        /// repository work on the same context.
        /// </summary>
        public MyProductMemberSegmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            // Created here because GenerateMemberSegmentListByMemberId needs this repository and
            // expects it to be set.
            myProductMemberSegmentMemberRepo = new MyProductMemberSegmentMemberRepository(ctx, "id");
        }
        #endregion

        #region Queries

        ///<value>Property for default Select Query </value>
        public override string selectSql
        {
            get
            {
                // The column list is explicit and does not include user_status, although insertSql
                // and updateSql write that column and return it. The {where} and {orderby} tokens
                // must be replaced before the text is valid SQL.
                return
                    //No Nulls
                    //DateTime columns formatted
                    @"SELECT	id,name,description,status,is_auto_active,auto_active_date,is_auto_archive,auto_archive_date,last_calculation_date,user_registered_from,user_registered_to,user_last_comment_from,user_last_comment_to,user_last_login_from,user_last_login_to,user_last_visit_from,user_last_visit_to,user_article_total_comment_min,user_article_total_comment_max,user_age,user_country,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_my_product_member_segment {where} {orderby};";


            }
        }

        ///<value>Property for default Select Count</value>
        public override string countSql
        {
            get
            {
                // Uses the same {where} token as selectSql, so a count and a page of results can
                // share one filter.
                return
                    @"SELECT count(id) FROM mag_my_product_member_segment {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // Parameters use the colon prefix and are bound from the properties of the same
                // names. id is left to the database, and RETURNING sends back the stored row,
                // including the new id, so Insert can hand it back.
                return @"INSERT INTO mag_my_product_member_segment(name,description,status,is_auto_active,auto_active_date,is_auto_archive,auto_archive_date,last_calculation_date,user_registered_from,user_registered_to,user_last_comment_from,user_last_comment_to,user_last_login_from,user_last_login_to,user_last_visit_from,user_last_visit_to,user_article_total_comment_min,user_article_total_comment_max,user_age,user_country,create_date,create_user,last_update,last_user,company_id,is_deleted,user_status)
						VALUES (:name,:description,:status,:is_auto_active,:auto_active_date,:is_auto_archive,:auto_archive_date,:last_calculation_date,:user_registered_from,:user_registered_to,:user_last_comment_from,:user_last_comment_to,:user_last_login_from,:user_last_login_to,:user_last_visit_from,:user_last_visit_to,:user_article_total_comment_min,:user_article_total_comment_max,:user_age,:user_country,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted,:user_status)
                        RETURNING id,name,description,status,is_auto_active,auto_active_date,is_auto_archive,auto_archive_date,last_calculation_date,user_registered_from,user_registered_to,user_last_comment_from,user_last_comment_to,user_last_login_from,user_last_login_to,user_last_visit_from,user_last_visit_to,user_article_total_comment_min,user_article_total_comment_max,user_age,user_country,create_date,create_user,last_update,last_user,company_id,is_deleted,user_status;";
            }
        }
        public override string updateSql
        {
            get
            {
                // last_update comes from the database now() and not from the passed value.
                // create_date, create_user and company_id are not in the SET list, so after an
                // update they keep the values stored on insert.
                return @"UPDATE mag_my_product_member_segment 
                            SET name=:name,
                                description=:description,
                                status=:status,
                                is_auto_active=:is_auto_active,
                                auto_active_date=:auto_active_date,
                                is_auto_archive=:is_auto_archive,
                                auto_archive_date=:auto_archive_date,
                                last_calculation_date=:last_calculation_date,
                                user_registered_from=:user_registered_from,
                                user_registered_to=:user_registered_to,
                                user_last_comment_from=:user_last_comment_from,
                                user_last_comment_to=:user_last_comment_to,
                                user_last_login_from=:user_last_login_from,
                                user_last_login_to=:user_last_login_to,
                                user_last_visit_from=:user_last_visit_from,
                                user_last_visit_to=:user_last_visit_to,
                                user_article_total_comment_min=:user_article_total_comment_min,
                                user_article_total_comment_max=:user_article_total_comment_max,
                                user_age=:user_age,
                                user_country=:user_country,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted,
                                user_status=:user_status
                         WHERE id=:id
                            RETURNING id,name,description,status,is_auto_active,auto_active_date,is_auto_archive,auto_archive_date,last_calculation_date,user_registered_from,user_registered_to,user_last_comment_from,user_last_comment_to,user_last_login_from,user_last_login_to,user_last_visit_from,user_last_visit_to,user_article_total_comment_min,user_article_total_comment_max,user_age,user_country,create_date,create_user,last_update,last_user,company_id,is_deleted,user_status;";
            }
        }

        ///<value>Property for default Delete Query</value>
        public override string deleteSql
        {
            // This removes the row outright. DeleteMemberSegment does not use it; it only sets the
            // is_deleted flag.
            get { return @"DELETE FROM mag_my_product_member_segment WHERE id=:id;"; }
        }


        #endregion End Queries


        #region CUSTOM

        /// <summary>
        /// Upsert Database Operation for my product member segment
        /// </summary>
        /// <param name="data">(SELMELIN.POCOs.Magazine.MyProductMemberSegmentDetail) memberSegment</param>
        /// <returns>SELMELIN.POCOs.Magazine.MyProductMemberSegmentDetail</returns>
        /// <exception cref="System.Exception"></exception>
        public MyProductMemberSegmentDetail UpsertMyProductMemberSegment(
        MyProductMemberSegmentDetail data, int personID, int companyID)
        {
            // Whichever branch runs replaces this placeholder instance with the row read back from
            // the database.
            MyProductMemberSegment res_msr = new MyProductMemberSegment();
            // An id of 0 marks a new segment. The insert path stamps the company, the creator and
            // both timestamps. The update path stamps only last_update and last_user, because
            // updateSql does not change the company or create fields.
            if (data.id == 0)
            {

                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;

                // The detail is copied into the table POCO through its constructor, then Insert
                // returns the row as stored.
                res_msr = new MyProductMemberSegment(data);
                res_msr = Insert(res_msr);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                // Update returns the row from RETURNING, so the result shows the database now() as
                // last_update.
                res_msr = new MyProductMemberSegment(data);

                res_msr = Update(res_msr);
            }

            // The stored row is wrapped back into the detail type for the caller.
            return new MyProductMemberSegmentDetail(res_msr);
        }


        /// <summary>
        /// Gets member segment data based on segment_id
        /// </summary>
        /// <param name="segment_id">(int) segment_id</param>
        /// <returns>SELMELIN.POCOs.Magazine.MyProductMemberSegmentDetail</returns>
        ///<exception cref="System.Exception"></exception>
        public MyProductMemberSegmentDetail GetMyProductMemberSegmentDetail(int segment_id, int companyID)
        {
            // Filters by company as well, so an id from another company yields null from
            // FirstOrDefault. Soft-deleted rows are still returned.
            var sql = string.Format("SELECT * FROM mag_my_product_member_segment WHERE id = {0} AND company_id = {1};", segment_id,companyID);
            return QueryContext<MyProductMemberSegmentDetail>(sql).FirstOrDefault();
        }

        /// <summary>
        /// Delete Database Operation for my product member segment
        /// </summary>
        /// <param name="segmentId">(int) id</param>
        /// <returns>int</returns>
        /// <exception cref="System.Exception"></exception>
        public int DeleteMemberSegment(int segmentId)
        {
            string sql = string.Empty;
            // An id of 0 skips the update. The id is returned either way, whether or not a row
            // matched.
            if (segmentId != 0)
            {
                // A soft delete: it sets is_deleted, which GetMemberSegmentList and
                // getAllFilteredSegment check.
                sql = string.Format("UPDATE mag_my_product_member_segment SET is_deleted = true WHERE id = {0};", segmentId);
                ExecuteQuery(sql);
            }
            return (segmentId);
        }

        /// <summary>
        /// Gets list Custom Field Setting and Master List Item for Member Segment
        /// </summary>
        /// <param name="companyId">(int) companyId</param>
        /// <param name="memberSegmentId">(int) memberSegmentId</param>
        /// <returns>List<SELMELIN.POCOs.Magazine.MyProductMemberSegmentCustomAttributeVM></returns>
        /// <exception cref="System.Exception"></exception>
        public List<MyProductMemberSegmentCustomAttributeVM> GetSegmentCustomAttribute(int companyId, int memberSegmentId)
        {
            // Any exception is logged and null is returned, so callers must handle null as well as
            // an empty list.
            try
            {
                List<MyProductMemberSegmentCustomAttributeVM> data = new List<MyProductMemberSegmentCustomAttributeVM>();
                List<MyProductMemberSegmentCustomAttributeListValue> data_items = new List<MyProductMemberSegmentCustomAttributeListValue>();

                // Loads the company's active, not-deleted custom field settings whose param_type
                // is 20, each with the master list that supplies its choices.
                string query = string.Format(@"SELECT id AS param_id, title AS param_name, list_id AS master_list_id FROM mag_my_product_custom_field_setting WHERE active = true AND param_type = {0} AND company_id={1} AND is_deleted = false;", 20, companyId);

                data = QueryContext<MyProductMemberSegmentCustomAttributeVM>(query).ToList();

                // Runs one more query for each setting found, so the number of round trips grows
                // with the number of settings.
                foreach (MyProductMemberSegmentCustomAttributeVM item in data)
                {

                    // Returns every live item of the setting's master list, left-joined to this
                    // segment's saved selection for that setting. An item with no saved row comes
                    // back with id 0, the current setting id and is_deleted true, that is,
                    // unselected. For example, a list of 3 items with 1 saved selection gives 3
                    // rows, and only one of them has a non-zero id.
                    string query_listItem = string.Format(@"SELECT 
                            CASE WHEN msca.id IS NULL THEN 0 ELSE msca.id END as id, 
                            mli.id AS attribute_id, 
                            mli.title AS attribute_title, 
                            mli.master_list_id,
                            CASE WHEN msca.custom_field_setting_id IS NULL THEN {3} ELSE msca.custom_field_setting_id END as custom_field_setting_id, 
                            CASE WHEN msca.is_deleted IS NULL THEN true ELSE msca.is_deleted END as is_deleted 
                            FROM master_list_item mli 
                            LEFT OUTER JOIN (SELECT * FROM mag_my_product_member_segment_custom_attribute WHERE member_segment_id = {0} AND master_list_id = {1} AND custom_field_setting_id = {3}) msca 
                            ON msca.attribute_id = mli.id 
                            WHERE mli.master_list_id = {1} AND mli.company_id = {2} AND mli.is_deleted = false", memberSegmentId, item.master_list_id, companyId, item.param_id);

                    data_items = QueryContext<MyProductMemberSegmentCustomAttributeListValue>(query_listItem).ToList();

                    // Set to an empty list first, so items is never null even when the list has no
                    // live items.
                    item.items = new List<MyProductMemberSegmentCustomAttributeListValue>();
                    if (data_items != null && data_items.Count > 0) { item.items = data_items; }
                }

                return data;
            }
            catch (System.Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentService:GetSegmentCustomAttribute", "Company ID |" + companyId);
                return null;
            }

        }

        /// <summary>
        /// Builds dropdown entries (value = id, text = name) for every non-deleted segment of the
        /// company, whatever its status. No ORDER BY is given.
        /// </summary>
        public List<Generic_DropdownList> GetMemberSegmentList(int company_id)
        {
            var res = new List<Generic_DropdownList>();
            string sql = string.Format("SELECT id,name FROM mag_my_product_member_segment WHERE company_id = {0} AND is_deleted = false;", company_id);
            // Only id and name are selected, so the other properties of each detail keep their
            // defaults.
            List<MyProductMemberSegmentDetail> data = QueryContext<MyProductMemberSegmentDetail>(sql).ToList();

            foreach (MyProductMemberSegmentDetail row in data)
            {
                res.Add(new Generic_DropdownList()
                {
                    value = row.id,
                    text = row.name
                });
            }

            return res;
        }

        /// <summary>
        /// Recomputes a member's segment memberships. It returns the membership rows created, or an
        /// empty list when the segment lookup failed.
        /// </summary>
        public List<MyProductMemberSegmentMemberDetail> GenerateMemberSegmentListByMemberId(int memberId, int personID, int companyID)
        {
            // Holds the List<int> from getAllFilteredSegment, or null when that call caught an
            // error. Each element is cast back to int below.
            dynamic segment_id = getAllFilteredSegment(memberId, companyID);
            List<MyProductMemberSegmentMemberDetail> res = new List<MyProductMemberSegmentMemberDetail>();
            string sql = string.Empty;

            // Existing memberships for this member are deleted only when the lookup succeeded, so a
            // failed lookup keeps them and an empty one leaves the member in no segment at all.
            sql = String.Format("DELETE FROM mag_my_product_member_segment_member WHERE company_id = {0} AND member_id = {1}", companyID, memberId);

            if (segment_id != null)
            {
                ExecuteQuery(sql);
                // For each matching segment id, a detail holding only the member and segment ids
                // is passed to UpsertMemberSegmentMember, and whatever that call returns is
                // collected in the same order.
                foreach (var item in segment_id)
                {
                    MyProductMemberSegmentMemberDetail obj = new MyProductMemberSegmentMemberDetail();

                    obj.member_id = memberId;
                    obj.member_segment_id = (int)item;

                    MyProductMemberSegmentMemberDetail obj1 = myProductMemberSegmentMemberRepo.UpsertMemberSegmentMember(obj, personID, companyID);
                    res.Add(obj1);

                }
            }
            return res;
        }

        /// <summary>
        /// Returns, ordered by id, the ids of the company's active, non-deleted segments that the
        /// member satisfies, or null when any step throws.
        /// </summary>
        public List<int> getAllFilteredSegment(int memberId, int companyID)
        {
            try
            {
                string sql = "";

                // Reads the member's values from the view by member_id alone, with no company
                // condition. If several rows match, FirstOrDefault takes the first.
                var member_detail_sql = "SELECT * FROM mag_my_product_member_segment_member_view WHERE member_id = " + memberId;

                MemberSegmentMemberView detail = QueryContext<MemberSegmentMemberView>(member_detail_sql).FirstOrDefault();

                // These base conditions apply whether or not member data was found: not deleted,
                // the given company, and status Active.
                sql += "pms.is_deleted = false";
                sql += " AND pms.company_id = " + companyID + " ";
                sql += " AND pms.status = " + (int)Enums.MagMyProductMemberSegmentStatus.Active + " ";


                // With no row in the view, no bound conditions are added. Only the base conditions
                // and the attribute joins filter, and the three date parameters become
                // DateTime.MinValue.
                if (detail != null)
                {
                    // comparing with field member with member detail

                    sql += " AND (pms.user_registered_from IS NULL OR pms.user_registered_from <= @registered)";
                    // A missing date is replaced by DateTime.MinValue. It then fails any non-null
                    // "from" bound and passes only when the "to" bound is NULL or not later than
                    // MinValue.
                    sql += " AND (pms.user_registered_to IS NULL OR pms.user_registered_to >= @registered)";
                    // The comment and login bounds follow the registration pattern: a NULL bound
                    // is open, and both ends are inclusive. The visit columns are not checked
                    // here.
                    sql += " AND (pms.user_last_comment_from IS NULL OR pms.user_last_comment_from <= @lastComment)";
                    sql += " AND (pms.user_last_comment_to IS NULL OR pms.user_last_comment_to >= @lastComment)";
                    sql += " AND (pms.user_last_login_from IS NULL OR pms.user_last_login_from <= @lastLogin)";
                    sql += " AND (pms.user_last_login_to IS NULL OR pms.user_last_login_to >= @lastLogin)";
                    // The count bounds are inclusive and spliced in as numbers. With min 5 and max
                    // 10, a member with 5 to 10 comments passes, and a member with 4 fails the min
                    // check.
                    sql += " AND (pms.user_article_total_comment_min IS NULL OR pms.user_article_total_comment_min <= " + detail.article_total_comment + ")";
                    sql += " AND (pms.user_article_total_comment_max IS NULL OR pms.user_article_total_comment_max >= " + detail.article_total_comment + ")";
                    // A member's missing status, age or country meets no bound that a segment sets.
                    sql += " AND (pms.user_status IS NULL OR pms.user_status = " + (detail.user_status.HasValue ? detail.user_status.ToString() : "NULL") + ")";
                    sql += " AND (pms.user_age IS NULL OR pms.user_age = " + (detail.user_age.HasValue ? detail.user_age.ToString() : "NULL") + ")";
                    sql += " AND (pms.user_country IS NULL OR pms.user_country = " + (detail.user_country.HasValue ? detail.user_country.ToString() : "NULL") + ")";
                }



                // The inner joins keep only segments with at least one selected (not deleted) custom
                // attribute matching one of the member's own field values. A segment with no selected
                // attribute never matches. DISTINCT
                // removes duplicates when several attributes match.
                string query = "SELECT DISTINCT pms.id FROM mag_my_product_member_segment pms " +
                    "INNER JOIN mag_my_product_member_segment_custom_attribute msca ON msca.member_segment_id = pms.id AND msca.is_deleted = false " +
                    "INNER JOIN mag_member_custom_field mcf ON(msca.custom_field_setting_id = mcf.custom_field_setting_id AND mcf.value = msca.attribute_id AND mcf.person_id = @memberId) " +
                    "WHERE " + sql + " ORDER BY pms.id";

                // Runs through Dapper on the context connection with @-named parameters: memberId
                // for the join and the three dates for the bounds. Each date uses
                // DateTime.MinValue when the member row or that value is missing.
                return context.conn.Query<int>(query, new { memberId, registered = detail?.registered_date ?? DateTime.MinValue, lastComment = detail?.last_comment ?? DateTime.MinValue, lastLogin = detail?.last_login ?? DateTime.MinValue }).ToList();
            }
            catch (Exception ex)
            {
                // Logs the error and returns null. GenerateMemberSegmentListByMemberId then leaves
                // the member's existing memberships as they are.
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentRepository:getAllFilteredSegment", "Member Id" + memberId);
                return null;
            }
        }

        /// <summary>
        /// This method is fetching the scheduled member segments whose auto activation date has been reached.
        /// Target date is the day when task scheduler is running 
        /// </summary>
        /// <returns>List<SELMELIN.POCOs.Magazine.MyProductMemberSegment></returns>
        public List<MyProductMemberSegment> Get_Member_Segment_To_Publish()
        {
            // Selects Pending segments that are flagged for auto activation and whose date is at
            // or before the database now(). is_deleted is not checked.
            var query = string.Format("SELECT * FROM mag_my_product_member_segment WHERE status = {0} AND is_auto_active = true AND auto_active_date <= now()", (int)Enums.MagMyProductMemberSegmentStatus.Pending);
            return QueryContext<MyProductMemberSegment>(query).ToList();
        }

        /// <summary>
        /// This method is fetching the member segments whose auto archive date has been reached
        /// </summary>
        /// <returns>List<SELMELIN.POCOs.Magazine.MyProductMemberSegment></returns>
        public List<MyProductMemberSegment> Get_Member_Segments_To_Archive()
        {
            // Filters only on the flag and the date, not on status or is_deleted. A segment
            // therefore keeps qualifying on every run once its date has passed.
            var query = string.Format("SELECT * FROM mag_my_product_member_segment WHERE is_auto_archive = true AND auto_archive_date <= now()");
            return QueryContext<MyProductMemberSegment>(query).ToList();
        }

            /// <summary>
        /// This method is updating the member segment status.
        /// </summary>
        /// <param name="item">member segment to update</param>
        /// <param name="status">new status id</param>
        /// <returns>void</returns>
        public void Update_Scheduled_Member_Segment_Status(MyProductMemberSegment item, int status)
        {
            // Changes the caller's object and then writes every column through updateSql. The
            // returned row is discarded, so the caller's last_update does not show the database
            // now() that was stored.
            item.status = status;
            Update(item);
        }

        #endregion
    }

    #endregion
}
