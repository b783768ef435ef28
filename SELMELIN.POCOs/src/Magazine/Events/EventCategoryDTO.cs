/*
 * Holds the list of EventCategoryNodeDTO category nodes.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class EventCategoryDTO
    {
        public List<EventCategoryNodeDTO> categories { get; set; }
    }
}
