using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Magazine.Products;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Products
{
    /// <summary>
    /// Repository for the custom field row of one product in mag_product_params, keyed by
    /// product_id. Each product has ten text, ten integer and sixteen master list slots; the
    /// settings in mag_product_custom_field_setting say which slot is active and for which roles.
    /// </summary>
    public class ProductParamsRepository : DapperRepository<ProductParams>
    {
        public ProductCustomFieldRoleVisibleRepository productCustomFieldRoleVisibleRepo;

        public ProductParamsRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            productCustomFieldRoleVisibleRepo = new ProductCustomFieldRoleVisibleRepository(connstr, providerName, "");
        }

        public ProductParamsRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            productCustomFieldRoleVisibleRepo = new ProductCustomFieldRoleVisibleRepository(ctx, "");
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT * FROM mag_product_params {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(product_id) FROM mag_product_params {where};";
            }
        }

        /// <summary>
        /// create_date and last_update come from now() on the database.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mag_product_params(product_id,
                                text_parametre_1,text_parametre_2,text_parametre_3,text_parametre_4,text_parametre_5,
                                        text_parametre_6,text_parametre_7,text_parametre_8,text_parametre_9,text_parametre_10,
                                int_parametre_1,int_parametre_2,int_parametre_3,int_parametre_4,int_parametre_5,
                                        int_parametre_6,int_parametre_7,int_parametre_8,int_parametre_9,int_parametre_10,
                                master_list_parametre_1,master_list_parametre_2,master_list_parametre_3,master_list_parametre_4,
                                        master_list_parametre_5,master_list_parametre_6,master_list_parametre_7,master_list_parametre_8,
                                master_list_parametre_9,master_list_parametre_10,master_list_parametre_11,master_list_parametre_12,
                                        master_list_parametre_13,master_list_parametre_14,master_list_parametre_15,master_list_parametre_16,
                                create_date,create_user,last_update,last_user,company_id)
                        VALUES (:product_id,
                                :text_parametre_1,:text_parametre_2,:text_parametre_3,:text_parametre_4,:text_parametre_5,
                                        :text_parametre_6,:text_parametre_7,:text_parametre_8,:text_parametre_9,:text_parametre_10,
                                :int_parametre_1,:int_parametre_2,:int_parametre_3,:int_parametre_4,:int_parametre_5,
                                        :int_parametre_6,:int_parametre_7,:int_parametre_8,:int_parametre_9,:int_parametre_10,
                                :master_list_parametre_1,:master_list_parametre_2,:master_list_parametre_3,:master_list_parametre_4,
                                        :master_list_parametre_5,:master_list_parametre_6,:master_list_parametre_7,:master_list_parametre_8,
                                :master_list_parametre_9,:master_list_parametre_10,:master_list_parametre_11,:master_list_parametre_12,
                                        :master_list_parametre_13,:master_list_parametre_14,:master_list_parametre_15,:master_list_parametre_16,
                                now(), :create_user, now(), :last_user, :company_id)
                        RETURNING *;";
            }
        }

        /// <summary>
        /// create_date, create_user and company_id are left out of SET. Every slot is overwritten.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE mag_product_params
                            SET
                                text_parametre_1=:text_parametre_1,text_parametre_2=:text_parametre_2,text_parametre_3=:text_parametre_3,text_parametre_4=:text_parametre_4,text_parametre_5=:text_parametre_5,
                                        text_parametre_6=:text_parametre_6,text_parametre_7=:text_parametre_7,text_parametre_8=:text_parametre_8,text_parametre_9=:text_parametre_9,text_parametre_10=:text_parametre_10,
                                int_parametre_1=:int_parametre_1,int_parametre_2=:int_parametre_2,int_parametre_3=:int_parametre_3,int_parametre_4=:int_parametre_4,int_parametre_5=:int_parametre_5,
                                        int_parametre_6=:int_parametre_6,int_parametre_7=:int_parametre_7,int_parametre_8=:int_parametre_8,int_parametre_9=:int_parametre_9,int_parametre_10=:int_parametre_10,
                                master_list_parametre_1=:master_list_parametre_1,master_list_parametre_2=:master_list_parametre_2,master_list_parametre_3=:master_list_parametre_3,master_list_parametre_4=:master_list_parametre_4,
                                        master_list_parametre_5=:master_list_parametre_5,master_list_parametre_6=:master_list_parametre_6,master_list_parametre_7=:master_list_parametre_7,master_list_parametre_8=:master_list_parametre_8,
                                master_list_parametre_9=:master_list_parametre_9,master_list_parametre_10=:master_list_parametre_10,master_list_parametre_11=:master_list_parametre_11,master_list_parametre_12=:master_list_parametre_12,
                                        master_list_parametre_13=:master_list_parametre_13,master_list_parametre_14=:master_list_parametre_14,master_list_parametre_15=:master_list_parametre_15,master_list_parametre_16=:master_list_parametre_16,
                                last_update=now(),last_user=:last_user
                         WHERE product_id=:product_id
                            RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM mag_product_params WHERE product_id=:product_id;";
            }
        }

        /// <summary>
        /// The product's slots with the titles of the chosen master list items. Without private
        /// access, the slots that have no active setting visible to the person's role are cleared.
        /// Null when the product has no params row in this company.
        /// </summary>
        public ProductParamsDetail GetTicketParamDetail(int product_id, int personID, int companyID, bool privateAccess)
        {
            string sql = @"SELECT * FROM mag_product_params_view WHERE product_id = @product_id AND company_id = @companyID;";

            var data = context.conn.Query<ProductParamsDetail>(sql, new { product_id, companyID }).FirstOrDefault();

            if (data != null && !privateAccess)
            {
                var productParamsSettings = this.GetActiveTicketParamSettings(personID, companyID);
                foreach (var propInfo in typeof(ProductParamsDetail).GetProperties().Where(x => x.Name.Contains("_parametre_") || x.Name.Contains("_title_")))
                {
                    if (!productParamsSettings.Any(x => x.param_column == propInfo.Name.Replace("_title_", "_parametre_")))
                    {
                        propInfo.SetValue(data, propInfo.PropertyType.IsValueType ? Activator.CreateInstance(propInfo.PropertyType) : null);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// One label and value per active setting visible to the person, in the settings' order:
        /// the setting's title and the slot's value, or for a master list slot the item's title.
        /// </summary>
        public List<ProductParamDTO> GetProductParamDetail(int product_id, int personID, int companyID, bool privateAccess)
        {
            var data = GetTicketParamDetail(product_id, personID, companyID, privateAccess);
            var result = new List<ProductParamDTO>();
            if (data == null)
            {
                return result;
            }

            foreach (var setting in this.GetActiveTicketParamSettings(personID, companyID))
            {
                PropertyInfo propInfo = typeof(ProductParamsDetail).GetProperty(setting.param_column.Replace("master_list_parametre_", "master_list_title_"));
                if (propInfo != null)
                {
                    result.Add(new ProductParamDTO() { label = setting.title, value = Convert.ToString(propInfo.GetValue(data)) });
                }
            }
            return result;
        }

        /// <summary>
        /// Copies from parametres into the stored row the slots that have an active setting visible
        /// to the person. Product fields have no private flag, so a private save copies nothing and
        /// returns the stored row unchanged.
        /// </summary>
        public ProductParams SaveTicketCustomParams(ProductParams parametres, bool is_private, int personID, int companyID, bool privateActionAccess)
        {
            var parametre = Find(parametres.product_id);
            if (!is_private)
            {
                var productParamsSettings = this.GetActiveTicketParamSettings(personID, companyID);
                foreach (var propInfo in typeof(ProductParams).GetProperties())
                {
                    if (productParamsSettings.Any(x => x.param_column == propInfo.Name))
                    {
                        propInfo.SetValue(parametre, propInfo.GetValue(parametres));
                    }
                }
                parametre.last_user = parametres.last_user;
                parametre = Update(parametre);
            }
            return parametre;
        }

        /// <summary>
        /// Writes the whole row: inserts it when the product has none yet, else updates it.
        /// </summary>
        public ProductParams UpdateProductParam(ProductParams data)
        {
            return Find(data.product_id) == null ? Insert(data) : Update(data);
        }

        /// <summary>
        /// Same as UpdateProductParam for the detail object a product is saved with; the row is
        /// given to companyID.
        /// </summary>
        public ProductParams UpsertProductParam(ProductParamsDetail data, int companyID)
        {
            data.company_id = companyID;
            return context.conn.Query<ProductParams>(Find(data.product_id) == null ? insertSql : updateSql, data).FirstOrDefault();
        }

        /// <summary>
        /// Active, not deleted settings of the company, ordered by param_type, less those the
        /// person's role may not see. FromCreateTicket true keeps only the settings shown while a
        /// product is created; false does not filter.
        /// </summary>
        public List<ProductCustomFieldSetting> GetActiveTicketParamSettings(int personID, int companyID, bool FromCreateTicket = false)
        {
            string sql = string.Format(@"SELECT 
                                            * 
                                        FROM mag_product_custom_field_setting 
                                        WHERE active=true 
                                        AND is_deleted=false 
                                        AND company_id = @companyID
                                        {0}
                                        ORDER BY param_type ASC, id ASC;"
                , (FromCreateTicket ? "AND visible_during_create_product = true" : ""));

            List<ProductCustomFieldSetting> productParamSettings = context.conn.Query<ProductCustomFieldSetting>(sql, new { companyID }).ToList();

            return productCustomFieldRoleVisibleRepo.DecideWhatParamsToShowBasedOnPersonRole(productParamSettings, personID, companyID);
        }
    }
}
