/*
 * Ties the shared product custom-field logic of MyWalletProductParamsRepositoryBase to its product
 * tables and supplies the two hooks the base needs: building a params row from the editing model,
 * and trimming the settings list by the person's role. Each constructor also builds a
 * MyWalletProductCustomFieldRoleVisibleRepository from the same connection details, and the role
 * hook hands its work to that repository.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product
{
    /// <summary>
    /// Repository for the products' custom field rows in mywallet_product_params, with the fields
    /// of mywallet_product_custom_field_setting.
    /// </summary>
    public class MyWalletProductParamsRepository : MyWalletProductParamsRepositoryBase<MyWalletProductParams, MyWalletProductParamsDetail, MyWalletProductCustomFieldSetting, MyWalletProductParamDTO>
    {
        /// <summary>
        /// Set in both constructors; the base's settings lookups reach it only through the role
        /// hook.
        /// </summary>
        public MyWalletProductCustomFieldRoleVisibleRepository paramRoleVisibleRepo;

        public MyWalletProductParamsRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn, "mywallet_product_params", "mywallet_product_custom_field_setting")
        {
            paramRoleVisibleRepo = new MyWalletProductCustomFieldRoleVisibleRepository(connstr, providerName, "id");
        }

        public MyWalletProductParamsRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn, "mywallet_product_params", "mywallet_product_custom_field_setting")
        {
            paramRoleVisibleRepo = new MyWalletProductCustomFieldRoleVisibleRepository(ctx, "id");
        }

        /// <summary>
        /// UpsertProductParam stamps company_id on data before calling this and hands the result to
        /// UpdateProductParam.
        /// </summary>
        protected override MyWalletProductParams NewParams(MyWalletProductParamsDetail data)
        {
            return new MyWalletProductParams(data);
        }

        /// <summary>
        /// The base ignores this return value and keeps using the list it passed in, so only
        /// changes made to settings itself take effect.
        /// </summary>
        protected override List<MyWalletProductCustomFieldSetting> DecideWhatParamsToShowBasedOnPersonRole(List<MyWalletProductCustomFieldSetting> settings, int personID, int companyID)
        {
            return paramRoleVisibleRepo.DecideWhatParamsToShowBasedOnPersonRole(settings, personID, companyID);
        }
    }
}
