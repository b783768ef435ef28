/*
 * Gives the product-version tables the same custom-field behaviour as the product ones: the shared
 * base does the reading, saving and slot clearing, while this class builds params rows from the
 * editing model and hands role filtering to a MyWalletProductCustomFieldRoleVisibleRepository. The
 * constructors pass the version-history table names to the base and build the role repository on
 * the same connection string or DapperContext.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion
{
    /// <summary>
    /// The versioned products' counterpart of MyWalletProductParamsRepository: the custom field
    /// row in mywallet_version_history_product_params, keyed by product_id, with the fields of
    /// mywallet_version_history_product_custom_field_setting.
    /// </summary>
    public class MyWalletProductParams_Repository : MyWalletProductParamsRepositoryBase<MyWalletProductParams, MyWalletProductParamsDetail, MyWalletProductCustomFieldSetting, MyWalletProductParamDTO>
    {
        public MyWalletProductCustomFieldRoleVisibleRepository paramRoleVisibleRepo;

        /// <summary>
        /// keyColumn goes only to the base; the role repository is keyed on id whatever is passed
        /// here.
        /// </summary>
        public MyWalletProductParams_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn, "mywallet_version_history_product_params", "mywallet_version_history_product_custom_field_setting")
        {
            paramRoleVisibleRepo = new MyWalletProductCustomFieldRoleVisibleRepository(connstr, providerName, "id");
        }

        public MyWalletProductParams_Repository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn, "mywallet_version_history_product_params", "mywallet_version_history_product_custom_field_setting")
        {
            paramRoleVisibleRepo = new MyWalletProductCustomFieldRoleVisibleRepository(ctx, "id");
        }

        protected override MyWalletProductParams NewParams(MyWalletProductParamsDetail data)
        {
            return new MyWalletProductParams(data);
        }

        /// <summary>
        /// GetActiveTicketParamSettings discards what this returns and reads the list it passed, so
        /// the filter has to remove entries from settings in place.
        /// </summary>
        protected override List<MyWalletProductCustomFieldSetting> DecideWhatParamsToShowBasedOnPersonRole(List<MyWalletProductCustomFieldSetting> settings, int personID, int companyID)
        {
            return paramRoleVisibleRepo.DecideWhatParamsToShowBasedOnPersonRole(settings, personID, companyID);
        }
    }
}
