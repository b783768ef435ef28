/*
 * Copies one master list item for mobile use: list_id ties it to its list, and deleted mirrors
 * is_deleted so the flag travels with the item.
 */
namespace SELMELIN.POCOs.Mobile.Questionnaires
{
    public class Master
    {
        public Master(MasterListItem master)
        {
            id = master.id;
            list_id = master.master_list_id;
            code = master.code;
            title = master.title;
            description = master.description;
            deleted = master.is_deleted;
        }
        public int id { get; set; }
        public int list_id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public bool deleted { get; set; }
    }
}
