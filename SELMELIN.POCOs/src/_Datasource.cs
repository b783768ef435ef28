/*
 * Models a datasource, maps it to the datasource table, and builds its Knockout view model.
 * status_descr travels with the object but is excluded from the table mapping, and the view model
 * reads it back from Data. The Ko class requires title and name and shows the audit dates
 * read-only as day/month/year in UTC. It also adds a yes/no wrapper around virtual_table and a
 * pattern check on name.
 */
using System;
using System.Linq;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Newtonsoft.Json;
using DataAnnotationsExtensions;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
	public class Datasource
	{
		public int datasource_id { get; set; }
		public int company_id { get; set; }
		public int category_id { get; set; }
		public int subcategory_id { get; set; }
		public int status_id { get; set; }
        public string status_descr { get; set; }
		public string name { get; set; }
		public string title { get; set; }
        public string comments { get; set; }
        public string table_name { get; set; }
        public bool virtual_table { get; set; }
		public int create_user { get; set; }
		public DateTime create_date { get; set; }
		public int last_user { get; set; }
		public DateTime last_update { get; set; }
		
	}

	public class DatasourceMap : EntityMap<Datasource>
	{
		public DatasourceMap()
		{
			EntityName = "datasource";
			Map ( f => f.datasource_id ).Column("datasource_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
			Map ( f => f.company_id ).Column("company_id");
			Map ( f => f.category_id ).Column("category_id");
			Map ( f => f.subcategory_id ).Column("subcategory_id");
			Map ( f => f.status_id ).Column("status_id");
			Map ( f => f.name ).Column("name");
			Map ( f => f.title ).Column("title");
            Map(f => f.comments).Column("comments");
            Map(f => f.table_name).Column("table_name");
            Map(f => f.virtual_table).Column("virtual_table");
			Map ( f => f.create_user ).Column("create_user");
			Map ( f => f.create_date ).Column("create_date");
			Map ( f => f.last_user ).Column("last_user");
			Map ( f => f.last_update ).Column("last_update");
			// status_descr is excluded from the column mapping, so it has to be filled some other
			// way before it reaches the view model.
			Map(f => f.status_descr).Ignore();
			AutoMap();
		}
	}
	
	public class DatasourceKo : KoObject<Datasource>
	{
		public DatasourceKo()
		{
			ObjectName = "Datasource";
			Map(f => f.title).Required();
			Map(f => f.name).Required();
			Map( f => f.create_date ).ReadOnly().Format( "moment.utc(#Data#).format('DD/MM/YYYY')");
			Map( f => f.last_update ).ReadOnly().Format( "moment.utc(#Data#).format('DD/MM/YYYY')");
            // is_virtual_yesno turns the boolean into option codes: true reads as 1 and false
            // reads as 2. Writing 1 sets virtual_table to true, and any other value, 2 included,
            // sets it to false; the loose == also treats the string '1' as 1. The name pattern
            // /^\w+$/ accepts only letters, digits and underscores, so order_2 passes while
            // order-2 fails. target starts at 0.
            Extends =
                @" self.status_descr = ko.observable(Data.status_descr);
                         self.target = ko.observable(0);
                         self.is_virtual_yesno = ko.computed({
                            read: function () {
                                return (self.virtual_table() ? 1 : 2);
                            },
                            write: function (value) {
                                (value == 1 ? self.virtual_table(true) : self.virtual_table(false))
                            }
                        });

                        self.name.extend({
                            pattern: {
                                message: 'Only characters, numbers and underscore are allowed.',
                                params: /^\w+$/
                            }
                        });

                        "; 

			// AutoMap runs after the explicit rules and the Extends script have been set.
			AutoMap();
		}
		
	}
}
