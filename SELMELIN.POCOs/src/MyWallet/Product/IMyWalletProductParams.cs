using System;

namespace SELMELIN.POCOs.MyWallet.Product
{
    /// <summary>
    /// The key and audit columns of a product's custom field row, shared by the products' and the
    /// product versions' params and their editing models.
    /// </summary>
    public interface IMyWalletProductParams
    {
        int product_id { get; set; }
        DateTime create_date { get; set; }
        DateTime last_update { get; set; }
        int create_user { get; set; }
        int last_user { get; set; }
        int company_id { get; set; }
    }

    /// <summary>
    /// A custom field setting's slot and title, for the products and the product versions.
    /// </summary>
    public interface IMyWalletProductCustomFieldSetting
    {
        string param_column { get; set; }
        string title { get; set; }
    }

    /// <summary>
    /// One custom field as a label and value pair, for the products and the product versions.
    /// </summary>
    public interface IMyWalletProductParamDTO
    {
        string label { get; set; }
        string value { get; set; }
    }
}
