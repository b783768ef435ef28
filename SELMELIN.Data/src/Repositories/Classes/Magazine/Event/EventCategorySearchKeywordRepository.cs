/*
 * Maps rows of mag_event_category_search_keyword, each linking an event category to a search
 * keyword for a company, onto EventCategorySearchKeyword through a Dapper repository. The SQL
 * properties give the base class its parameterized statements. UpsertEventCategorySearchKeyword
 * builds its own INSERT or UPDATE text from the record's id and runs it directly. Two read methods
 * list the links for one company and category: one returns raw link rows, including those flagged
 * is_deleted; the other joins mag_search_keyword to return keyword texts for display and skips
 * soft-deleted links. Both reads return an empty list without querying when either id is zero.
 */
namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    using BTInfra.Data.Dapper;
    using SELMELIN.POCOs.Magazine;
    using SELMELIN.POCOs.Magazine.Events;
    using System.Collections.Generic;
    using System.Linq;

    public class EventCategorySearchKeywordRepository : DapperRepository<EventCategorySearchKeyword>
    {
        public EventCategorySearchKeywordRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        { }

        public EventCategorySearchKeywordRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        { }

        /// <summary>
        /// The {where} and {orderby} tokens stand in for fixed clauses, so any filter and order are
        /// supplied from outside this class. The column list matches what insertSql and updateSql
        /// return.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	id,event_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_event_category_search_keyword {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_event_category_search_keyword {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database clock via now(), so those
                // values on the object are never written. RETURNING hands back the stored row with
                // its new id.
                return @"INSERT INTO mag_event_category_search_keyword(event_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:event_category_id,:search_keyword_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,event_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only the category, keyword, audit and deleted columns are set. create_date,
                // create_user and company_id keep the values written at insert.
                return @"UPDATE mag_event_category_search_keyword 
                            SET event_category_id=:category_id,
                                search_keyword_id=:search_keyword_id,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,event_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Removes the row outright, unlike the is_deleted flag that the other statements
                // set and that GetExistingSearchKeywordTexts filters on.
                return "DELETE FROM mag_event_category_search_keyword WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 marks a new link: it is inserted with personID as both create_user and
        /// last_user and with companyID as owner. Any other id updates that row and leaves
        /// company_id and the creation fields alone. RETURNING * lets FirstOrDefault return the
        /// stored row, or null when the update matches no id.
        /// </summary>
        public EventCategorySearchKeyword UpsertEventCategorySearchKeyword(EventCategorySearchKeyword data, int personID, int companyID)
        {
            string query = string.Empty;
            if (data.id == 0)
            {
                query = string.Format(@"INSERT INTO mag_event_category_search_keyword(event_category_id,search_keyword_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}',now(),'{2}',now(),'{3}','{4}', '{5}')
                        RETURNING *;",
                        data.event_category_id,
                        data.search_keyword_id,
                        personID,
                        personID,
                        companyID,
                        data.is_deleted
                        );
            }
            else
            {
                query = string.Format(@"UPDATE mag_event_category_search_keyword 
                            SET event_category_id='{0}',
                                search_keyword_id='{1}',
                                last_update=now(),
                                last_user='{2}',
                                is_deleted='{3}'
                         WHERE id='{4}'
                            RETURNING *;",
                        data.event_category_id,
                        data.search_keyword_id,
                        personID,
                        data.is_deleted,
                        data.id
                        );
            }
            return this.QueryContext<EventCategorySearchKeyword>(query).FirstOrDefault();
        }

        public List<EventCategorySearchKeyword> GetExistingEventCategorySearchKeywords(int company_id, int event_category_id)
        {
            List<EventCategorySearchKeyword> Keywords = new List<EventCategorySearchKeyword>();
            string query = string.Empty;
            // A zero company or category id skips the query and returns the empty list created
            // above.
            if (company_id != 0 && event_category_id != 0)
            {
                query = string.Format(@"SELECT id, event_category_id, search_keyword_id from mag_event_category_search_keyword WHERE company_id = {0} AND event_category_id = {1}",
                    company_id,
                    event_category_id);
                Keywords = this.QueryContext<EventCategorySearchKeyword>(query).ToList();
            }
            return Keywords;
        }

        public List<EventCategorySearchKeywordVM> GetExistingSearchKeywordTexts(int company_id, int event_category_id)
        {
            List<EventCategorySearchKeywordVM> Keywords = new List<EventCategorySearchKeywordVM>();
            string query = string.Empty;
            if (company_id != 0 && event_category_id != 0)
            {
                // The category id is aliased, description is selected twice (once as label), and
                // visible is the constant true, so each row fills the view model's fields by name.
                query = string.Format(@"SELECT cs.event_category_id AS event_category_id, sk.id, sk.description, sk.description AS label, true AS visible FROM mag_event_category_search_keyword cs INNER JOIN mag_search_keyword sk ON cs.search_keyword_id = sk.id WHERE cs.company_id={0} AND cs.event_category_id={1} AND cs.is_deleted = false",
                    company_id,
                    event_category_id);
                Keywords = this.QueryContext<EventCategorySearchKeywordVM>(query).ToList();
            }
            return Keywords;
        }


    }
}
