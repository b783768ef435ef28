using System;
using System.Configuration;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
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
            string code = "example" + DateTime.Now.Ticks;

            // EF6 context (connection EntityContext): a page with one translated key
            using (var db = new ApplicationDbContext())
            {
                var page = db.web_page.Add(new web_page { page_code = code, active = 1, page = "example.aspx" });
                db.SaveChanges();
                var key = db.web_page_translation_key.Add(new web_page_translation_key { key = "title", page_id = page.page_id });
                db.SaveChanges();
                db.web_page_translation.Add(new web_page_translation { key_id = key.id, language_code = "en", text = "Orders", tooltip = "All orders" });
                db.SaveChanges();
                Console.WriteLine("Page written through ApplicationDbContext: id {0}, code {1}", page.page_id, code);
            }
            foreach (var t in new WebPagesManager().GetWebPageTranslations("en", code))
                Console.WriteLine("Translation read by WebPagesManager: '{0}' ({1})", t.Text, t.Tooltip);

            // Dapper repository (connection PgSqlServices)
            var tags = new TagRepository(pg, "Npgsql", "id");
            var tag = tags.Insert(new Tag { description = "example " + code, company_id = 1, create_user = 1, last_user = 1 });
            foreach (var t in tags.GetData("company_id = 1 and id = " + tag.id))
                Console.WriteLine("Tag read back by TagRepository: id {0}, '{1}', created {2:u}", t.id, t.description, t.create_date);
        }
    }
}
