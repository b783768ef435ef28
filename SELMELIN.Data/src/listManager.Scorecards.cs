/*
 * Builds lookup lists for scorecard screens: statuses, types, KPI value types, scorecards, Excel
 * import templates, fiscal periods and target hint priorities. One method returns a single KPI
 * record instead of a list. Some methods read through SQLExecute using the connection info from
 * Data_Helpers. Others open a SqlConnection from the "MSSQLServices" connection string and fill a
 * DataTable, and two build their items from enum members. Every method catches any exception, logs
 * its message under its own "Data:listManager:..." tag and returns null, so callers must tell a
 * null result apart from an empty list.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data;
using SELMELIN.POCOs;
using System.Linq;
using System.Data.SqlClient;
using Binarytree.Data.Configuration;
using System.Configuration;
using System.Data;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// Returns one item per scorecard status, described in the requested language when a
        /// translation exists.
        /// </summary>
        public List<Generic_ListItem> ScorecardStatuses( string language )
        {
            try
            {
                using ( SQLExecute db = new SQLExecute( Data_Helpers.ConnectionHelpers.GetConnectionInfo() ) )
                {
                    // A null language becomes an empty string, which matches no translation, so
                    // English is used. Each single quote in the language is doubled before it goes
                    // into the literal. The left join keeps statuses that lack a translation in
                    // that language, with status_name null. The inner join on 'en' drops any
                    // status that has no English translation row.
                    string sql = String.Format( @"select status.status_id, status.status_code, status.description, translation_lang.status_name, translation_eng.status_name as status_name_eng from sys_scorecard_status as status
                                                   left join sys_scorecard_status_translation as translation_lang
                                                   on status.status_id = translation_lang.status_id and translation_lang.language = '{0}'
                                                   inner join sys_scorecard_status_translation as translation_eng
                                                   on status.status_id = translation_eng.status_id and translation_eng.language = 'en'", ( language ?? String.Empty ).Replace( "'", "''" ) );

                    return db.Query<dynamic>( sql ).Select( o => new Generic_ListItem()
                    {
                        id = o.status_id,
                        code = o.status_code,
                        description = ( ( o.status_name == null || o.status_name == String.Empty ) ? ( o.status_name_eng == null || o.status_name_eng == String.Empty ) ? o.description : o.status_name_eng : o.status_name )
                    } ).ToList();
                }
            }
            catch ( Exception ex )
            {
                ErrorHandler.ErrorLog( ex.Message, "Data:listManager:ScorecardStatuses", "" );
                return null;
            }
        }
        public List<Generic_ListItem> ScorecardTypes( string language )
        {
            try
            {
                using ( SQLExecute db = new SQLExecute( Data_Helpers.ConnectionHelpers.GetConnectionInfo() ) )
                {
                    // One item per ScorecardType name, in the order Enum.GetNames returns them.
                    // The id is the member's numeric value, parsed back from its name. Both code
                    // and description hold the raw name, so no translation is applied.
                    return Enum.GetNames( typeof( ScorecardType ) ).Select( o => new Generic_ListItem()
                    {
                        id = (int)Enum.Parse( typeof( ScorecardType ), o ),
                        code = o,
                        description = o
                    } ).ToList();
                }
            }
            catch ( Exception ex )
            {
                ErrorHandler.ErrorLog( ex.Message, "Data:listManager:ScorecardTypes", "" );
                return null;
            }
        }
        public List<Generic_ListItem> ScorecardKPIValues( string language )
        {
            try
            {
                // The list is filled inside the using block, so the connection is disposed before
                // the rows are projected.
                List<ScorecardValueType> ValueList = new List<ScorecardValueType>();
                using ( SQLExecute db = new SQLExecute( Data_Helpers.ConnectionHelpers.GetConnectionInfo() ) )
                {
                    ValueList = db.Select<ScorecardValueType>();
                }

                // The id comes from table_id and the code is type_id as text. Items are sorted by
                // ascending id, so a table_id of 2 comes before 10.
                var ValueList2 = ValueList.Select( o => new Generic_ListItem()
                {
                    id = o.table_id,
                    code = o.type_id.ToString(),
                    description = o.type_description
                } ).OrderBy( f => f.id ).ToList().ToList();
                return ValueList2;
            }
            catch ( Exception ex )
            {
                ErrorHandler.ErrorLog( ex.Message, "Data:listManager:ScorecardKPIValues", "" );
                return null;
            }
        }
        public List<Generic_ListItem> AllScorecards( string language )
        {
            try
            {
                DataTable dt = new DataTable();
                // The filter is fixed to Company_ID 3 and to scorecards flagged
                // ShowInKPIValuesImport = 1. The code property of the items is left unset.
                string SqlString = string.Format( "select ScoreCard_ID as id,Title as description from [dbo].[SCORE_ScoreCard] where Company_ID = 3 AND ShowInKPIValuesImport = 1;" );
                using ( SqlConnection conn = new SqlConnection( ConfigurationManager.ConnectionStrings[ "MSSQLServices" ].ToString() ) )
                {
                    conn.Open();
                    using ( SqlCommand cmd = new SqlCommand( SqlString, conn ) )
                    using ( SqlDataAdapter da = new SqlDataAdapter( cmd ) )
                    {
                        da.Fill( dt );
                    }
                }
                // Field<int> throws on a NULL id, which the catch turns into a null result.
                // Field<string> gives null for a NULL title.
                return dt.AsEnumerable()
                             .Select( m => new Generic_ListItem()
                             {
                                 id = m.Field<int>( "id" ),
                                 description = m.Field<string>( "description" ),
                             } ).ToList();
            }
            catch ( Exception ex )
            {
                // This method and the other parameterless ones log an empty context string.
                ErrorHandler.ErrorLog( ex.Message, "Data:listManager:AllScorecards", "" );
                return null;
            }
        }
        public List<Generic_DropdownList> GetAllScorecards( Int32 companyID )
        {
            try
            {
                // companyID is an Int32, so the formatted SQL holds only its digits, and a
                // negative id would keep its minus sign.
                string sql = String.Format( "select scorecard_id as value, title as text from score_scorecard where company_id = {0}", companyID );
                List<Generic_DropdownList> querydata = new List<Generic_DropdownList>();
                using ( SQLExecute db = new SQLExecute( Data_Helpers.ConnectionHelpers.GetConnectionInfo() ) )
                {
                    return querydata = db.Query<Generic_DropdownList>( sql );
                }
            }
            catch ( Exception ex )
            {
                // The context is logged as "companyID |" followed by the id, for example
                // "companyID |5".
                ErrorHandler.ErrorLog( ex.Message, "Data:listManager:GetAllScorecards", "companyID |" + companyID.ToString() );
                return null;
            }
        }
        public List<Generic_ListItem> GetAvailableExcelTemplatesForImportValues( string language )
        {
            try
            {
                // Only rows whose code is one of the three template codes are returned, with the
                // file path carried in description.
                string sql = String.Format( "select table_id as id, path as description,code as code from sys_dload_files where code in('TemplateValue','TemplateTarget','TemplateValueTarget')" );
                List<Generic_ListItem> querydata = new List<Generic_ListItem>();
                using ( SQLExecute db = new SQLExecute( Data_Helpers.ConnectionHelpers.GetConnectionInfo() ) )
                {
                    return querydata = db.Query<Generic_ListItem>( sql );
                }
            }
            catch ( Exception ex )
            {
                ErrorHandler.ErrorLog( ex.Message, "Data:listManager:GetAvailableExcelTemplatesForImportValues", "" );
                return null;
            }
        }
        /// <summary>
        /// Returns the KPI's import flags only when the KPI belongs to the given scorecard and at
        /// least one of the four AllowExcelImport flags is set.
        /// </summary>
        public ScorecardKPIExcelImportList GetScoreCardKPIByID( int scorecard_id, int kpi_id )
        {
            try
            {
                DataTable dt = new DataTable();
                // Both ids are ints, so only digits enter the SQL. The OR clause filters out KPIs
                // with all four flags off, so such a KPI yields no row.
                string SqlString = string.Format( @"select KPI_ID as id,Title as description,AllowExcelImport_PeriodActual,AllowExcelImport_PeriodTarget,AllowExcelImport_QuarterActual,AllowExcelImport_QuarterTarget 
                                               from [dbo].[SCORE_ScoreCards_KPI] 
                                               where ScoreCard_ID = {0} and KPI_ID = {1}
                                               and (AllowExcelImport_PeriodActual = 1 or AllowExcelImport_PeriodTarget = 1 or AllowExcelImport_QuarterActual = 1 or AllowExcelImport_QuarterTarget = 1)"
                                               , scorecard_id, kpi_id );

                using ( SqlConnection conn = new SqlConnection( ConfigurationManager.ConnectionStrings[ "MSSQLServices" ].ToString() ) )
                {
                    conn.Open();
                    using ( SqlCommand cmd = new SqlCommand( SqlString, conn ) )
                    using ( SqlDataAdapter da = new SqlDataAdapter( cmd ) )
                    {
                        da.Fill( dt );
                    }
                }
                // FirstOrDefault returns null when no row matches, the same value the catch
                // returns after an error. A NULL flag column makes Field<bool> throw, which also
                // ends in null.
                var datavalues = dt.AsEnumerable()
                             .Select( m => new ScorecardKPIExcelImportList()
                             {
                                 id = m.Field<int>( "id" ),
                                 description = m.Field<string>( "description" ),
                                 AllowExcelImport_PeriodActual = m.Field<bool>( "AllowExcelImport_PeriodActual" ),
                                 AllowExcelImport_PeriodTarget = m.Field<bool>( "AllowExcelImport_PeriodTarget" ),
                                 AllowExcelImport_QuarterActual = m.Field<bool>( "AllowExcelImport_QuarterActual" ),
                                 AllowExcelImport_QuarterTarget = m.Field<bool>( "AllowExcelImport_QuarterTarget" )
                             } ).FirstOrDefault();
                return datavalues;
            }
            catch ( Exception ex )
            {
                // Both ids are logged, for example "scorecard_id : 7, kpi_id : 12".
                ErrorHandler.ErrorLog( ex.Message, "Data:listManager:GetScoreCardKPIByID", "scorecard_id : " + scorecard_id + ", kpi_id : " + kpi_id );
                return null;
            }
        }
        public List<Generic_DropdownList> GetAllFiscalPeriods( Int32 companyID )
        {
            try
            {
                // Returns every fiscal period of the company as value/text pairs, with no ordering
                // in the query.
                string sql = String.Format( "select period_id as value, description as text from company_fiscal_periods where company_id = {0}", companyID );
                List<Generic_DropdownList> querydata = new List<Generic_DropdownList>();
                using ( SQLExecute db = new SQLExecute( Data_Helpers.ConnectionHelpers.GetConnectionInfo() ) )
                {
                    return querydata = db.Query<Generic_DropdownList>( sql );
                }
            }
            catch ( Exception ex )
            {
                ErrorHandler.ErrorLog( ex.Message, "Data:listManager:GetAllFiscalPeriods", "companyID |" + companyID.ToString() );
                return null;
            }
        }
        public List<Generic_ListItem> TargetHintPriorities( string language )
        {
            try
            {
                using ( SQLExecute db = new SQLExecute( Data_Helpers.ConnectionHelpers.GetConnectionInfo() ) )
                {
                    // Built the same way as the scorecard types, but from TargetHintPriority. The
                    // id is the member's numeric value and the name is used for both code and
                    // description.
                    return Enum.GetNames( typeof( TargetHintPriority ) ).Select( o => new Generic_ListItem()
                    {
                        id = (int)Enum.Parse( typeof( TargetHintPriority ), o ),
                        code = o,
                        description = o
                    } ).ToList();
                }
            }
            catch ( Exception ex )
            {
                ErrorHandler.ErrorLog( ex.Message, "Data:listManager:TargetHintPriorities", "" );
                return null;
            }
        }
    }
}
