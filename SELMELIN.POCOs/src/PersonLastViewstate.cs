/*
 * Stores attribute values per person and company, grouped by groupcode and keyed by attr_code, and
 * binds them column by column to the person_last_viewstate table with no key declared.
 */
using Binarytree.Data.Mapping;
using System;
using System.Data.Common;
using System.Linq.Expressions;

namespace SELMELIN.POCOs
{
    public class PersonLastViewstate
    {
        public Int32 person_id { get; set; }
        public String groupcode { get; set; }
        public String attr_code { get; set; }
        public String attr_value { get; set; }
        /// <summary>
        /// create_date and last_update are strings, not DateTime, so their text passes through
        /// unparsed and any comparison by date needs parsing first.
        /// </summary>
        public String create_date { get; set; }
        public String last_update { get; set; }
        public Int32 company_id { get; set; }

    }

    public class PersonLastViewstateMap : EntityMap<PersonLastViewstate>
    {
        public PersonLastViewstateMap()
        {
            EntityName = "person_last_viewstate";


            Map(f => f.person_id).Column("person_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.groupcode).Column("groupcode");
            Map(f => f.attr_code).Column("attr_code");
            Map(f => f.attr_value).Column("attr_value");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_update).Column("last_update");

            AutoMap();
        }
    }
}
