/*
 * Describes a detail row of a component group and wires it both to storage and to a Knockout view
 * model. DatasourceComponentGroupDetail holds the row's values, and
 * DatasourceComponentGroupDetailMap binds each property to a column of
 * datasource_component_group_details. DatasourceComponentGroupDetailKo builds the client-side
 * object, adding a required title, read-only dates and extra observables.
 * DatasourceComponentGroupInfo bundles a group header with its detail rows so both can be
 * exchanged together.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Newtonsoft.Json;
using DataAnnotationsExtensions;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
	public class DatasourceComponentGroupDetail
	{
		public int detail_id { get; set; }
		public int component_group_id { get; set; }
		public int datasource_id { get; set; }
		public int datasource_detail_id { get; set; }
		public string title { get; set; }
		public string code { get; set; }
		public string comments { get; set; }
		public int create_user { get; set; }
		public DateTime create_date { get; set; }
		public int last_user { get; set; }
		public DateTime last_update { get; set; }
	}

	public class DatasourceComponentGroupDetailMap : EntityMap<DatasourceComponentGroupDetail>
	{
		public DatasourceComponentGroupDetailMap()
		{
			EntityName = "datasource_component_group_details";
			// detail_id is the key and is flagged read-only in the mapping; its descending default
			// sort puts the highest id first.
			Map ( f => f.detail_id ).Column("detail_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
			Map ( f => f.component_group_id ).Column("component_group_id");
			Map ( f => f.datasource_id ).Column("datasource_id");
			Map ( f => f.datasource_detail_id ).Column("datasource_detail_id");
			Map ( f => f.title ).Column("title");
			Map ( f => f.code ).Column("code");
			Map ( f => f.comments ).Column("comments");
			Map ( f => f.create_user ).Column("create_user");
			Map ( f => f.create_date ).Column("create_date");
			Map ( f => f.last_user ).Column("last_user");
			Map ( f => f.last_update ).Column("last_update");
			// AutoMap runs only after the explicit Map calls have set columns and flags.
			AutoMap();
		}
	}
	
	public class DatasourceComponentGroupDetailKo : KoObject<DatasourceComponentGroupDetail>
	{
		public DatasourceComponentGroupDetailKo()
		{
			ObjectName = "DatasourceComponentGroupDetail";
			Map( f => f.title ).Required();
			// Both audit dates are read-only and are formatted in the browser by moment in UTC as
			// day/month/four-digit year; #Data# marks where the value is placed into the script.
			Map( f => f.create_date ).ReadOnly().Format( "moment.utc(#Data#).format('DD/MM/YYYY')");
			Map( f => f.last_update ).ReadOnly().Format( "moment.utc(#Data#).format('DD/MM/YYYY')");
			// The three description observables read from the incoming Data object, not from
			// properties of this class, so they stay undefined unless the server supplies those
			// fields; accordionNodeExpanded starts collapsed.
			Extends =
				@"self.accordionNodeExpanded = ko.observable(false);
                        self.datasource_id_descr = ko.observable(Data.datasource_id_descr);
                        self.datasource_descr = ko.observable(Data.datasource_descr);
                        self.datasource_detail_descr = ko.observable(Data.datasource_detail_descr);
                      ";
			AutoMap();
		}
		
	}
	
	public class DatasourceComponentGroupInfo
	{
		public DatasourceComponentGroup Header {get; set;}
		public List<DatasourceComponentGroupDetail> Details {get; set;}
		/// <summary>
		/// These ids travel beside Details, so one payload can carry both the rows to keep and the
		/// rows to remove.
		/// </summary>
		public List<int> DetailIdsToDelete {get; set;}
		public bool success {get; set;}
	}
}
