/*
 * Carries one target entry: an id, an entity id and type, a watcher type number, and a value and
 * text string pair.
 */
namespace SELMELIN.POCOs.SpifNew
{
    public class SpifTargetDTO
    {
        public int id { get; set; }

        public int entity_id { get; set; }

        public string entity_type { get; set; } //varchar

        public int target_watcher_type { get; set; }

        public string value { get; set; } //varchar

        public string text { get; set; } //varchar
    }
}
