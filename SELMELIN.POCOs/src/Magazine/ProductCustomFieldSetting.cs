namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Settings row for one custom field of the magazine products (mag_product_custom_field_setting):
    /// the columns of MyProductCustomFieldSetting plus a description, a mandatory flag and whether
    /// the field shows while a product is created.
    /// </summary>
    public class ProductCustomFieldSetting : MyProductCustomFieldSetting
    {
        public string description { get; set; }
        public bool is_mandatory { get; set; }
        public bool visible_during_create_product { get; set; }

        public ProductCustomFieldSetting() { }

        public ProductCustomFieldSetting(string param_name, string param_column, int param_type)
            : base(param_name, param_column, param_type)
        {
        }
    }
}
