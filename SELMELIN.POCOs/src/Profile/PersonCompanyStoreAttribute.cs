/*
 * Holds the same person, attribute and company link as PersonCompanyAttribute plus a store_id, and
 * maps it onto the person_company_store_attribute_view entity. The two classes share no base type,
 * so a field added to one does not appear on the other.
 */
using System;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.POCOs.Profile
{
    public class PersonCompanyStoreAttribute 
    {
        public int person_company_attribute_id { get; set;  }
        public int person_id { get; set;  }
        public int attribute_id { get; set;  }
        public int company_id { get; set;  }
        public DateTime create_date { get; set;  }
        public int create_user { get; set;  }
        
        public DateTime last_update { get; set;  }
        public int last_user { get; set;  }
        
        /// <summary>
        /// store_id is the only member with no counterpart on PersonCompanyAttribute, and it is
        /// mapped last, to a column of the same name.
        /// </summary>
        public int store_id { get; set;  }

    }

    public class PersonCompanyStoreAttributeMap : Binarytree.Data.Mapping.EntityMap<PersonCompanyStoreAttribute>
    {
        public PersonCompanyStoreAttributeMap()
        {
            EntityName = "person_company_store_attribute_view";
            // Keyed and ordered exactly like PersonCompanyAttributeMap, on the column named
            // person_company_attribute_id.
            Map(f => f.person_company_attribute_id).Column("person_company_attribute_id").Key().ReadOnly(Binarytree.Data.Enums.dbCommandType.None).OrderBy(Binarytree.Data.Enums.dbSortDirection.ASC);
            Map(f => f.person_id).Column("person_id");
            Map(f => f.attribute_id).Column("attribute_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.store_id).Column("store_id");

        }
    }
}
