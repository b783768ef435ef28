/*
 * Builds value/text lookup lists for the magazine screens: widgets, search entity types, member
 * segments and groups, custom fields, notification batches, events, and products. The data comes
 * from four kinds of source: enum members paired with their descriptions, service classes created
 * on each call from two configured connection strings, SQL text run through SQLExecute, and one
 * LINQ join over the country tables exposed by db. Every method wraps its work in try/catch. On
 * failure it logs the exception message with ErrorHandler.ErrorLog, using a tag string and a
 * context string, and returns null instead of throwing. Callers therefore have to treat null
 * (failure) differently from an empty list (no rows or no enum members).
 */
using Binarytree.Data;
using BTInfra.Data;
using SELMELIN.Data.Services.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using SELMELIN.Data.EntityModels;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// Creates a WidgetSettingService from the PgSqlServices and FilesDb connection strings,
        /// each paired with the Npgsql provider name. Returns that service's widget setting list
        /// for the page code and company. If either connection string name is missing from
        /// configuration, the indexer yields null and ToString throws; the catch then logs the
        /// error and returns null.
        /// </summary>
        public List<Generic_DropdownList> MagazineWidgets(int page_code, int companyId)
        {
            try
            {
                WidgetSettingService wgServ = new WidgetSettingService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                // The service result is returned as is, so whether it can be empty or null is up
                // to GetWidgetSettingList.
                return wgServ.GetWidgetSettingList(page_code, companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SegmentCustomAttribute", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Turns every member of MagSearchEntityType into a pair: the text is the member's
        /// description from GetEnumDescription and the value is its integer value. Enum.GetValues
        /// returns members ordered by their underlying values, not by declaration order. So a
        /// member declared last with value 1 still comes before one with value 5.
        /// </summary>
        public List<Generic_DropdownList> GetMagSearchEntityTypes()
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.MagSearchEntityType[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.MagSearchEntityType)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    // The cast to int gives the raw numeric value, which is what the dropdown
                    // posts back and what must match the enum when parsed again.
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                // ToList copies the list just built, so each call hands back a fresh list the
                // caller may change freely.
                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetEntityTypes", "");
                return null;
            }

        }


        #region MemberSegmentFilter

        /// <summary>
        /// Same enum-to-pair conversion as GetMagSearchEntityTypes, applied to
        /// MagMyProductMemberSegmentStatus. Adding a member to that enum adds a row here with no
        /// other change.
        /// </summary>
        public  List<Generic_DropdownList> MemberSegmentStatuses()
        {



            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.MagMyProductMemberSegmentStatus[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.MagMyProductMemberSegmentStatus)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MemberSegmentStatuses", "");
                return null;
            }
        }


        /// <summary>
        /// Builds the pairs for MagMyProductMemberSegmentUserStatus in the same way. The text
        /// depends entirely on GetEnumDescription for each member.
        /// </summary>
        public  List<Generic_DropdownList> MemberSegmentUserStatuses()
        {



            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.MagMyProductMemberSegmentUserStatus[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.MagMyProductMemberSegmentUserStatus)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MemberSegmentUserStatuses", "");
                return null;
            }
        }


        /// <summary>
        /// Joins sys_country to sys_country_translation on country_id and keeps countries whose
        /// active flag equals 1. The translation's language must match the argument after both
        /// sides are lowercased, so "EN" and "en" match the same rows. The pair is the translated
        /// name with the country id. A country with two translations in one language appears twice,
        /// and one with no translation in that language is left out.
        /// </summary>
        public List<Generic_DropdownList> SegmentCountries(string language)
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                // The query runs only when ToList is called, so database errors surface inside
                // this try and are logged with the requested language as context.
                return (from c in db.sys_country
                       join t in db.sys_country_translation
                       on c.country_id equals t.country_id
                       where c.active == 1 && language.ToLower()==t.language.ToLower()
                       select new Generic_DropdownList
                        {
                           text = t.country_name,
                           value= c.country_id
                       }).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SegmentCountries", language);
                return null;
            }

        }
        #endregion

        #region Segment Filter


        /// <summary>
        /// Creates a MyProductMemberSegmentService from the same two connection strings. Returns
        /// its custom attributes for one member segment of a company, as view models rather than
        /// dropdown pairs.
        /// </summary>
        public List<MyProductMemberSegmentCustomAttributeVM> SegmentCustomAttribute(int companyId, int memberSegmentId)
        {
            try
            {
                MyProductMemberSegmentService custServ = new MyProductMemberSegmentService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return custServ.GetSegmentCustomAttribute(companyId, memberSegmentId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SegmentCustomAttribute", companyId.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the company's member segments as dropdown pairs from a
        /// MyProductMemberSegmentService built per call. Nothing is cached, so each call constructs
        /// a new service.
        /// </summary>
        public List<Generic_DropdownList> MemberSegmentList(int company_id)
        {
            try
            {
                MyProductMemberSegmentService memSegment = new MyProductMemberSegmentService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return memSegment.GetMemberSegmentList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MemberSegmentList", company_id.ToString());
                return null;
            }
        }

        #endregion

        #region Member
        /// <summary>
        /// Converts MagMemberGroupStatus members to description/value pairs, ordered by underlying
        /// value as Enum.GetValues returns them.
        /// </summary>
        public List<Generic_DropdownList> MemberGroupStatuses()
        {



            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.MagMemberGroupStatus[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.MagMemberGroupStatus)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MemberSegmentStatuses", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the company's member groups as dropdown pairs by creating a MemberGroupService
        /// with the two configured connection strings and calling GetMemberGroupList.
        /// </summary>
        public List<Generic_DropdownList> MemberGroupList(int company_id)
        {
            try
            {
                MemberGroupService memService = new MemberGroupService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return memService.GetMemberGroupList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MemberGroupList", company_id.ToString());
                return null;
            }
        }
        #endregion

        #region MemberCustomFields
        /// <summary>
        /// Fetches the custom field view models for one member within a company through a
        /// MemberCustomFieldService built per call. The company id, not the member id, is written
        /// to the error log.
        /// </summary>
        public List<MemberCustomFieldVM> MemberCustomAttribute(int companyId, int memberId)
        {
            try
            {
                MemberCustomFieldService memCust = new MemberCustomFieldService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return memCust.GetMemberCustomFields(companyId, memberId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MemberCustomAttribute", companyId.ToString());
                return null;
            }
        }
        #endregion

        #region NotificationBatch

        /// <summary>
        /// Converts MagNotificationBatchStatus members into description/value pairs for the
        /// notification batch status filter.
        /// </summary>
        public List<Generic_DropdownList> NotificationBatchStatus()
        {



            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.MagNotificationBatchStatus[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.MagNotificationBatchStatus)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:NotificationBatchStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Builds the target audience choices for notification batches from
        /// MagNotificationBatchTargetAudience, one pair per member, ordered by underlying value.
        /// </summary>
        public List<Generic_DropdownList> NotificationBatchTargetAudienceType()
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.MagNotificationBatchTargetAudience[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.MagNotificationBatchTargetAudience)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:NotificationBatchStatus", "");
                return null;
            }
        }

        /// <summary>
        /// Creates a NotificationCategoryService and returns the company's notification batch
        /// categories as dropdown pairs; any exception leads to a logged null.
        /// </summary>
        public List<Generic_DropdownList> NotificationBatchCategoryList(int companyId)
        {
            try
            {
                NotificationCategoryService notService = new NotificationCategoryService(System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", System.Configuration.ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
                return notService.GetNotificationBatchCategoryList(companyId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SegmentCustomAttribute", companyId.ToString());
                return null;
            }
        }

        #endregion

        #region Event Category

        /// <summary>
        /// Converts EventCategoryStatus members into description/value pairs for event category
        /// screens.
        /// </summary>
        public List<Generic_DropdownList> EventCategoryStatuses()
        {



            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.EventCategoryStatus[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.EventCategoryStatus)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:EventCategoryStatuses", "");
                return null;
            }
        }
        #endregion

        #region Event 

        /// <summary>
        /// Converts EventStatus members into description/value pairs. The integer values here are
        /// the ones stored in mag_event.status, which the suggested-event query compares against.
        /// </summary>
        public List<Generic_DropdownList> EventStatuses()
        {



            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.EventStatus[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.EventStatus)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:EventStatuses", "");
                return null;
            }
        }

        /// <summary>
        /// Lists other events of the company that can be offered as suggestions. Rows must not be
        /// deleted, must have status 20, and must not be the event being edited. For companyID 7
        /// and current_event_id 15 the text becomes "... status=20 AND company_id = 7 AND id !=
        /// 15;". The aliases value and text match the properties of Generic_DropdownList.
        /// </summary>
        public List<Generic_DropdownList> SuggestedEventGenericList(int companyID, int current_event_id)
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();


                // Placeholder order matters: {0} is the company, {1} the fixed status, {2} the
                // excluded event. Reordering the arguments without editing the string would filter
                // on the wrong columns.
                string query = string.Format(@"SELECT id as value, title as text FROM mag_event WHERE is_deleted=false AND status={1} AND company_id = {0} AND id != {2};"
                                            , companyID, 20, current_event_id);
                // The using block disposes the SQLExecute object once the query returns, before
                // the list leaves the method.
                using (var do_sqlexec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    list = do_sqlexec.Query<Generic_DropdownList>(query);
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SuggestedEventGenericList", "Company ID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the ids of the tags attached to an event. The subquery collects tag_id values
        /// linked to the event in mag_event_tag. The outer query keeps only tags in mag_tag that
        /// belong to the company, so a link to another company's tag is dropped. For company 3 and
        /// event 42, only tags of company 3 linked to event 42 come back.
        /// </summary>
        public List<int> SearchEventTags(int company_id, int event_id)
        {
            try
            {

                string query = string.Format(@"select mt.id from mag_tag mt where company_id = {0} AND mt.id IN (SELECT mat.tag_id from mag_event_tag mat where event_id = {1})", company_id, event_id);

                // list starts as null and is assigned inside the using block; the catch covers any
                // exception from the query.
                List<int> list = null; ;
                using (var sqlExec = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    list = sqlExec.Query<int>(query);
                }
                // ToList returns a separate copy of the queried ids.
                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SearchEventTags", "Company ID: " + company_id + " Event ID: " + event_id);
                return null;
            }
        }

        /// <summary>
        /// Returns the ids stored as suggestions for one event from mag_event_suggested, matched on
        /// both company and event. The query has no ORDER BY, so the order of the ids is whatever
        /// the database returns.
        /// </summary>
        public List<int> SearchRelatedEvents(int company_id, int event_id)
        {
            try
            {

                // Only suggested_mag_event_id is selected, so the result is bare ids; callers
                // needing titles look them up separately, for example against
                // SuggestedEventGenericList.
                string query = string.Format(@"select suggested_mag_event_id from mag_event_suggested where company_id = {0} AND mag_event_id = {1}", company_id, event_id);

                List<int> list = null; ;
                using (var sqlExec = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    list = sqlExec.Query<int>(query);
                }
                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SearchRelatedEvents", "Company ID: " + company_id + " Article ID: " + event_id);
                return null;
            }
        }

        /// <summary>
        /// Lists the company's event categories that are not deleted, using id as value and
        /// description as text. The log tag names SearchEngine rather than listManager, so searches
        /// of the log for this method need that tag.
        /// </summary>
        public List<Generic_DropdownList> SearchMagEventCategories(int company_id)
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                string query = string.Format(@"SELECT id as value, description as text FROM mag_event_category WHERE is_deleted=false AND company_id = {0};", company_id);
                using (var do_sqlexec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    list = do_sqlexec.Query<Generic_DropdownList>(query);
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchMagEventCategories", "Company ID: " + company_id);
                return null;
            }

        }

        /// <summary>
        /// Converts MagEventUserType members into description/value pairs, ordered by underlying
        /// value.
        /// </summary>
        public List<Generic_DropdownList> MagEventUserType()
        {



            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.MagEventUserType[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.MagEventUserType)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MagEventUserType", "");
                return null;
            }
        }
        #endregion
        #region Product Category

        /// <summary>
        /// Converts ProductCategoryStatus members into description/value pairs for product category
        /// screens.
        /// </summary>
        public List<Generic_DropdownList> ProductCategoryStatuses()
        {



            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.ProductCategoryStatus[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.ProductCategoryStatus)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ProductCategoryStatuses", "");
                return null;
            }
        }
        #endregion

        #region Product

        /// <summary>
        /// Lists the company's other products for the suggestion picker, drawn from mag_product.
        /// Rows must not be deleted, must have status 20, and must not have the id of the product
        /// being edited. The name column becomes the text. For companyID 2 and current_product_id
        /// 9, the filter ends "company_id = 2 AND id != 9;".
        /// </summary>
        public List<Generic_DropdownList> SuggestedProductGenericList(int companyID, int current_product_id)
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();


                string query = string.Format(@"SELECT id as value, name as text FROM mag_product WHERE is_deleted=false AND status={1} AND company_id = {0} AND id != {2};"
                                            , companyID, 20, current_product_id);
                using (var do_sqlexec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    list = do_sqlexec.Query<Generic_DropdownList>(query);
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SuggestedProductGenericList", "Company ID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Same shape as SuggestedProductGenericList, but reads mywallet_product. The same fixed
        /// status and current-product exclusion are applied to that table's rows, and the log tag
        /// names this method.
        /// </summary>
        public List<Generic_DropdownList> SuggestedMarketPlaceProductGenericList(int companyID, int current_product_id)
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();


                string query = string.Format(@"SELECT id as value, name as text FROM mywallet_product WHERE is_deleted=false AND status={1} AND company_id = {0} AND id != {2};"
                                            , companyID, 20, current_product_id);
                using (var do_sqlexec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    list = do_sqlexec.Query<Generic_DropdownList>(query);
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SuggestedMarketPlaceProductGenericList", "Company ID: " + companyID);
                return null;
            }
        }






        /// <summary>
        /// Converts ProductStatus members into description/value pairs. The integer values are what
        /// a status column holds when compared with the literal in the suggested product queries.
        /// </summary>
        public List<Generic_DropdownList> ProductStatuses()
        {

            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();
                foreach (var enumValue in (SELMELIN.POCOs.Enums.ProductStatus[])Enum.GetValues(typeof(SELMELIN.POCOs.Enums.ProductStatus)))
                {
                    Generic_DropdownList ritem = new Generic_DropdownList();
                    ritem.text = SELMELIN.POCOs.Enums.GetEnumDescription(enumValue);
                    ritem.value = (int)enumValue;
                    list.Add(ritem);
                }

                return list.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ProductStatuses", "");
                return null;
            }
        }

        /// <summary>
        /// Lists the company's product categories from mag_product_category that are not deleted,
        /// with id as value and description as text, logging under a SearchEngine tag on failure.
        /// </summary>
        public List<Generic_DropdownList> SearchProductCategories(int company_id)
        {
            try
            {
                List<Generic_DropdownList> list = new List<Generic_DropdownList>();

                string query = string.Format(@"SELECT id as value, description as text FROM mag_product_category WHERE is_deleted=false AND company_id = {0};", company_id);
                using (var do_sqlexec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    list = do_sqlexec.Query<Generic_DropdownList>(query);
                }
                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchProductCategories", "Company ID: " + company_id);
                return null;
            }

        }
        #endregion



    }
}
