/*
 * Copies a ticket category's id, code and description into an immutable shape for mobile clients,
 * set only by the constructor.
 */
namespace SELMELIN.POCOs.Mobile.Tickets
{
    public class TicketCategory
    {
        public TicketCategory(SELMELIN.POCOs.Tickets.TicketCategory category)
        {
            id = category.category_id;
            code = category.code;
            description = category.description;
        }

        public int id { get; private set; }
        public string code { get; private set; }
        public string description { get; private set; }
    }
}
