/*
 * Reads and writes each member's custom field values in mag_member_custom_field. The overridden
 * properties give parameterized SQL templates to the generic repository base. The other methods
 * build SQL by formatting values straight into the text and run it through QueryContext.
 * GetMemberCustomFields joins a company's active field settings with one member's stored values,
 * then runs one extra query per field to attach its list items. Free text passes through
 * EscapeSqlText before it is placed inside a quoted literal.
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
    public class MemberCustomFieldRepository : DapperRepository<MemberCustomField>
    {
        public MemberCustomFieldRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public MemberCustomFieldRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,person_id,custom_field_setting_id,value,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_member_custom_field {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_member_custom_field {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_member_custom_field(person_id,custom_field_setting_id,value,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:person_id,:custom_field_setting_id,:value,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,person_id,custom_field_setting_id,value,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // last_update is set with now() here, while create_user, create_date and
                // company_id keep their stored values.
                return @"UPDATE mag_member_custom_field 
                            SET person_id=:person_id,
                                custom_field_setting_id=:custom_field_setting_id,
                                value=:value,
                                last_update=now(),
                                last_user=:last_user,
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,person_id,custom_field_setting_id,value,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_member_custom_field WHERE id=:id;";
            }
        }

        /// <summary>
        /// Inserts when data.id is 0 and updates otherwise. personID is the acting user written to
        /// create_user and last_user; the member comes from data.person_id. Returns the row from
        /// RETURNING *, or the default when no row comes back, as with an update whose id matches
        /// nothing.
        /// </summary>
        public MemberCustomFieldDetail UpsertMemberCustomField(MemberCustomFieldDetail data, int personID, int companyID)
        {
            string addSQL = string.Empty;
            if (data.id == 0)
            {
                // Every value is wrapped in single quotes and left for the database to convert;
                // only the free-text value goes through EscapeSqlText.
                addSQL = string.Format(@"INSERT INTO mag_member_custom_field(person_id,custom_field_setting_id,value,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES ('{0}','{1}','{2}',now(),'{3}',now(),'{4}','{5}','{6}')
                        RETURNING *;",
                        data.person_id, data.custom_field_setting_id, EscapeSqlText(data.value), personID, personID, companyID, data.is_deleted);
            }
            else
            {
                // The update path writes last_user but not create_user, and it never changes
                // company_id.
                addSQL = string.Format(@"UPDATE mag_member_custom_field 
                            SET person_id='{0}',
                                custom_field_setting_id='{1}',
                                value='{2}',
                                last_update=now(),
                                last_user='{3}',
                                is_deleted='{4}'
                         WHERE id='{5}'
                            RETURNING *;",
                    data.person_id,
                    data.custom_field_setting_id,
                    EscapeSqlText(data.value),
                    personID,
                    data.is_deleted,
                    data.id
                    );
            }


            return this.QueryContext<MemberCustomFieldDetail>(addSQL).FirstOrDefault();
        }

        /// <summary>
        /// Returns one entry per active, non-deleted field setting of the company. Returns null
        /// when any query throws, so callers must tell null apart from an empty list.
        /// </summary>
        public List<MemberCustomFieldVM> GetMemberCustomFields(int companyId, int memberId)
        {
            try {
                List<MemberCustomFieldVM> obj = new List<MemberCustomFieldVM>();
                List<MemberCustomFieldListValue> objlist = new List<MemberCustomFieldListValue>();
                string sql = string.Empty;
                // A memberId of 0 means no member, so every field comes back with
                // member_custom_field_id 0 and value 0.
                if (memberId == 0)
                {
                    sql = string.Format("SELECT id AS param_id, title AS param_name, param_type, list_id AS master_list_id, 0 AS member_custom_field_id, 0 AS value FROM mag_my_product_custom_field_setting WHERE active = true AND company_id = {0} AND is_deleted = false;",
                        companyId);
                }
                else
                {
                    // The person filter sits in the ON clause, so settings the member has no value
                    // for are kept, with a null id and value. A member with two rows for one
                    // setting yields that setting twice.
                    sql = string.Format("SELECT pcfs.id AS param_id, pcfs.title AS param_name, pcfs.param_type, pcfs.list_id AS master_list_id, mcf.id AS member_custom_field_id, mcf.value FROM mag_my_product_custom_field_setting pcfs LEFT OUTER JOIN mag_member_custom_field mcf ON mcf.custom_field_setting_id = pcfs.id AND mcf.person_id = {1} WHERE pcfs.active = true AND pcfs.company_id = {0} AND pcfs.is_deleted = false;",
                        companyId,memberId);
                }
                obj = this.QueryContext<MemberCustomFieldVM>(sql).ToList();
                if (obj!=null && obj.Count > 0)
                {
                    foreach (MemberCustomFieldVM x in obj)
                    {
                        // One query per field: a company with 3 active settings costs 1 + 3 round
                        // trips. Only non-deleted items of the same company are read.
                        string sql2 = string.Format(@"SELECT id AS value, title AS text FROM master_list_item
                                            WHERE master_list_id = {0} AND company_id = {1} AND is_deleted = false", x.master_list_id, companyId);
                        objlist = this.QueryContext<MemberCustomFieldListValue>(sql2).ToList();
                        // items is always set to a list, which stays empty when the master list
                        // has no rows.
                        x.items = new List<MemberCustomFieldListValue>();
                        if (objlist != null && objlist.Count > 0)
                        {
                            x.items = objlist;
                        }
                    }
                }

                return obj;
            }
            catch (Exception e)
            {
                // Only the message and the company id are logged; the member id is not.
                ErrorHandler.ErrorLog(e.Message, "Data:MemberCustomFieldRepository:GetMemberCustomFields", "Company ID |" + companyId);
                return null;
            }
            
        }

        /// <summary>
        /// Returns the member's raw stored values without soft-deleted rows, or null after logging
        /// an error.
        /// </summary>
        public List<MemberCustomFieldDetail> GetMemberCustomFieldList(int companyId, int memberId)
        {
            try {
                string sql = string.Format("SELECT * FROM mag_member_custom_field WHERE company_id = {0} AND is_deleted = false AND person_id = {1};",
                    companyId, memberId);
                return this.QueryContext<MemberCustomFieldDetail>(sql).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:MemberCustomFieldRepository:GetMemberCustomFieldList", "Company ID |" + companyId);
                return null;
            }
            
        }

        /// <summary>
        /// Doubles every single quote so the text stays inside one quoted literal, so O'Neil
        /// becomes O''Neil. A null value becomes an empty string through Convert.ToString.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
