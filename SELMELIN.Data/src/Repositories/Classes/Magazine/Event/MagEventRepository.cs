/*
 * Reads and writes magazine events through a Dapper-based generic repository. SQL template
 * properties tell the base class how to select, count, insert, update and delete mag_event rows.
 * UpsertEvent passes user-entered times through TimeZoneConverter.ConvertTimeToUtc with the
 * login's time zone code before storing them, and GetEventsByCategoryinConvertedTimeZone passes
 * them back through ConvertTimeFromUtc for display. The other methods build SQL text directly from
 * ids and filter values, run it through QueryContext or ExecuteQuery, and map the rows onto
 * detail, DTO, dropdown or export shapes. A scheduled-job region finds drafts due for publishing
 * and events due for archiving, then writes their new status through the same Update path.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Magazine.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    /// <summary>
    /// Typed to MagEvent, so the inherited Insert and Update take and return MagEvent; callers
    /// working with MagEventDetail are converted at the edges through the MagEvent(data) and
    /// MagEventDetail(item) constructors.
    /// </summary>
    public class MagEventRepository : DapperRepository<MagEvent>
    {
        /// <summary>
        /// Lets the base class open its own connection from a connection string and provider name;
        /// the other constructor reuses an existing DapperContext instead.
        /// </summary>
        public MagEventRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public MagEventRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            // Reads from mag_event_view rather than the mag_event table; the braced tokens are
            // left in the text for the base class to fill with filter, ordering and paging
            // clauses.
            get { return "SELECT	* FROM mag_event_view {where} {orderby} {page_offset} {page_limit};"; }
        }

        public override string insertSql
        {
            get
            {
                // The id column is not listed, so the database assigns it; the colon-prefixed
                // names bind to the MagEvent property of the same name, and RETURNING * hands back
                // the stored row, generated id included, as the result of Insert.
                return @"INSERT INTO mag_event(
                        title,
                        event_category_id,
                        date_time,
                        duration,
                        place,
                        price,
                        max_registrations,
                        description,
                        active,
                        status,
                        create_date,
                        create_user,
                        last_update,
                        last_user,
                        company_id,
                        is_deleted,
                        is_auto_publish,
                        auto_publish_date,
                        is_auto_archive,
                        auto_archive_date,
                        rendering_layout_template_id,
                        latitude,
                        longitude)
						VALUES (:title,
                                :event_category_id,
                                :date_time,
                                :duration,
                                :place,
                                :price,
                                :max_registrations,
                                :description,
                                :active,
                                :status,
                                :create_date,
                                :create_user,
                                :last_update,
                                :last_user,
                                :company_id,
                                :is_deleted,
                                :is_auto_publish,
                                :auto_publish_date,
                                :is_auto_archive,
                                :auto_archive_date,
                                :rendering_layout_template_id,
                                :latitude,
                                :longitude)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // company_id, create_date and create_user are not in the SET list, so an update
                // keeps the company and creation stamps already stored for the row identified by
                // id.
                return @"UPDATE mag_event
                            SET title=:title,
                                event_category_id=:event_category_id,
                                date_time=:date_time,
                                duration=:duration,
                                place=:place,
                                price=:price,
                                max_registrations=:max_registrations,
                                description=:description,
                                active=:active,
                                status=:status,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted,
                                is_auto_publish=:is_auto_publish,
                                auto_publish_date=:auto_publish_date,
                                is_auto_archive=:is_auto_archive,
                                auto_archive_date=:auto_archive_date,
                                rendering_layout_template_id=:rendering_layout_template_id,
                                latitude=:latitude,
                                longitude=:longitude
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        public override string deleteSql
        {
            // Removes the row outright, unlike the is_deleted flag that the listing queries filter
            // on.
            get { return @"DELETE FROM mag_event WHERE id=:id;"; }
        }

        public override string countSql
        {
            // Uses the same view and {where} token as selectSql, so a count matches the rows the
            // select would return before paging.
            get { return "SELECT count(id) FROM mag_event_view {where};"; }
        }

        /// <summary>
        /// Saves an event as a new row when data.id is 0, otherwise updates it, after converting
        /// its times to UTC; the returned detail is built from the row the database hands back, so
        /// generated or defaulted columns are filled in.
        /// </summary>
        public MagEventDetail UpsertEvent(MagEventDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            if (data.is_auto_publish)
            {
                if (data.auto_publish_date.HasValue)
                {
                    // An auto-publish date is converted only while auto-publish is switched on;
                    // with the flag off, the date is saved exactly as received.
                    data.auto_publish_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_publish_date);
                }
            }

            if (data.is_auto_archive)
            {
                if (data.auto_archive_date.HasValue)
                {
                    data.auto_archive_date = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.auto_archive_date);
                }
            }

            // The event time is converted whenever present, independent of the publish and archive
            // flags.
            if (data.date_time.HasValue)
            {
                data.date_time = new TimeZoneConverter().ConvertTimeToUtc(loginInfo.timezonecode, data.date_time);
            }

            var item = new MagEvent();

            // New rows take their company from the companyID argument here; on update the stored
            // company stays, because updateSql does not set company_id.
            if (data.id == 0)
            {
                //New Entry
                data.company_id = companyID;

                // The audit stamps come from the server's local clock through DateTime.Now and are
                // not passed through the time zone converter the way the event times are.
                data.create_date = DateTime.Now;
                data.create_user = personID;

                data.last_update = DateTime.Now;
                data.last_user = personID;

                item = new MagEvent(data);

                // Insert replaces item with the row from RETURNING *, so the new id reaches the
                // caller.
                item = Insert(item);

            }
            else //Update
            {
                // Only the last-change stamps are set on update; the creation stamps would be
                // ignored anyway, since updateSql does not write them.
                data.last_update = DateTime.Now;
                data.last_user = personID;


                item = new MagEvent(data);

                // Update replaces item with the row from RETURNING *, so the caller sees the
                // values as stored.
                item = Update(item);


                #region Add Author
                // Runs only on the update path and looks up the saving person's role rows, so the
                // returned event can carry a role id.
                var query = $"SELECT * from person_company_role p WHERE person_id={personID}";

                dynamic role = null;
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The rows come back as a dynamic value, so role_id is read from them by name
                    // at run time rather than checked by the compiler.
                    role = db.Query<CompanyRoleRelatedRole>(query);

                }

                if (role != null)
                {
                    // The role id of the first returned row is cast to int and copied onto the
                    // item before it is wrapped in the detail.
                    item.role_id = (int)role[0].role_id;
                }
                #endregion

            }
            return new MagEventDetail(item);
        }

        public MagEventDetail GetMagEventDetail(int event_id, int companyID)
        {
            // Joins the category for its description and formats event_date in SQL as the trimmed
            // weekday name followed by ", Mon DD, YYYY at HH12:MI AM"; TRIM is needed because
            // to_char pads 'Day' to nine characters. The company condition means an id belonging
            // to another company returns null, as does an event whose category row is missing,
            // because the join is inner.
            var query = $"SELECT me.*, me.place AS event_location, TRIM(to_char(date_time, 'Day')) || to_char(date_time, ', Mon DD, YYYY at HH12:MI AM') AS event_date,mec.description as event_category_description FROM mag_event me INNER JOIN mag_event_category mec ON me.event_category_id = mec.id WHERE me.id = {event_id} AND me.company_id = {companyID};";
            return QueryContext<MagEventDetail>(query).FirstOrDefault();
        }

        public int DeleteMagEvent(int eventId)
        {
            return eventId;
        }

        /// <summary>
        /// Builds id/title pairs for a dropdown of one category's events in one company; with
        /// isPublishedOnly set, only rows whose status equals the Published enum value are listed.
        /// </summary>
        public List<Generic_DropdownList> GetMagEventByCategoryId(int company_id, int category_id, bool isPublishedOnly)
        {
            var events = new List<Generic_DropdownList>();
            var query = "";
            if (isPublishedOnly)
            {
                // The status column holds the enum's integer value, so the enum is cast to int
                // before it is placed in the SQL.
                query = $"SELECT id,title FROM mag_event WHERE company_id = {company_id} AND event_category_id = {category_id} AND status = {(int)Enums.EventStatus.Published};";
            }
            else
            {
                query = $"SELECT id,title FROM mag_event WHERE company_id = {company_id} AND event_category_id = {category_id};";
            }

            // EventView is used only as a carrier for id and title; each row becomes one dropdown
            // entry with value = id and text = title.
            var data = QueryContext<EventView>(query).ToList();
            foreach (var item in data)
            {
                Generic_DropdownList new_event = new Generic_DropdownList();

                new_event.value = item.id;
                new_event.text = item.title;

                events.Add(new_event);
            }

            return events;
        }
        /// <summary>
        /// Builds a WHERE clause step by step from the chart filter: soft-deleted rows are
        /// excluded, company and category are fixed, and date_time must lie inside the filter's
        /// start and end values, both quoted through ToSqlLiteral.
        /// </summary>
        public List<MagEventDetail> GetMagEventByCategoryId(EventChartViewModel planFilter, int company_id, int category_id, DateTime from_start, DateTime to_end)
        {
            var events = new List<MagEventDetail>();

            string filterText = " is_deleted = false";
            filterText = filterText + " AND company_id = " + company_id;
            filterText = filterText + " AND event_category_id = " + category_id;
            filterText = filterText + " AND date_time >= " + ToSqlLiteral(planFilter.filter_start_date);
            filterText = filterText + " AND date_time <= " + ToSqlLiteral(planFilter.filter_end_date);

            // A status filter of 0 or below means any status, so no status condition is added.
            if (planFilter.filter_action_status_target_type > 0)
                filterText = filterText + " AND status = " + planFilter.filter_action_status_target_type;

            // Normalises the id list and writes it back onto the filter object: spaces are removed
            // and empty entries dropped, so " 3, ,5 ," becomes "3,5".
            planFilter.filter_task_id_comma_sep = string.Join(",", planFilter.filter_task_id_comma_sep.Trim().Replace(" ", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            // The IN clause is added only when the normalised list contains a comma and nothing
            // but digits and commas; "3,5" adds "id IN (3,5)", while a lone "7" has no comma and
            // adds no id condition.
            if (!string.IsNullOrEmpty(planFilter.filter_task_id_comma_sep) && planFilter.filter_task_id_comma_sep.Contains(",")
                && planFilter.filter_task_id_comma_sep.All(c => char.IsDigit(c) || c == ','))
                filterText = filterText + " AND id IN (" + planFilter.filter_task_id_comma_sep + ")";

            // The search text is matched anywhere in the title, with single quotes doubled so that
            // O'Neil is sent as O''Neil inside the quoted pattern.
            if (!string.IsNullOrEmpty(planFilter.filter_task_description))
                filterText = filterText + " AND title LIKE '%" + planFilter.filter_task_description.Replace("'", "''") + "%'";

            var query = $"SELECT * FROM mag_event WHERE {filterText};";

            return QueryContext<MagEventDetail>(query).ToList();
        }

        public MagEventDetail GetTempEventDetail(int PersonID, int companyID)
        {

            MagEventDetail tempData = new MagEventDetail();
            // Selecting mag_event_id under the alias id lets the row map onto MagEventDetail.id;
            // only requests with the Submitted status in the given company are considered.
            var query1 = $"SELECT mag_event_id as id from mag_event_request where id = {PersonID} and company_id = {companyID} and status = {(int)enumMagEventRequestStatus.Submitted} ;";
            tempData = QueryContext<MagEventDetail>(query1).FirstOrDefault();
            // A request with no event made from it yet has no temporary event.
            if (tempData == null)
            {
                return null;
            }

            // Same shape and formatting as GetMagEventDetail, but a soft-deleted event is not
            // returned.
            var query = $"SELECT me.*, me.place AS event_location, TRIM(to_char(date_time, 'Day')) || to_char(date_time, ', Mon DD, YYYY at HH12:MI AM') AS event_date,mec.description as event_category_description FROM mag_event me INNER JOIN mag_event_category mec ON me.event_category_id = mec.id WHERE me.id = {tempData.id} AND me.company_id = {companyID} AND me.is_deleted = false;";

            return QueryContext<MagEventDetail>(query).FirstOrDefault();
        }

        public MagEventDetail GetTempEventDetail_ByReqID(int req_id, int companyID)
        {
            // Reads the values straight from the request row instead of from mag_event, renaming
            // event_date_time to date_time so it maps onto the detail; every other detail property
            // keeps its default.
            var query = $"select title, duration, place, event_date_time as date_time, description from mag_event_request where id = {req_id} and company_id={companyID} and is_deleted=false;";
            return QueryContext<MagEventDetail>(query).FirstOrDefault();
        }

        /// <summary>
        /// Deletes the permission rows whose role_id equals the first argument, whose company_id
        /// equals companyID and whose pcode equals the second argument.
        /// </summary>
        public void Removepermission(int person_id, int no, int companyID)
        {
            var query = string.Empty;
            query = string.Format(@"DELETE from company_role_module_permissions where role_id = " + person_id + " AND company_id = " + companyID + " AND pcode = " + no + " ");
            this.ExecuteQuery(query);
        }

        /// <summary>
        /// Returns a List&lt;MagEventExcel&gt; typed as object, so callers must cast it back; all
        /// columns come from mag_event_view.
        /// </summary>
        public object GetEventForExport(int id)
        {
            var query = $"SELECT * FROM mag_event_view WHERE id = {id}";
            return QueryContext<MagEventExcel>(query).ToList();
        }

        /// <summary>
        /// Applies the same filter rules as the chart overload of GetMagEventByCategoryId, but
        /// against mag_event_view's event_date_from column, with an optional category condition,
        /// and it returns export rows typed as object.
        /// </summary>
        public object GetEventsForExport(EventChartViewModel filterObject, int company_id)
        {
            string filterText = " is_deleted = false";
            filterText = filterText + " AND company_id = " + company_id;
            filterText = filterText + " AND event_date_from >= " + ToSqlLiteral(filterObject.filter_start_date);
            filterText = filterText + " AND event_date_from <= " + ToSqlLiteral(filterObject.filter_end_date);

            // A category id of 0 or below means all categories.
            if (filterObject.filter_event_category_id > 0)
                filterText = filterText + " AND event_category_id = " + filterObject.filter_event_category_id;

            if (filterObject.filter_action_status_target_type > 0)
                filterText = filterText + " AND status = " + filterObject.filter_action_status_target_type;

            // Unlike the chart overload, a null id list is first replaced by an empty string, so
            // it normalises to "" and adds no id condition.
            filterObject.filter_task_id_comma_sep = string.Join(",", (filterObject.filter_task_id_comma_sep ?? "").Trim().Replace(" ", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            if (!string.IsNullOrEmpty(filterObject.filter_task_id_comma_sep) && filterObject.filter_task_id_comma_sep.Contains(",")
                && filterObject.filter_task_id_comma_sep.All(c => char.IsDigit(c) || c == ','))
                filterText = filterText + " AND id IN (" + filterObject.filter_task_id_comma_sep + ")";

            if (!string.IsNullOrEmpty(filterObject.filter_task_description))
                filterText = filterText + " AND title LIKE '%" + filterObject.filter_task_description.Replace("'", "''") + "%'";

            // This query is sent without a trailing semicolon, unlike the others in the class.
            var query = $"SELECT * FROM mag_event_view WHERE {filterText}";
            return QueryContext<MagEventExcel>(query).ToList();
        }

        public MagEventDetail GetMagEventDetailById(int event_id, int companyID, int person_id)
        {
            // Extends the single-event detail with one person's participation status; the outer
            // join still returns the event when that person has no participant row, leaving
            // participation_status null.
            var query = $"SELECT " +
	                        $"me.*, " +
	                        $"me.place AS event_location, " +
	                        $"TRIM(to_char(date_time, 'Day')) || to_char(date_time, ', Mon DD, YYYY at HH12:MI AM') AS event_date," +
	                        $"mec.description as event_category_description," +
	                        $"mep.status AS participation_status " +
                        $"FROM mag_event me " +
                        $"INNER JOIN mag_event_category mec " +
                        $"ON me.event_category_id = mec.id " +
                        $"LEFT OUTER JOIN mag_event_participant mep " +
                        $"ON mep.mag_event_id = me.id AND mep.person_id = {person_id} " +
                        $"WHERE me.id = {event_id} AND me.company_id = {companyID};";
            return QueryContext<MagEventDetail>(query).FirstOrDefault();
        }

        /// <summary>
        /// Lists the published, active events of one category that a person may see, in two sets:
        /// events with no non-deleted visibility row are open to everyone, and events that have
        /// such rows are included only when the person is targeted. The targeted set comes first in
        /// the result and the open set after it, each ordered by date_time on its own.
        /// </summary>
        public List<MagEventDTO> GetEventsByCategory(int company_id, int category_id, int person_id)
        {
            // The NOT IN subquery treats any event with at least one non-deleted visibility row in
            // this company and category as restricted, so those events are left out of this open
            // set.
            var query0 = $"SELECT ma.id, ma.title, ma.event_category_id AS category_id, ma.date_time, upper(to_char(date_time, 'Mon')) AS event_month, " +
                                $"TO_CHAR(ma.date_time :: DATE, 'dd') AS event_day, " +
                                $"TRIM(to_char(ma.date_time, 'Day')) || ', ' || to_char(ma.date_time::Time, 'HH12:MI AM') AS event_date, " +
                                $"ma.place AS event_location, mep.status AS participation_status " +
                                $"FROM mag_event ma " +
                                $"LEFT OUTER JOIN mag_event_participant mep " +
                                $"ON mep.mag_event_id = ma.id AND mep.person_id = {person_id} " +
                                $"WHERE ma.company_id = {company_id} AND ma.event_category_id = {category_id} AND ma.status = {(int)Enums.EventStatus.Published} AND ma.active = true " +
                                $"AND ma.id NOT IN (select distinct mag_event_id from mag_event_visible_to_user " +
                                $"inner join mag_event on mag_event.id = mag_event_visible_to_user.mag_event_id where mag_event_visible_to_user.company_id = {company_id} " +
                                $"and mag_event_visible_to_user.is_deleted = false and event_category_id = {category_id}) " +
                                $"order by ma.date_time;";
            var data = QueryContext<EventView>(query0).ToList();

            // The Visible_user derived table collects (person, event) pairs from three kinds of
            // visibility rows, chosen by user_type: member groups joined to their members,
            // individual members, and member segments joined to their members. In each kind,
            // mag_event_visible_to_user.person_id holds the group, person or segment id. UNION
            // removes duplicate pairs, so a person targeted both individually and through a group
            // yields one pair for that event.
            var query = $"SELECT ma.id, ma.title, ma.event_category_id AS category_id, ma.date_time, " +
                            $"upper(to_char(date_time, 'Mon')) AS event_month, TO_CHAR(ma.date_time :: DATE, 'dd') AS event_day, " +
                            $"TRIM(to_char(ma.date_time, 'Day')) || ', ' || to_char(ma.date_time::Time, 'HH12:MI AM') AS event_date, " +
                            $"ma.place AS event_location, mep.status AS participation_status " +
                            $"FROM mag_event ma " +
                            $"LEFT OUTER JOIN mag_event_participant mep " +
                            $"ON mep.mag_event_id = ma.id AND mep.person_id = {person_id} " +
                            $"left join (select distinct mag_member_group_member.person_id, mag_event_visible_to_user.mag_event_id from mag_member_group_member inner join mag_event_visible_to_user on mag_event_visible_to_user.person_id = mag_member_group_member.member_group_id where user_type = {(int)Enums.MagEventUserType.MemberGroups} " +
                                    $"and mag_event_visible_to_user.company_id = {company_id} " +
                                    $"UNION select person_id, mag_event_visible_to_user.mag_event_id from mag_event_visible_to_user where user_type = {(int)Enums.MagEventUserType.IndividualMembers} " +
                                    $"and mag_event_visible_to_user.company_id = {company_id} " +
                                    $"union select member_id as person_id, mag_event_visible_to_user.mag_event_id from mag_my_product_member_segment_member inner join mag_event_visible_to_user on mag_event_visible_to_user.person_id = mag_my_product_member_segment_member.member_segment_id where user_type = {(int)Enums.MagEventUserType.MemberSegments} " +
                                    $"and mag_event_visible_to_user.company_id = {company_id}) as Visible_user " +
                                    $"on Visible_user.mag_event_id = ma.id " +
                                    $"WHERE ma.company_id = {company_id} AND ma.event_category_id = {category_id} AND ma.status = {(int)Enums.EventStatus.Published} AND ma.active = true AND Visible_user.person_id = {person_id} " +
                                    $"AND ma.id IN (select distinct mag_event_id from mag_event_visible_to_user " +
                                    $"inner join mag_event on mag_event.id = mag_event_visible_to_user.mag_event_id where mag_event_visible_to_user.company_id = {company_id} " +
                                    $"and mag_event_visible_to_user.is_deleted = false and event_category_id = {category_id}) " +
                                    $"order by ma.date_time;";
            var filteredData = QueryContext<EventView>(query).ToList();

            var events = new List<MagEventDTO>();

            // The month, day and date strings in the DTO are built in C# from date_time by the
            // helpers below, using the stored value without time zone conversion.
            foreach (var item in filteredData)
            {
                events.Add(new MagEventDTO
                {
                    id = item.id,
                    event_category_id = item.category_id,
                    title = item.title,
                    event_month = GetMonthName(item.date_time),
                    event_day = GetDay(item.date_time),
                    event_date = GetEventDateTime(item.date_time),
                    event_location = item.event_location,
                    participation_status = item.participation_status
                });
            }

            // Open events are appended after the targeted ones, so the combined list is not sorted
            // by date as a whole.
            foreach(var item in data)
            {
                events.Add(new MagEventDTO
                {
                    id = item.id,
                    event_category_id = item.category_id,
                    title = item.title,
                    event_month = GetMonthName(item.date_time),
                    event_day = GetDay(item.date_time),
                    event_date = GetEventDateTime(item.date_time),
                    event_location = item.event_location,
                    participation_status = item.participation_status
                });
            }


            return events;
        }


        /// <summary>
        /// Runs the same two queries as GetEventsByCategory, but shifts each event time from UTC
        /// into the given time zone before the month, day and date strings are built.
        /// </summary>
        public List<MagEventDTO> GetEventsByCategoryinConvertedTimeZone(int company_id, int category_id, int person_id, string timezone_code)
        {
            var query0 = $"SELECT ma.id, ma.title, ma.event_category_id AS category_id, ma.date_time, upper(to_char(date_time, 'Mon')) AS event_month, " +
                               $"TO_CHAR(ma.date_time :: DATE, 'dd') AS event_day, " +
                               $"TRIM(to_char(ma.date_time, 'Day')) || ', ' || to_char(ma.date_time::Time, 'HH12:MI AM') AS event_date, " +
                               $"ma.place AS event_location, mep.status AS participation_status " +
                               $"FROM mag_event ma " +
                               $"LEFT OUTER JOIN mag_event_participant mep " +
                               $"ON mep.mag_event_id = ma.id AND mep.person_id = {person_id} " +
                               $"WHERE ma.company_id = {company_id} AND ma.event_category_id = {category_id} AND ma.status = {(int)Enums.EventStatus.Published} AND ma.active = true " +
                               $"AND ma.id NOT IN (select distinct mag_event_id from mag_event_visible_to_user " +
                               $"inner join mag_event on mag_event.id = mag_event_visible_to_user.mag_event_id where mag_event_visible_to_user.company_id = {company_id} " +
                               $"and mag_event_visible_to_user.is_deleted = false and event_category_id = {category_id}) " +
                               $"order by ma.date_time;";
            var data = QueryContext<EventView>(query0).ToList();

            var query = $"SELECT ma.id, ma.title, ma.event_category_id AS category_id, ma.date_time, " +
                            $"upper(to_char(date_time, 'Mon')) AS event_month, TO_CHAR(ma.date_time :: DATE, 'dd') AS event_day, " +
                            $"TRIM(to_char(ma.date_time, 'Day')) || ', ' || to_char(ma.date_time::Time, 'HH12:MI AM') AS event_date, " +
                            $"ma.place AS event_location, mep.status AS participation_status " +
                            $"FROM mag_event ma " +
                            $"LEFT OUTER JOIN mag_event_participant mep " +
                            $"ON mep.mag_event_id = ma.id AND mep.person_id = {person_id} " +
                            $"left join (select distinct mag_member_group_member.person_id, mag_event_visible_to_user.mag_event_id from mag_member_group_member inner join mag_event_visible_to_user on mag_event_visible_to_user.person_id = mag_member_group_member.member_group_id where user_type = {(int)Enums.MagEventUserType.MemberGroups} " +
                                    $"and mag_event_visible_to_user.company_id = {company_id} " +
                                    $"UNION select person_id, mag_event_visible_to_user.mag_event_id from mag_event_visible_to_user where user_type = {(int)Enums.MagEventUserType.IndividualMembers} " +
                                    $"and mag_event_visible_to_user.company_id = {company_id} " +
                                    $"union select member_id as person_id, mag_event_visible_to_user.mag_event_id from mag_my_product_member_segment_member inner join mag_event_visible_to_user on mag_event_visible_to_user.person_id = mag_my_product_member_segment_member.member_segment_id where user_type = {(int)Enums.MagEventUserType.MemberSegments} " +
                                    $"and mag_event_visible_to_user.company_id = {company_id}) as Visible_user " +
                                    $"on Visible_user.mag_event_id = ma.id " +
                                    $"WHERE ma.company_id = {company_id} AND ma.event_category_id = {category_id} AND ma.status = {(int)Enums.EventStatus.Published} AND ma.active = true AND Visible_user.person_id = {person_id} " +
                                    $"AND ma.id IN (select distinct mag_event_id from mag_event_visible_to_user " +
                                    $"inner join mag_event on mag_event.id = mag_event_visible_to_user.mag_event_id where mag_event_visible_to_user.company_id = {company_id} " +
                                    $"and mag_event_visible_to_user.is_deleted = false and event_category_id = {category_id}) " +
                                    $"order by ma.date_time;";
            var filteredData = QueryContext<EventView>(query).ToList();

            var events = new List<MagEventDTO>();
            // Both the restricted events and then the open events are shifted from UTC into the
            // viewer's time zone.
            foreach (var item in filteredData.Concat(data))
            {
                // The converter returns a nullable value, and .Value is taken from it; the
                // converted time overwrites item.date_time in place, so the helpers below format
                // the local time.
                var date_time_string = new TimeZoneConverter().ConvertTimeFromUtc(timezone_code, item.date_time);

                item.date_time = date_time_string.Value;

                events.Add(new MagEventDTO
                {
                    id = item.id,
                    event_category_id = item.category_id,
                    title = item.title,
                    event_month = GetMonthName(item.date_time),
                    event_day = GetDay(item.date_time),
                    event_date = GetEventDateTime(item.date_time),
                    event_location = item.event_location,
                    participation_status = item.participation_status
                });
            }

            return events;
        }

        /// <summary>
        /// Turns any value into a quoted SQL string literal: Convert.ToString uses the current
        /// culture, so dates appear in that culture's format, and a null value becomes the empty
        /// string, giving ''. Embedded quotes are doubled, so ab'c becomes 'ab''c'.
        /// </summary>
        private static string ToSqlLiteral(object value)
        {
            return "'" + Convert.ToString(value).Replace("'", "''") + "'";
        }

        public string GetMonthName(DateTime date)
        {
            // "MMM" gives the abbreviated month name for the current culture.
            return date.ToString("MMM");
        }

        public string GetDay(DateTime date)
        {
            // Gives the day of the month without a leading zero, so the 5th yields "5", whereas
            // the SQL 'dd' column would give "05".
            return date.Day.ToString();
        }

        public string GetEventDateTime(DateTime date)
        {
            // Joins the full weekday name and a 12-hour time with its AM/PM designator; a Monday
            // at 18:30 under en-US gives "Monday, 06:30 PM".
            return date.ToString("dddd") + ", " + string.Format("{0:hh:mm tt}", date);
        }
        #region POA Custom Backend Services
        public List<MagEvent> Get_Event_To_Publish()
        {
            // Picks drafts with auto-publish switched on whose publish date is at or before the
            // database's now(); the caller is expected to pass each one to
            // Update_Scheduled_Event_Status.
            var query = $"SELECT * FROM mag_event WHERE status = {(int)Enums.EventStatus.Draft} AND is_auto_publish = true AND auto_publish_date <= now()";
            return QueryContext<MagEvent>(query).ToList();
        }

        public List<MagEvent> Get_Event_To_Archive()
        {
            // Unlike the publish query, this one selects due events without checking their current
            // status.
            var query = $"SELECT * FROM mag_event WHERE is_auto_archive = true AND auto_archive_date <= now()";
            return QueryContext<MagEvent>(query).ToList();
        }

        /// <summary>
        /// Sets the new status on the passed entity, which the caller also sees, then writes every
        /// column in updateSql from that entity back to its row; the row returned by Update is
        /// discarded.
        /// </summary>
        public void Update_Scheduled_Event_Status(MagEvent item, int status)
        {
            item.status = status;
            Update(item);
        }
        #endregion
    }
}
