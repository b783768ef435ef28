/*
 * Describes a company tag record and maps it onto the company_tag entity. CompanyTag carries the
 * values, and CompanyTagMap binds each property to a column of the same name through the mapping
 * library's fluent calls.
 */
using System;

namespace SELMELIN.POCOs.Profile
{
    public class CompanyTag
    {
        public int tag_id { get; set;  }
        public string title { get; set;  }
        public string description { get; set;  }
        public string comments { get; set;  }
        public int type { get; set;  }
        public DateTime create_date { get; set;  }
        public int create_user { get; set;  }
        public DateTime last_update { get; set;  }
        public int last_user { get; set;  }
        public int company_id { get; set;  }
        public string code { get; set;  }



    }

    public class CompanyTagMap : Binarytree.Data.Mapping.EntityMap<CompanyTag>
    {
        public CompanyTagMap()
        {
            EntityName = "company_tag";
         // Each Map call pairs one property with one column. Only tag_id is flagged with Key() and
         // ReadOnly(dbCommandType.None), so a property renamed here or on CompanyTag must be
         // matched on the other side.
         Map(f => f.tag_id ).Column("tag_id").Key().ReadOnly(Binarytree.Data.Enums.dbCommandType.None);
         Map(f => f.title ).Column("title");
         Map(f => f.description ).Column("description");
         Map(f => f.comments ).Column("comments");
         Map(f => f.type ).Column("type");
         Map(f => f.create_date ).Column("create_date");
         Map(f => f.create_user ).Column("create_user");
         Map(f => f.last_update ).Column("last_update");
         Map(f => f.last_user ).Column("last_user");
         Map(f => f.company_id ).Column("company_id");
         Map(f => f.code ).Column("code");


        }
    }
}
