/*
 * Reads tickets from search_company_ticket for listing, counting and spreadsheet export; the
 * insert, update and delete templates throw, so nothing is written here. selectSql and countSql
 * place their {where}, {orderby} and paging placeholders inside a subquery, so filtering and
 * paging act on tickets before people and parameter titles are joined on. excel builds its own
 * query from a caller-supplied where clause, checked sort settings, page numbers and the active
 * custom parameters. It adds one output column per active parameter and aggregates each ticket's
 * conversation into a single comments text.
 */
using BTInfra.Data.Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using SELMELIN.POCOs;
using SELMELIN.POCOs.Tickets;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Repositories.Classes
{
    public class SearchTicketRepository : DapperRepository<SearchTicket>
    {
        public SearchTicketRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public SearchTicketRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // lpad turns ticket_id into an eight-digit code, so 42 becomes 00000042. Store and
                // category descriptions show the code alone when it is non-empty and equal to the
                // description, otherwise code, space, description: S1 with S1 gives S1, S1 with
                // Main gives S1 Main, and a null code gives null because || with null yields null.
                // The same rule makes cancelled_by_full_name null when any name part is null. The
                // placeholders follow the store and category joins, so a where clause here may use
                // store_description and category_description.
                return @"
                SELECT 
                    src.ticket_id,
                    lpad(src.ticket_id::text, 8, '0'::text) AS code,
                    src.subject,
                    src.description,
                    src.category,
                    src.category_description,                    
                    src.status,
                    status_code,
                    status_description,
                    src.priority,
                    src.create_date,
                    src.create_user,
                    src.last_update,
                    src.last_user,
                    src.company_id,                    
                    src.cancelled_by,
                    src.store_id,
                     store_description,
                    sys_status,
                    src.text_parametre_1,
                    src.text_parametre_2,
                    src.text_parametre_3,
                    src.text_parametre_4,
                    src.text_parametre_5,
                    src.text_parametre_6,
                    src.text_parametre_7,
                    src.text_parametre_8,
                    src.text_parametre_9,
                    src.text_parametre_10,
                    src.decimal_parametre_1,
                    src.decimal_parametre_2,
                    src.decimal_parametre_3,
                    src.decimal_parametre_4,
                    src.decimal_parametre_5,
                    src.decimal_parametre_6,
                    src.decimal_parametre_7,
                    src.decimal_parametre_8,
                    src.decimal_parametre_9,
                    src.decimal_parametre_10,
                    src.int_parametre_1,
                    src.int_parametre_2,
                    src.int_parametre_3,
                    src.int_parametre_4,
                    src.int_parametre_5,
                    src.int_parametre_6,
                    src.int_parametre_7,
                    src.int_parametre_8,
                    src.int_parametre_9,
                    src.int_parametre_10,
                    src.master_list_parametre_1,
                    src.master_list_parametre_2,
                    src.master_list_parametre_3,
                    src.master_list_parametre_4,
                    src.master_list_parametre_5,
                    src.master_list_parametre_6,
                    src.master_list_parametre_7,
                    src.master_list_parametre_8,
                    src.master_list_parametre_9,
                    src.master_list_parametre_10,
                    src.datetime_parametre_1,
                    src.datetime_parametre_2,
                    src.datetime_parametre_3,
                    src.datetime_parametre_4,
                    src.datetime_parametre_5,
                    src.datetime_parametre_6,
                    src.datetime_parametre_7,
                    src.datetime_parametre_8,
                    src.datetime_parametre_9,
                    src.datetime_parametre_10,
		            pv.master_list_title_1,
		            pv.master_list_title_2,
		            pv.master_list_title_3,
		            pv.master_list_title_4,
		            pv.master_list_title_5,
		            pv.master_list_title_6,
		            pv.master_list_title_7,
		            pv.master_list_title_8,
		            pv.master_list_title_9,
		            pv.master_list_title_10,
                    (((person.employee_code::text || ' '::text) || person.first_name::text) || ' '::text) || person.last_name::text AS cancelled_by_full_name,
                    src.assignee_person_id AS assignee_person_id
                FROM (
	                SELECT ticket_id,sct.code,subject,sct.description,category,status,priority,sct.create_date,sct.create_user,sct.last_update,sct.last_user,sct.company_id,cancelled_by,sct.store_id,response_date,completion_date,
                            text_parametre_1,text_parametre_2 ,text_parametre_3,text_parametre_4,text_parametre_5,
                                        text_parametre_6,text_parametre_7,text_parametre_8,text_parametre_9,text_parametre_10,
                                decimal_parametre_1,decimal_parametre_2 ,decimal_parametre_3,decimal_parametre_4,
                                        decimal_parametre_5,decimal_parametre_6,decimal_parametre_7,decimal_parametre_8,decimal_parametre_9,decimal_parametre_10,
                                int_parametre_1,int_parametre_2 ,int_parametre_3,int_parametre_4,
                                        int_parametre_5,int_parametre_6,int_parametre_7,int_parametre_8,int_parametre_9,int_parametre_10,
                                master_list_parametre_1,master_list_parametre_2 ,master_list_parametre_3,master_list_parametre_4,
                                        master_list_parametre_5,master_list_parametre_6,master_list_parametre_7,master_list_parametre_8,master_list_parametre_9,master_list_parametre_10,             
                                datetime_parametre_1,datetime_parametre_2 ,datetime_parametre_3,datetime_parametre_4,
                                        datetime_parametre_5,datetime_parametre_6,datetime_parametre_7,datetime_parametre_8,datetime_parametre_9,datetime_parametre_10,
                                status_code,status_description,sys_status,assignee_person_id,attachment_count,attachmentvisibility,file_name,file_extension,area_ids,
										store_description,category_description
	                FROM search_company_ticket sct
                LEFT OUTER JOIN (
											SELECT store_id as store_id1, CASE WHEN NOT ((store_code = '') IS NOT FALSE) AND store_code = description THEN store_code ELSE (store_code::text || ' '::text) || description::text END AS store_description
											FROM company_stores 
											)cs
											ON store_id1 = sct.store_id 
                LEFT OUTER JOIN	(
											SELECT category_id,CASE WHEN NOT ((code = '') IS NOT FALSE) AND code = description THEN code ELSE (code::text || ' '::text) || description::text END AS category_description
											FROM company_ticket_category
											)  ctc
											ON ctc.category_id = sct.category    
                {where} {orderby} {page_limit} {page_offset}     
                ) src                
                LEFT OUTER JOIN person ON person.person_id = src.cancelled_by
                LEFT OUTER JOIN company_ticket_params_view pv ON pv.ticket_id = src.ticket_id
                ;";
            }
        }


        public override string countSql
        {
            get
            {
                // Counts tickets with the same {where} as selectSql but without the store and
                // category joins inside the subquery, so a filter shared with the count may only
                // name the columns of search_company_ticket listed here.
                return @"
                  SELECT 
                    count(src.*)
                FROM (
	                SELECT ticket_id, subject, description, category, status, priority, create_date, 
	                       create_user, last_update, last_user, company_id, cancelled_by, 
	                       store_id, status_code, sys_status, assignee_person_id
	                FROM search_company_ticket
                    {where}
                ) src                
                LEFT OUTER JOIN person ON person.person_id = src.cancelled_by
                LEFT OUTER JOIN company_ticket_category ON company_ticket_category.category_id = src.category                
                ;";
            }
        }

        /// <summary>
        /// The three write templates throw NotSupportedException when read, which keeps this
        /// repository read-only.
        /// </summary>
        public override string insertSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string updateSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

		/// <summary>
		/// Builds and runs the export query for one page of tickets; whereClause is inserted
		/// verbatim into the inner WHERE, so it must be a non-empty SQL condition over
		/// search_company_ticket. Rows are typed as object because the column set depends on
		/// activeCustomParamsSettings.
		/// </summary>
		public List<object> excel(string whereClause, PagingQuery Paging, List<TicketParamSettings> activeCustomParamsSettings)
		{
			var orderByClause = string.Empty;
			// With no sort field the export is ordered by ticket_id ascending.
			if (string.IsNullOrEmpty(Paging.sortField))
			{
				orderByClause = @"ticket_id ASC";
			}
			else
			{
				// Sort values are spliced into ORDER BY, so a field with characters other than
				// letters, digits, underscore and dot falls back to ticket_id, and an order other
				// than blank, asc or desc in any letter case is dropped.
				var sortField = Regex.IsMatch(Paging.sortField, @"^[A-Za-z0-9_.]+$") ? Paging.sortField : "ticket_id";
				var sortOrder = Regex.IsMatch(Paging.sortOrder ?? string.Empty, @"^\s*(?i:asc|desc)?\s*$") ? Paging.sortOrder : string.Empty;
				// Any field name containing code is replaced by ticket_id, since the shown code is
				// the zero-padded ticket_id; field code with order DESC gives ticket_id DESC.
				orderByClause = sortField.Contains("code") ? "ticket_id " + sortOrder : sortField + " " + sortOrder;
			}
			// A page size of "0" means LIMIT ALL.
			var limit = Paging.pageSize.Equals("0") ? "ALL" : Paging.pageSize;
			// offset equals (pageIndex - 1) * pageSize: page 3 with size 20 starts at row 40. With
			// size "0" it is 0, so LIMIT ALL starts at the first row. Convert.ToInt32 throws
			// FormatException if either value is not numeric.
			int offset = Convert.ToInt32(Paging.pageIndex) * Convert.ToInt32(Paging.pageSize) - Convert.ToInt32(Paging.pageSize);
			var sql_parametreColumns = string.Empty;
			var sql_joins = string.Empty;
			var sql_parametreGroupByColumns = string.Empty;
			var sql_msi_alias = string.Empty;

			// Each active parameter adds a select column and matching GROUP BY entries, because
			// the main query groups per ticket to aggregate comments and every non-aggregated
			// column must be grouped.
			foreach (var setting in activeCustomParamsSettings)
			{
				if (setting.param_type == (int)Enums.TicketParamsType.MasterList)
				{
					// The join alias is the second space-separated word of param_name, so Param 3
					// gives msi3; a name without a space makes the index throw
					// IndexOutOfRangeException, and master-list parameters need distinct second
					// words to get distinct aliases.
					sql_msi_alias = setting.param_name.Split(' ')[1];
					// A master-list value is shown as the item's title and description joined by a
					// space, under the parameter's own column name.
					sql_parametreColumns += @",msi" + sql_msi_alias + ".title || ' ' || msi" + sql_msi_alias + ".description as "+ setting.param_column;
					sql_joins += " LEFT OUTER JOIN master_list_item msi" + sql_msi_alias + " ON msi" + sql_msi_alias + ".id = src." + setting.param_column;
					sql_parametreGroupByColumns += @",msi" + sql_msi_alias + ".title,msi"+sql_msi_alias+ ".description";
				}
				else if(setting.param_type == (int)Enums.TicketParamsType.Datetime)
				{
					// Date parameters are formatted as DD/MM/YYYY; all other types are output
					// unchanged.
					sql_parametreColumns += @",to_char(" + setting.param_column + ", 'DD/MM/YYYY') as " + setting.param_column;
					sql_parametreGroupByColumns += @"," + setting.param_column;
				}
				else
				{
					sql_parametreColumns += @"," + setting.param_column;
					sql_parametreGroupByColumns += @"," + setting.param_column;
				}
			}

			// Placeholders are {0} filter, {1} order, {2} limit, {3} offset, {4} parameter
			// columns, {5} master-list joins and {6} extra GROUP BY columns. Paging runs in the
			// inner subquery, so LIMIT counts tickets rather than the comment rows the
			// conversation join produces. string_agg merges a ticket's comments into one text,
			// each as date - author : message followed by a newline; region and address are always
			// empty text.
			var sql = string.Format(@"SELECT 
                    DISTINCT(src.ticket_id),
			        p1.employee_code || ' ' || p1.first_name || ' ' || p1.last_name as create_user_name,
			        s.store_code || ' ' || s.description as store_description,
			        ''::TEXT as region,
			        ''::TEXT as address,
                    sys_status,
			        status_description,
                    src.subject,
                    src.description,
			        to_char(src.create_date, 'DD/MM/YYYY') as create_date,
                    CASE WHEN NOT ((company_ticket_category.code = '') IS NOT FALSE) AND company_ticket_category.code = company_ticket_category.description THEN company_ticket_category.code ELSE (company_ticket_category.code::text || ' '::text) || company_ticket_category.description::text END AS category_description,                    
			        string_agg((to_char(tc.create_date, 'DD/MM/YYYY') || ' - ' || p4.employee_code || ' ' || p4.first_name|| ' ' || p4.last_name || ' : ' || tc.message || chr(10))::text, ''::text) AS comments,
			        p3.employee_code || ' ' || p3.first_name || ' ' || p3.last_name as assignee_name,
                    to_char(response_date, 'DD/MM/YYYY') as response_date,
                    to_char(completion_date, 'DD/MM/YYYY') as completion_date
                    {4}
                FROM (
	                SELECT 
                        *
	                FROM search_company_ticket
                    WHERE {0} LIMIT {2} OFFSET {3}
                ) src
	            LEFT JOIN company_stores s ON s.store_id = src.store_id AND src.company_id = src.company_id
                LEFT OUTER JOIN person p1 ON p1.person_id = src.create_user     
                LEFT OUTER JOIN person p2 ON p2.person_id = src.cancelled_by
                LEFT OUTER JOIN person p3 ON p3.person_id = src.assignee_person_id
                LEFT OUTER JOIN company_ticket_category ON company_ticket_category.category_id = src.category
                {5} 
                LEFT OUTER JOIN company_ticket_conversation tc ON tc.ticket_id = src.ticket_id
                LEFT OUTER JOIN person p4 ON p4.person_id = tc.person_id      
                    GROUP BY src.ticket_id,src.subject,src.description,status_description,src.create_date,response_date,completion_date,assignee_name,store_description,create_user_name,
                             company_ticket_category.code,company_ticket_category.description,sys_status
                {6}
                ORDER BY {1}
                ", whereClause, orderByClause, limit, offset.ToString(), sql_parametreColumns, sql_joins, sql_parametreGroupByColumns);
			return QueryContext<object>(sql).ToList();
		}
    }
}
