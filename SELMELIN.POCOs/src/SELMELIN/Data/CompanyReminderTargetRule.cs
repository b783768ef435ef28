/*
 * Groups four integer ids, for module, entity, event and type, and has no logic of its own.
 */
namespace SELMELIN.Data
{
    public class CompanyReminderTargetRule
    {
        public int module_id { get; set; }

        public int entity_id { get; set; }

        public int event_id { get; set; }

        public int type_id { get; set; }

    }
}
