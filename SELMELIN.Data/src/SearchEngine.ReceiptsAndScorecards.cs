/*
 * Runs three paged searches against PostgreSQL for the partial SearchEngine class. Questionnaire
 * related entity types and scorecards build a PagingExtender from the incoming PagingQuery and run
 * it through SQLExecute. Receipts instead go through an EreceiptsRepo over Dapper, with a where
 * clause built by hand and named parameters. Sort fields, and filter keys that become column
 * names, are first checked by the shared IsColumnName pattern. Each method catches any exception,
 * logs its message under a method tag and returns null, so callers must treat null as failure.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using Newtonsoft.Json.Linq;
using SELMELIN.POCOs;
using Dapper;
using System.Data;
using System.Linq;
using System.Text;
using System.Dynamic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Npgsql;
using Npgsql.Schema;
using BTInfra.Data.Dapper;
using BTInfra.Data;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        public dynamic SearchQuestionnairesRelatedEntitiesTypes(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // The default order is type_id ascending. It is replaced only when sortField is
                // non-empty and passes IsColumnName. A null sortField throws on ToString and ends
                // in the catch block.
                List<SortNode> sort = new List<SortNode> { new SortNode() { key = "type_id", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0 && IsColumnName(Paging.sortField))
                {
                    // Any sortOrder other than "desc" in some casing gives ASC. For example,
                    // "Desc" gives DESC and "down" gives ASC.
                    sort = new List<SortNode> { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "DESC") ? dbSortDirection.DESC : dbSortDirection.ASC } };
                }

                // The paging values arrive as strings, so a non-numeric value makes int.Parse
                // throw. A totalPages of 0 or less becomes 1. Filters whose key fails IsColumnName
                // are dropped silently rather than rejected.
                PagingExtender _Paging = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Where(f => IsColumnName(f.key)).Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>() { }
                };

                dynamic response = new ExpandoObject();
                // The SQLExecute is disposed when the using block ends. Select runs inside the
                // block, and its result replaces the empty ExpandoObject created above.
                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    response = sqlExec.Select<QuestionnaireRelatedEntityType>(_Paging.GetExtender<QuestionnaireRelatedEntityType>(dbType.POSTGRE), false);
                }

                return response;

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller sees just a null result.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchQuestionnairesRelatedEntitiesTypes", "");
                return null;
            }
        }


      
        /// <summary>
        /// Fills Data and RecordCount with two repository calls that share one filter object and
        /// one where clause.
        /// </summary>
        public PagingResult<ReceiptDTO> SearchReceipts(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {

            try
            {

                PagingResult<ReceiptDTO> response = new PagingResult<ReceiptDTO>();
                PagingParams<string> pagingParams = new PagingParams<string>();

                EreceiptsRepo _eReceiptRepo = new EreceiptsRepo(new DapperContext(ConnStr,AdoProv), "e_receipt_id");
                pagingParams.pageIndex = int.Parse(Paging.pageIndex);
                pagingParams.pageSize = int.Parse(Paging.pageSize);
                
                // A custom sort is used only when the field and the order are both given, the
                // field matches the identifier pattern and the order is ASC or DESC in any casing.
                // These checks matter because String.Format pastes both values straight into the
                // SQL text. For example, "doc_number" with "desc" gives " ORDER BY doc_number desc
                // ".
                if (!String.IsNullOrWhiteSpace(Paging.sortField) && !String.IsNullOrWhiteSpace(Paging.sortOrder)
                    && Regex.IsMatch(Paging.sortField, @"^[A-Za-z_][A-Za-z0-9_.]*$")
                    && Regex.IsMatch(Paging.sortOrder.Trim(), @"^(?i)(ASC|DESC)$"))
                {
                    pagingParams.orderByClause = String.Format(" ORDER BY {0} {1} ", Paging.sortField,Paging.sortOrder.Trim());
                }
                else
                {
                    // Without a valid sort, the newest receipts by e_receipt_id come first.
                    pagingParams.orderByClause = " ORDER BY e_receipt_id DESC ";
                }

                // Each condition appended to _wac starts with " AND ", and each :name placeholder
                // needs a property of the same name on filterObj. The clause goes through
                // TrimWhereClause before use.
                var _wac = new StringBuilder();
                dynamic filterObj = new ExpandoObject();
                // Deleted rows are excluded whatever filters arrive.
                _wac.Append(" AND is_deleted = false ");

                // Only the first filter node with a given key is used. A folder value of "-1"
                // means no status filter, and any other value must parse as an int.
                FilterNode _flagFilter = Paging.filter.Where(f => f.key == "folder").FirstOrDefault();
                if (_flagFilter != null && _flagFilter.value != "-1")
                {
                    _wac.Append(" AND status = :status ");
                    AddProperty(filterObj, "status", int.Parse(_flagFilter.value));
                }

                // doc_number and customer_code are exact matches on the raw string value.
                _flagFilter = Paging.filter.Where(f => f.key == "doc_number").FirstOrDefault();
                if (_flagFilter != null)
                {
                    _wac.Append(" AND doc_number = :doc_number ");
                    AddProperty(filterObj, "doc_number", _flagFilter.value);
                }

                _flagFilter = Paging.filter.Where(f => f.key == "customer_code").FirstOrDefault();
                if (_flagFilter != null)
                {
                    _wac.Append(" AND customer_code = :customer_code ");
                    AddProperty(filterObj, "customer_code", _flagFilter.value);
                }

                _flagFilter = Paging.filter.Where(f => f.key == "target_email").FirstOrDefault();
                if (_flagFilter != null)
                {
                    // The value is wrapped in % for a substring match, so "abc" becomes "%abc%".
                    // LIKE is case-sensitive in PostgreSQL, unlike the ILIKE used for
                    // source_file_name.
                    _wac.Append(" AND target_email LIKE :target_email ");
                    AddProperty(filterObj, "target_email", "%" + _flagFilter.value + "%");
                }

                _flagFilter = Paging.filter.Where(f => f.key == "requested_sent_date").FirstOrDefault();
                if (_flagFilter != null)
                {
                    // Casting the column to date ignores the time of day, so this bound and the
                    // _to bound below both include their end dates. DateTime.Parse uses the
                    // current culture and throws on text it cannot read.
                    _wac.Append(" AND requested_sent_date::date >= :requested_sent_date ");
                    DateTime requestedsentdate = DateTime.Parse(_flagFilter.value);
                    AddProperty(filterObj, "requested_sent_date", requestedsentdate);
                }

                _flagFilter = Paging.filter.Where(f => f.key == "requested_sent_date_to").FirstOrDefault();
                if (_flagFilter != null)
                {
                    _wac.Append(" AND requested_sent_date::date <= :requested_sent_date_to ");
                    DateTime requestedsentdateto = DateTime.Parse(_flagFilter.value);
                    AddProperty(filterObj, "requested_sent_date_to", requestedsentdateto);
                }
                
                _flagFilter = Paging.filter.Where(f => f.key == "receipt_type").FirstOrDefault();
                if (_flagFilter != null)
                {
                    // receipt_type must parse as an int, or the method returns null.
                    _wac.Append(" AND receipt_type = :receipt_type");
                    AddProperty(filterObj, "receipt_type", int.Parse(_flagFilter.value));
                }

                _flagFilter = Paging.filter.Where(f => f.key == "source_file_name").FirstOrDefault();
                if (_flagFilter != null)
                {
                    // ILIKE with surrounding % gives a case-insensitive substring match on the
                    // file name.
                    _wac.Append(" AND source_file_name ILIKE :source_file_name ");
                    AddProperty(filterObj, "source_file_name","%"+_flagFilter.value+ "%");
                }
                
                // The count call receives the same parameters, clause and paging as the data call,
                // so the two describe the same filtered set.
                response.Data = _eReceiptRepo.GetData(filterObj, TrimWhereClause(_wac), pagingParams: pagingParams);
                response.RecordCount = _eReceiptRepo.GetTotalCount(filterObj, TrimWhereClause(_wac), pagingParams: pagingParams);
                return response;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchReceipts", "");
                return null;
            }
        }


        /// <summary>
        /// Changes the caller's filter list in place: it renames folder to status and adds a
        /// company_id filter. Calling this twice with the same PagingQuery adds company_id twice.
        /// </summary>
        public dynamic SearchScorecards(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {

                // Only the first folder node is renamed, and it then filters on the status column.
                var _flag = Paging.filter.Where(f => f.key == "folder").FirstOrDefault();
                if (_flag != null)
                {
                    _flag.key = "status";
                }

                // The company comes from CurrentProfile.LoginUser, not from the LoginUser
                // parameter.
                Paging.filter.Add(new FilterNode() { key="company_id", mark="equals", value=CurrentProfile.LoginUser.company.ToString()});

                // By default the highest scorecard_id comes first. The same IsColumnName check as
                // above decides whether sortField overrides it.
                List<SortNode> sort = new List<SortNode> { new SortNode() { key = "scorecard_id", order = dbSortDirection.DESC } };

                if (Paging.sortField.ToString().Trim().Length > 0 && IsColumnName(Paging.sortField))
                {
                    sort = new List<SortNode> { new SortNode() { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "DESC") ? dbSortDirection.DESC : dbSortDirection.ASC } };
                }

                // The renamed status filter and the added company_id filter both pass
                // IsColumnName, so they reach the query together with any other valid keys.
                PagingExtender _Paging = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Where(f => IsColumnName(f.key)).Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>() { }
                };

                dynamic response = new ExpandoObject();
                using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    response = sqlExec.Select<Scorecard>(_Paging.GetExtender<Scorecard>(dbType.POSTGRE), false);
                }

                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecards", "");
                return null;
            }
        }

        /// <summary>
        /// Checks only the shape of an identifier, not whether the column exists. A letter or
        /// underscore must come first, followed by letters, digits, underscores or dots. "t.name"
        /// passes, while "1abc", "name desc" and "a;b" fail.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            return !String.IsNullOrWhiteSpace(name) && Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_.]*$");
        }

    }
}
