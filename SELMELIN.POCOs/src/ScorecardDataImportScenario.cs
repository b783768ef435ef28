/*
 * Describes one scorecard data import. It records where each parameter comes from, the selected
 * scorecard, KPI and period ids, and the data type. It also holds origin-specific settings for
 * auto-import folders, SQL queries or an uploaded Excel stream.
 * InitializeFromBasicScreenParameters fills it for a manual Excel import and leaves the folder and
 * SQL fields unset.
 */
using System.IO;
namespace SELMELIN.POCOs
{
	public class ScorecardDataImportScenario
	{
		public Enums.ScorecardDataImportOrigin		import_origin { get; set; }
		public Enums.ScorecardImportParameterSource	scorecard_source { get; set; }
		public int									selected_scorecard_id { get; set; }
		public Enums.ScorecardImportParameterSource	kpi_source { get; set; }
		public int									selected_kpi_id { get; set; }
		public Enums.ScorecardImportParameterSource	period_source { get; set; }
		public int									selected_period_id { get; set; }
		public Enums.ScorecardDataTypeForImport		imported_data_type { get; set; }
		
		public string								autoimport_base_drop_folder { get; set; }
		public string								autoimport_custom_path_folder { get; set; }
		public string								autoimport_filename_expression { get; set; }

		public string								sqlimport_sql_expression { get; set; }
		public string								sqlimport_sqlconnectionstring { get; set; }
		public SELMELIN.POCOs.Enums.DatabaseTypeCode	sqlimport_databasetype { get; set; }

		public Stream								excel_source_file { get; set; }
		public string								filename { get; set; }


		//Auxiliary to initialize...
		public void InitializeFromBasicScreenParameters(int scorecard_id, int kpi_id, int period_id, int data_type_id, int company_id, int person_id , Stream currentFileStream, string currentFilename )
		{
			import_origin = Enums.ScorecardDataImportOrigin.ManualExcelImport;
			scorecard_source = Enums.ScorecardImportParameterSource.SelectedValue;
			selected_scorecard_id = scorecard_id;

			kpi_source = Enums.ScorecardImportParameterSource.SelectedValue;
			selected_kpi_id = kpi_id;

			period_source = Enums.ScorecardImportParameterSource.SelectedValue;
			selected_period_id = period_id;

			// Casting an int to an enum does not check that it names a defined member, so an
			// unknown id is kept as is.
			imported_data_type = (Enums.ScorecardDataTypeForImport)data_type_id;

			// The stream reference is stored as given; this class neither reads nor disposes it.
			excel_source_file = currentFileStream;
			filename = currentFilename;
		}

	}
}
