using System;
using System.Configuration;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Example
{
    // What a caller of the data layer writes: build the library's classes with the settings in App.config
    // and use them against the local PostgreSQL.
    public class Program
    {
        public static void Main()
        {
            string pg = ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString;

            var tags = new TagRepository(pg, "Npgsql", "id");
            var tag = tags.Insert(new Tag { description = "example " + DateTime.Now.Ticks, company_id = 1, create_user = 1, last_user = 1 });
            Console.WriteLine("Tag written: id {0}, '{1}'", tag.id, tag.description);
            foreach (var t in tags.GetData("company_id = 1 and id = " + tag.id))
                Console.WriteLine("Tag read back: id {0}, '{1}', created {2:u}", t.id, t.description, t.create_date);
        }
    }
}
