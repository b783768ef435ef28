using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    /// <summary>
    /// Repository for the per-product custom field row, keyed by product_id, after the ticket
    /// parameters; the products and the product versions each give their own params and field
    /// setting tables. A field setting's param_column names the slot it uses; the settings have no
    /// private flag, so every active field is public and only the person's role decides what is
    /// shown.
    /// </summary>
    public abstract class MyWalletProductParamsRepositoryBase<TParams, TDetail, TSetting, TDTO> : DapperRepository<TParams>
        where TParams : class, IMyWalletProductParams
        where TDetail : IMyWalletProductParams
        where TSetting : IMyWalletProductCustomFieldSetting
        where TDTO : IMyWalletProductParamDTO, new()
    {
        private readonly string paramsTable;
        private readonly string settingTable;

        protected MyWalletProductParamsRepositoryBase(string connstr, string providerName, string keyColumn, string paramsTable, string settingTable) : base(connstr, providerName, keyColumn)
        {
            this.paramsTable = paramsTable;
            this.settingTable = settingTable;
        }

        protected MyWalletProductParamsRepositoryBase(DapperContext ctx, string keyColumn, string paramsTable, string settingTable) : base(ctx, keyColumn)
        {
            this.paramsTable = paramsTable;
            this.settingTable = settingTable;
        }

        /// <summary>
        /// The row to store for the editing model.
        /// </summary>
        protected abstract TParams NewParams(TDetail data);

        /// <summary>
        /// Removes from settings, in place, the fields not shown to the person's role.
        /// </summary>
        protected abstract List<TSetting> DecideWhatParamsToShowBasedOnPersonRole(List<TSetting> settings, int personID, int companyID);

        public override string selectSql
        {
            get
            {
                return @"SELECT * FROM " + paramsTable + " {where} {orderby};";
            }
        }

        /// <summary>
        /// product_id is the key but comes from the product, so it is inserted with the other
        /// columns.
        /// </summary>
        public override string insertSql
        {
            get
            {
                var columns = ColumnNames().ToList();
                return "INSERT INTO " + paramsTable + "(" + string.Join(",", columns) + ") VALUES (" + string.Join(",", columns.Select(c => ":" + c)) + ") RETURNING *;";
            }
        }

        /// <summary>
        /// Writes the product's parameters from the editing model; companyID is stamped on the row.
        /// </summary>
        public TParams UpsertProductParam(TDetail data, int companyID)
        {
            data.company_id = companyID;
            return UpdateProductParam(NewParams(data));
        }

        /// <summary>
        /// Inserts the row when the product has none yet, else overwrites every slot; the creator,
        /// creation date and company of a stored row are kept.
        /// </summary>
        public TParams UpdateProductParam(TParams data)
        {
            var stored = Find(data.product_id);
            data.last_update = DateTime.Now;
            if (stored == null)
            {
                data.create_date = data.last_update;
                return Insert(data);
            }
            data.create_date = stored.create_date;
            data.create_user = stored.create_user;
            data.company_id = stored.company_id;
            return Update(data);
        }

        /// <summary>
        /// The product's parameters, or null when it has none. Without privateAccess the slots of
        /// fields that are not active or not shown to the person's role are cleared.
        /// </summary>
        public TDetail GetTicketParamDetail(int product_id, int personID, int companyID, bool privateAccess = false)
        {
            string sql = @"SELECT * FROM " + paramsTable + " WHERE product_id = @product_id AND company_id = @companyID;";
            var data = context.conn.Query<TDetail>(sql, new { product_id, companyID }).FirstOrDefault();

            if (data != null && !privateAccess)
            {
                var settings = GetActiveTicketParamSettings(personID, companyID);
                foreach (var propInfo in data.GetType().GetProperties().Where(x => x.Name.Contains("_parametre_") || x.Name.Contains("_title_")))
                {
                    if (!settings.Any(x => x.param_column == propInfo.Name.Replace("_title_", "_parametre_")))
                    {
                        propInfo.SetValue(data, null);
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Copies into the stored row only the slots of the active fields shown to the person's
        /// role. Product fields are never private, so a private save has nothing to copy and
        /// returns the stored row unchanged.
        /// </summary>
        public TParams SaveTicketCustomParams(TParams parametres, bool is_private, int personID, int companyID, bool privateActionAccess)
        {
            var parametre = Find(parametres.product_id);
            if (!is_private)
            {
                var settings = GetActiveTicketParamSettings(personID, companyID);
                foreach (var propInfo in parametres.GetType().GetProperties())
                {
                    if (settings.Any(x => x.param_column == propInfo.Name))
                    {
                        propInfo.SetValue(parametre, propInfo.GetValue(parametres));
                    }
                }
                parametre.last_user = parametres.last_user;
                parametre.last_update = DateTime.Now;
                parametre = Update(parametre);
            }
            return parametre;
        }

        /// <summary>
        /// The company's active fields shown to the person's role, by type; FromCreateTicket keeps
        /// only those shown while a product is created.
        /// </summary>
        public List<TSetting> GetActiveTicketParamSettings(int personID, int companyID, bool FromCreateTicket = false)
        {
            string sql = string.Format(@"SELECT * FROM {0}
                                        WHERE active = true AND is_deleted = false AND company_id = @companyID {1}
                                        ORDER BY param_type ASC;",
                settingTable, (FromCreateTicket ? "AND visible_during_create_product = true" : ""));

            var settings = context.conn.Query<TSetting>(sql, new { companyID }).ToList();
            DecideWhatParamsToShowBasedOnPersonRole(settings, personID, companyID);
            return settings;
        }

        /// <summary>
        /// The product's fields shown to the person as title and value; a master-list field shows
        /// its title slot.
        /// </summary>
        public List<TDTO> GetProductParamDetail(int productID, int personID, int companyID, bool privateAccess = false)
        {
            var result = new List<TDTO>();
            var data = GetTicketParamDetail(productID, personID, companyID, privateAccess);
            if (data == null)
            {
                return result;
            }

            foreach (var setting in GetActiveTicketParamSettings(personID, companyID))
            {
                var propInfo = data.GetType().GetProperty(setting.param_column ?? "");
                if (propInfo == null)
                {
                    continue;
                }
                if (setting.param_column.StartsWith("master_list_parametre_"))
                {
                    propInfo = data.GetType().GetProperty(setting.param_column.Replace("_parametre_", "_title_"));
                }
                result.Add(new TDTO { label = setting.title, value = Convert.ToString(propInfo.GetValue(data)) });
            }
            return result;
        }
    }
}
