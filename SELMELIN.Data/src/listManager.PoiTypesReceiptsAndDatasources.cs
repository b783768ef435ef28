/*
 * Supplies lookup lists for pickers: point-of-interest types, store districts, stores without
 * operating hours, active application modules, receipt folder states, receipt email templates, and
 * datasource field types and entity categories. Most methods open a SQLExecute on the connection
 * from ConnectionHelpers and read rows, either through a filtered Select of a POCO type or through
 * a raw SQL Query. They then reshape the rows into Generic_ListItem or Generic_DropdownList
 * entries, while ReceiptsFolders builds its list in memory without touching the database. The
 * methods share no state and need no call order. Each one catches any exception, logs the message
 * with a method-specific tag through ErrorHandler.ErrorLog and returns null, so callers must tell
 * null (failure) from an empty list (no rows).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Utilities;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// Returns one item per PoiType row that matches the company, with id as id, the image path
        /// as code and the type name as description.
        /// </summary>
        public List<Generic_ListItem> PoiTypes(int Company_ID)
        {
            try
            {
                List<Generic_ListItem> Response = new List<Generic_ListItem>();
                // The paging settings carry one company_id equals filter and no sort, with
                // pageIndex 0 and pageSize 10; GetExtender decides how these shape the ANALYTICS
                // query.
                PagingExtender pagingInfo = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode {key = "company_id", mark = "equals", value = Company_ID.ToString()},
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // The connection stays open while all rows are mapped and is disposed when the
                // using block ends.
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (PoiType t in db.Select<PoiType>(pagingInfo.GetExtender<PoiType>(dbType.ANALYTICS)))
                    {
                        Generic_ListItem d = new Generic_ListItem();
                        d.id = t.id;
                        // A null image_path becomes an empty string, so code is never null for
                        // these items.
                        d.code = t.image_path == null ? "" : t.image_path;
                        d.description = t.type_name;
                        Response.Add(d);
                    }
                }
                return Response.ToList();
            }
            catch (Exception Ex)
            {
                //ErrorHandler
                ErrorHandler.ErrorLog(Ex.Message, "Data:listManager:PoiTypes", "");

                return null;
            }
        }

        /// <summary>
        /// Follows the same flow as PoiTypes, but over CompanyStoreDistricts, and maps district_id,
        /// code and description one to one.
        /// </summary>
        public List<Generic_ListItem> StoreDistricts(int Company_ID)
        {
            try
            {
                List<Generic_ListItem> Response = new List<Generic_ListItem>();
                PagingExtender pagingInfo = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode {key = "company_id", mark = "equals", value = Company_ID.ToString()},
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (POCOs.Company.CompanyStoreDistricts t in db.Select<POCOs.Company.CompanyStoreDistricts>(pagingInfo.GetExtender<POCOs.Company.CompanyStoreDistricts>(dbType.ANALYTICS)))
                    {
                        Generic_ListItem d = new Generic_ListItem();
                        d.id = t.district_id;
                        d.code = t.code;
                        d.description = t.description;
                        Response.Add(d);
                    }
                }
                return Response.ToList();
            }
            catch (Exception Ex)
            {
                //ErrorHandler
                ErrorHandler.ErrorLog(Ex.Message, "Data:listManager:StoreDistricts", "");
                return null;
            }
        }

        public List<Generic_ListItem> GetMissingStoresOpHours(int companyID)
        {
            try
            {
                // Lists the company's stores whose store_code appears as store in no row of
                // company_store_oper_hours. The subquery looks at the hour rows of every company.
                // The aliases code and description fill those members of each item, and id keeps
                // its default. The company id is written straight into the SQL text.
                string sql = string.Format(@"select store_code code,description
                                            from company_stores cs
                                            left join company_store_oper_hours csoh on cs.store_code = csoh.store
                                            where cs.company_id = {0} AND cs.store_code NOT IN (select distinct(store) from company_store_oper_hours)", companyID.ToString());

                List<Generic_ListItem> Response = null;
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    Response = db.Query<Generic_ListItem>(sql);
                }

                return Response;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetMissingStoreOpHours", "CompanyID: " + companyID.ToString());
                return null;
            }
        }

        public List<Generic_DropdownList> GetApplicationModules()
        {
            try
            {
                // string.Format gets no arguments here, so the text passes through unchanged. The
                // aliases value and text are named after the Generic_DropdownList members that the
                // rows are read into.
                string sql = string.Format(@"SELECT 
                                                   module_id AS value,
                                                   description AS text
                                               FROM analytics_activity_module
                                               WHERE active = true");

                List<Generic_DropdownList> Response = null;
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    Response = db.Query<Generic_DropdownList>(sql);
                }

                return Response;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetApplicationModules", "");
                return null;
            }
        }

        /// <summary>
        /// Builds a fixed four-entry list with ids -1, 0, 1 and 2 and codes ALL, PENDING, SENT and
        /// FAILED. Only the descriptions change with language.
        /// </summary>
        public List<Generic_ListItem> ReceiptsFolders(string language)
        {
            try
            {
                List<Generic_ListItem> Response = new List<Generic_ListItem>();
                Generic_ListItem Row = new Generic_ListItem();

                Row.id = -1;
                Row.description = "All";
                Row.code = "ALL";
                // ToLower makes the check case-insensitive, so "GR" also selects the Greek labels,
                // and any other value keeps the English ones. A null language throws here inside
                // the try, which logs and returns null.
                if (language.ToLower() == "gr")
                {
                    Row.description = "Όλα";
                }
                Response.Add(Row);
                // Each entry needs a new instance because the list holds references. Reusing Row
                // would leave every entry pointing at the last values set.
                Row = new Generic_ListItem();

                Row.id = 0;
                Row.description = "Pending";
                Row.code = "PENDING";
                if (language.ToLower() == "gr")
                {
                    Row.description = "Αναμονή";
                }
                Response.Add(Row);
                Row = new Generic_ListItem();

                Row.id = 1;
                Row.description = "Sent";
                Row.code = "SENT";
                if (language.ToLower() == "gr")
                {
                    Row.description = "Στάλθηκαν";
                }
                Response.Add(Row);
                Row = new Generic_ListItem();

                Row.id = 2;
                Row.description = "Failed";
                Row.code = "FAILED";
                if (language.ToLower() == "gr")
                {
                    Row.description = "Απέτυχαν";
                }
                Response.Add(Row);

                return Response.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ReceiptsFolders", language);
                return null;
            }
        }

        public List<Generic_ListItem> SearchReceiptTemplates()
        {
            try
            {
                // Reads every template with no filter, and the alias puts type_id into code.
                var Sql =
                    "select template_id id,type_id code, description from e_receipt_email_templates";
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The list is built inside the using block, so db is disposed only after the
                    // rows have been read.
                    return db.Query<Generic_ListItem>(Sql).ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SearchReceiptTemplates", "");
                return null;
            }
        }

        public List<Generic_ListItem> DatasourceFieldTypes(string language)
        {
            try
            {
                 List<DatasourceFieldType> Response;
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // No extender is passed, unlike the filtered Select calls above, so nothing
                    // here limits the rows by company.
                    Response = db.Select<DatasourceFieldType>();
                }

                // The field type name fills both code and description. Items are sorted by
                // fieldtype_id ascending, so the order does not depend on how the rows come back.
                return Response.Select(o => new Generic_ListItem()
                {
                    id = o.fieldtype_id,
                    code = o.fieldtype,
                    description = o.fieldtype

                }).OrderBy(f => f.id).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:DatasourceFieldTypes", "");
                return null;
            }
        }

        public List<Generic_ListItem> DatasourceEntityCategories(int compID)
        {
            try
            {
                List<DatasourceEntityCategory> Response;
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var qe = new QueryExtender();
                    // The Where text compares company_id to the id as a quoted literal, so compID
                    // 7 gives company_id='7'.
                    qe.Where = " company_id='" + compID.ToString() +"' ";
                    Response = db.Select<DatasourceEntityCategory>(qe);
                }

                // code holds the category id as text, so id 12 gives code "12". The title becomes
                // description, and the items are sorted by id.
                return Response.Select(o => new Generic_ListItem()
                {
                    id = o.category_id,
                    code = o.category_id.ToString(),
                    description = o.title

                }).OrderBy(f => f.id).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:DatasourceEntityCategories", "");
                return null;
            }
        }
    }
}
