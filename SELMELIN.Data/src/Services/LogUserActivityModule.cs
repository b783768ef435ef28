/*
 * Holds one analytics activity module row, and a map binding that class to the
 * "analytics_activity_module" entity. The map lists every property by hand, marks module_id as the
 * read-only key, and then calls AutoMap.
 */
using Binarytree.Data.Mapping;
using System;

namespace Selmelin.Data.Services
{
    public class LogUserActivityModule
    {
        public int module_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public bool active { get; set; }
    }

    public class LogUserActivityModuleMap : EntityMap<LogUserActivityModule>
    {
        public LogUserActivityModuleMap()
        {
            EntityName = "analytics_activity_module";


            // module_id is the only property flagged as both Key and ReadOnly; the rest are mapped
            // plainly.
            Map(f => f.module_id).Key().ReadOnly();
            Map(f => f.code);
            Map(f => f.description);
            Map(f => f.comments);
            Map(f => f.create_date);
            Map(f => f.create_user);
            Map(f => f.active);

            AutoMap();
        }
    }
}
