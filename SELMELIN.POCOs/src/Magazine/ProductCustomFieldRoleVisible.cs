namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Role rows that may see custom fields of the magazine products
    /// (mag_product_custom_field_role_visible); same columns as MyProductCustomFieldRoleVisible.
    /// </summary>
    public class ProductCustomFieldRoleVisible : MyProductCustomFieldRoleVisible
    {
    }
}
