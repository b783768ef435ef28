/*
 * Holds one row of the import_company_users entity and binds it to that entity's columns.
 * ImportUsersEntry carries user details, role and store codes, a status, and result and
 * result_comments fields. ImportUsersEntryMap pairs every property with the column of the same
 * name and marks import_id as the read-only key. It calls AutoMap only after all the explicit
 * mappings are made.
 */
namespace SELMELIN.POCOs.Profile
{
    using System;
    using Binarytree.Data.Mapping;

    public class ImportUsersEntry
    {
        /// <summary>
        /// The only property the map marks with Key() and ReadOnly(); every other column here is a
        /// plain mapping.
        /// </summary>
        public int import_id { get; set; }
        public string username { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string employee_code { get; set; }
        public string store_code { get; set; }
        public string email { get; set; }
        public string pwd_gen_method { get; set; }
        public string password { get; set; }
        public string last_user { get; set; }
        public string comments { get; set; }
        public string result { get; set; }
        public string result_comments { get; set; }
        public string source { get; set; }
        public string action { get; set; }
        public string role_code { get; set; }
        /// <summary>
        /// Value types such as company_id and status hold 0 when a row leaves them unset, not null.
        /// </summary>
        public int company_id { get; set; }
        public string old_store_code { get; set; }
        public int status { get; set; }
        public string employee_category_code { get; set; }
        /// <summary>
        /// This DateTime is non-nullable, so an unset value reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime create_date { get; set; }
    }

    public class ImportUsersEntryMap : EntityMap<ImportUsersEntry>
    {
        public ImportUsersEntryMap()
        {
            this.EntityName = "import_company_users";

            this.Map(f => f.import_id)
                .Column("import_id")
                .Key()
                .ReadOnly();
            this.Map(f => f.username)
                .Column("username");
            this.Map(f => f.first_name)
                .Column("first_name");
            this.Map(f => f.last_name)
                .Column("last_name");
            this.Map(f => f.employee_code)
                .Column("employee_code");
            this.Map(f => f.store_code)
                .Column("store_code");
            this.Map(f => f.email)
                .Column("email");
            this.Map(f => f.pwd_gen_method)
                .Column("pwd_gen_method");
            this.Map(f => f.password)
                .Column("password");
            this.Map(f => f.last_user)
                .Column("last_user");
            this.Map(f => f.comments)
                .Column("comments");
            this.Map(f => f.result)
                .Column("result");
            this.Map(f => f.result_comments)
                .Column("result_comments");
            this.Map(f => f.source)
                .Column("source");
            this.Map(f => f.action)
                .Column("action");
            this.Map(f => f.role_code)
                .Column("role_code");
            this.Map(f => f.company_id)
                .Column("company_id");
            this.Map(f => f.old_store_code)
                .Column("old_store_code");
            this.Map(f => f.status)
                .Column("status");
            this.Map(f => f.employee_category_code)
                .Column("employee_category_code");
            this.Map(f => f.create_date)
                .Column("create_date");
            // AutoMap runs last, so the column names and the key flags set above are already in
            // place when it is called.
            AutoMap();
        }
    }
}
