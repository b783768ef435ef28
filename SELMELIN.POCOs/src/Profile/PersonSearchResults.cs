/*
 * Defines shapes for person search results and light person listings. PersonSearchResults is
 * unmapped and exposes id and text next to name fields; its description and employee_code never
 * return null. PersonForSerializingMuchData reads only person_id and username from the person
 * entity and keeps counter out of the mapping. PersonBridgeExclusion is a plain class with no map
 * here.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs.Profile
{
    public class PersonSearchResults
    {
        public int id { get; set; }
        public string text { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string username { get; set; }
        /// <summary>
        /// The getter turns a null backing value into an empty string. After description = null,
        /// reading it gives "", while "abc" comes back unchanged.
        /// </summary>
        public string description { get { if (_description != null) { return _description; } else { return ""; } } set { _description = value; } }
        /// <summary>
        /// The backing values are private auto-properties, so outside code reaches them only
        /// through the public wrappers that replace null with "".
        /// </summary>
        private string _description { get; set; }
        private string _employee_code { get; set; }
        public string employee_code { get { if (_employee_code != null) { return _employee_code; } else { return ""; } } set { _employee_code = value; } }
    }

    public class PersonForSerializingMuchData
    {
        public string username { get; set; }
        public int person_id { get; set; }
        public int counter { get; set; }
    }

    public class PersonForSerializingMuchDataMap : EntityMap<PersonForSerializingMuchData>
    {
        public PersonForSerializingMuchDataMap()
        {
            this.EntityName = "person";

            this.Map(f => f.person_id)
                .Column("person_id")
                .Key()
                .ReadOnly()
                .OrderBy(Binarytree.Data.Enums.dbSortDirection.Descending, 0);
            this.Map(f => f.username)
                .Column("username");
            // counter has no column and is excluded with Ignore(), so any value it holds must be
            // set by code after loading.
            this.Map(f => f.counter)
                .Ignore();
            AutoMap();
        }
    }

    public class PersonBridgeExclusion
    {

        public int person_bridge_exclusion_id { get; set; }
        public int object_id { get; set; }
        public string role_code { get; set; }
        public string username { get; set; }
        public string employee_code { get; set; }
        public string name { get; set; }
        public int company_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int exclucion_type { get; set; }


    }
}
