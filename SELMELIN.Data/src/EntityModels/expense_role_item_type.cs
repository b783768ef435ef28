namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Links an expense role to an expense item type within a company, under its own id.
    /// </summary>
    public class expense_role_item_type
    {
        public int id { get; set; }
        public int role_id { get; set; }
        public int type_id { get; set; }
        public int company_id { get; set; }
    }
}
