/*
 * Holds one payment base type's code and description in one language; its id is named type_id
 * here, but payment_type_id on the base type.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_expense_payment_base_type_translation
    {
        public int type_id { get; set; }
        public string language { get; set; }
        public string code { get; set; }
        public string description { get; set; }
    }
}
