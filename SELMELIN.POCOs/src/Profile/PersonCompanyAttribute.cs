/*
 * Links a person to an attribute within a company, with creation and last-update audit fields. An
 * EntityMap maps this record onto the person_company_attribute entity, and its constructor
 * registers every column.
 */
using System;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.POCOs.Profile
{
    public class PersonCompanyAttribute 
    {
        public int person_company_attribute_id { get; set;  }
        public int person_id { get; set;  }
        public int attribute_id { get; set;  }
        public int company_id { get; set;  }
        public DateTime create_date { get; set;  }
        public int create_user { get; set;  }
        
        public DateTime last_update { get; set;  }
        public int last_user { get; set;  }
        

    }

    public class PersonCompanyAttributeMap : Binarytree.Data.Mapping.EntityMap<PersonCompanyAttribute>
    {
        public PersonCompanyAttributeMap()
        {
            EntityName = "person_company_attribute";
            // Only the identifier carries Key(), ReadOnly(dbCommandType.None) and an ascending
            // OrderBy. The other seven columns are plain one-to-one mappings whose names match
            // their properties.
            Map(f => f.person_company_attribute_id).Column("person_company_attribute_id").Key().ReadOnly(Binarytree.Data.Enums.dbCommandType.None).OrderBy(Binarytree.Data.Enums.dbSortDirection.ASC);
            Map(f => f.person_id).Column("person_id");
            Map(f => f.attribute_id).Column("attribute_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");            
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");            

        }
    }
}
