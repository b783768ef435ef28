/*
 * Imports daily USD fixing rates from the ECB euro reference history, builds the column layout
 * used to import a yearly sales budget spreadsheet, reads the default budget version from SQL
 * Server, and turns paging filters into a PostgreSQL WHERE clause with bound parameters.
 * initFixings downloads the XML, through a configured proxy when asked, keeps only USD, carries
 * each rate forward over days with no publication and inserts one row per day. FiltersAndWhere
 * fills the caller's parameter object and the where string together, so the two ref arguments
 * belong together as a pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Net;
using System.Xml;
using System.Xml.Linq;


using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using System.Collections;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using Dapper;
using Npgsql;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class RalreTroManager
    {

        /// <summary>
        /// Any failure, from download, parsing or insert, is logged with its message and swallowed,
        /// so callers get no exception and rows already inserted before the failure stay.
        /// </summary>
        public void initFixings()
        {
            try
            {
                XDocument doc;
                System.Boolean isBehindProxy;
                var _path = string.Empty;

                // A missing or unparsable isBehindProxy setting leaves the flag false, so the file
                // is loaded directly.
                System.Boolean.TryParse(System.Configuration.ConfigurationManager.AppSettings["isBehindProxy"], out isBehindProxy);

                // The address of the ECB's history file, unless the EcbFixingsUrl setting gives another.
                _path = System.Configuration.ConfigurationManager.AppSettings["EcbFixingsUrl"] ??
                    "https://www.ecb.europa.eu/stats/eurofxref/eurofxref-hist.xml?814c24c23476cd3a35426786f73d433b";

                if (isBehindProxy)
                {
                    var HostPort = (System.Configuration.ConfigurationManager.AppSettings["ProxyHostPort"]).ToString();
                    var Domain_User = (System.Configuration.ConfigurationManager.AppSettings["ProxyUsername"]).ToString();
                    var Pass = (System.Configuration.ConfigurationManager.AppSettings["ProxyPassword"]).ToString();
                    var xXRSetting = new XmlReaderSettings();
                    var resolver = new XmlUrlResolver();
                    // The resolver carries the proxy and its credentials, and XmlReader.Create
                    // uses it to fetch the URL.
                    resolver.Proxy = new WebProxy(HostPort, true, null, new NetworkCredential(Domain_User, Pass));
                    xXRSetting.XmlResolver = resolver;
                    doc = XDocument.Load(XmlReader.Create(_path, xXRSetting));
                }

                else
                {
                    doc = XDocument.Load(_path);
                }


                // The history file wraps a gesmes Envelope around eurofxref Cube elements: one
                // outer Cube, one Cube per day with a time attribute, and one Cube per currency
                // with currency and rate attributes.
                XNamespace ns = XNamespace.Get("http://www.gesmes.org/xml/2002-08-01");
                XNamespace masterNs = XNamespace.Get("http://www.ecb.int/vocabulary/2002-08-01/eurofxref");
                var parent = doc.Element(ns.GetName("Envelope")).Element(masterNs.GetName("Cube")).Element(masterNs.GetName("Cube"))
                    .Attribute("time").Value.ToString();

                List<Tuple<DateTime, Tuple<String, Decimal>>> rates = new List<Tuple<DateTime, Tuple<string, decimal>>>();

                doc.Element(ns.GetName("Envelope")).Element(masterNs.GetName("Cube")).Elements(masterNs.GetName("Cube"))
                    .ToList().ForEach(cube =>
                    {
                        var childs = cube.Descendants(masterNs.GetName("Cube"));
                        // Dates are parsed with a fixed format and invariant culture so the
                        // server's locale cannot change them.
                        DateTime curDate = DateTime.ParseExact(cube.Attribute("time").Value.ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                        childs.ToList().ForEach(currency =>
                        {
                            var curr = currency.Attribute("currency").Value;
                            var curr_rate = currency.Attribute("rate").Value;

                            // Only the USD rate of each day is kept; other currencies are read and
                            // dropped.
                            if (curr == "USD")
                            {
                                var tmpTup =
                            new Tuple<string, decimal>(curr, Decimal.Parse(curr_rate, System.Globalization.CultureInfo.InvariantCulture));
                                rates.Add(new Tuple<DateTime, Tuple<string, decimal>>(curDate, tmpTup));
                            }
                        });
                    });

                List<FixingRate> myRates = new List<FixingRate>();

                //insert also the weekend dates
                rates.Reverse();
                for (int i = 0; i < rates.Count; i++)
                {
                    // The last rate, or one followed directly by the next calendar day, gives
                    // exactly one row.
                    if (i == rates.Count - 1 || rates[i + 1].Item1 == rates[i].Item1.AddDays(1))
                    {
                        myRates.Add(new FixingRate { fixing_price = rates[i].Item2.Item2, reference_date = rates[i].Item1 });
                        continue;
                    }

                    // Otherwise the rate is written for its own day and every missing day up to
                    // the next rate; for a Friday followed by a Monday the gap is 3 days, so
                    // Friday, Saturday and Sunday get Friday's rate and Monday is added on its own
                    // iteration.
                    for (int j = 0; j < (rates[i + 1].Item1 - rates[i].Item1).Days; j++)
                    {
                        myRates.Add(new FixingRate { fixing_price = rates[i].Item2.Item2, reference_date = rates[i].Item1.AddDays(j) });
                    }
                }

                using (var executor = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Rows are inserted one at a time, each through a separate Insert call.
                    foreach (FixingRate rate in myRates)
                    {
                        executor.Insert(rate);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:initFixings", String.Empty);
            }
        }


        /// <summary>
        /// Describes how the budget sheet's columns map to fields of the
        /// import_sync_hs_sales_budget target and how each column is typed and defaulted.
        /// </summary>
        public ExcelImportTemplate GetExcelImportTemplate()
        {
            var columnIndex_fieldName_mapping = new Dictionary<int, string>();
            var columnIndex_column_settings = new Dictionary<int, ExcelImportColumnSettings>();

            #region 

            // Columns 2 to 6 hold the row identity: route, version, year, vessel and ticket type.
            columnIndex_fieldName_mapping.Add(2, "route");
            columnIndex_fieldName_mapping.Add(3, "version");
            columnIndex_fieldName_mapping.Add(4, "year");
            columnIndex_fieldName_mapping.Add(5, "vessel");
            columnIndex_fieldName_mapping.Add(6, "ticket_type");

           
            var months = new string[] { "january", "february", "march", "april", "may", "june", "july", "august", "september", "october", "november", "december" };
            var mIndex = 0;
            // Each month takes four consecutive columns, value, quantity, routes and miles,
            // starting at column 7: January is 7 to 10, February 11 to 14, December 51 to 54.
            foreach (var month in months)
            {
                columnIndex_fieldName_mapping.Add(mIndex + 7, month + "_val");
                columnIndex_fieldName_mapping.Add(mIndex + 8, month + "_quant");
                columnIndex_fieldName_mapping.Add(mIndex + 9, month + "_routes");
                columnIndex_fieldName_mapping.Add(mIndex + 10, month + "_miles");
                mIndex += 4;
            }
            
            

            columnIndex_column_settings.Add(2, new ExcelImportColumnSettings(System.Type.GetType("System.String"), typeof(String), true, "defRoute"));
            columnIndex_column_settings.Add(3, new ExcelImportColumnSettings(typeof(String), typeof(String), true, "defVers"));
            // The year column is read as String and given Int32 as its second type, with 2016
            // where the other identity columns have a text value.
            columnIndex_column_settings.Add(4, new ExcelImportColumnSettings(typeof(String), typeof(Int32), true, 2016));
            columnIndex_column_settings.Add(5, new ExcelImportColumnSettings(typeof(String), typeof(String), true, "defVessel"));
            columnIndex_column_settings.Add(6, new ExcelImportColumnSettings(typeof(String), typeof(String), true, "defTckType"));

           
            // Covers exactly the 48 month columns, 7 through 54, each with String and Int32 types
            // and 0 as the value.
            for(int i =7; i<55;i++)
            {
                columnIndex_column_settings.Add(i, new ExcelImportColumnSettings(typeof(String), typeof(Int32), true, 0));
            }

            #endregion
            var importTemplate = new ExcelImportTemplate("import_sync_hs_sales_budget", columnIndex_fieldName_mapping,
                                    columnIndex_column_settings, 3, "", 3, "", "PLGroup", 5, "0")
            {
                postImportProcedure = @"DECLARE @result varchar(MAX)
                                                    EXEC BTImport_SalesBudget '{0}',{1}, @result output
                                                    SELECT  @result"

            };

            return importTemplate;
        }


        #region public functions
        public string GetDefaultBudgetVersion()
        {
            try
            {
                string version;

                using (SqlConnection connection = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings[@"MSSQLServices"].ToString()))
                {
                    connection.Open();

                    using (SqlCommand cmd = new SqlCommand("SELECT DISTINCT Version from [SalesBudgetOverview] where is_default = 1 ", connection))
                    {
                        // ExecuteScalar gives the first column of the first row, so only one
                        // version is returned even if several are flagged default; with no
                        // matching row it yields null, ToString throws, and the catch below logs
                        // it and returns null.
                        version = cmd.ExecuteScalar().ToString();
                    }
                    connection.Close();
                }

                return version;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:GetDefaultBudgetVersion", String.Empty);
                return null;
            }
        }

        #region DapperRuleArchive

        /// <summary>
        /// Appends one condition per filter to the where string, joined by AND, and adds a
        /// parameter of the matching type to filtersObject, which must be usable as an IDictionary
        /// such as an ExpandoObject.
        /// </summary>
        public void FiltersAndWhere(ref dynamic filtersObject, ref string whereClauseString, PagingQuery Paging, string delimeter = "@",
                                   Func<string, string> ManipulateWhereClause = null)
        {
            IDictionary<string, Object> filtersObjectDict = (IDictionary<string, Object>)filtersObject;
            DateTime dt;
            decimal decimalCheck;
            bool b;
            string[] array;
            string key = "";
            string value;
            string columnName;
            string parameterName;
            int tmpInt;
            int incCounter;
            StringBuilder strBuilder = new StringBuilder(whereClauseString ?? "");

            foreach (FilterNode item in Paging.filter)
            {
                //key and operator are written into the SQL text, so only plain identifiers and operators are accepted
                if ((item.key != null && !Regex.IsMatch(item.key, @"^\w*$")) ||
                    (item.mark != null && !Regex.IsMatch(item.mark, @"^([<>=!]{1,2}|[A-Za-z]+)$")))
                    continue;

                value = item.mark;

                //set key initially with value that might be modified in the cycle to account multi filters for same key
                incCounter = 0;
                // Keys get a numeric suffix so repeated filters on one column stay distinct: the
                // first filter on status binds status0, the next status1.
                key = item.key + incCounter;

                while (filtersObjectDict.ContainsKey(key)) key = item.key + ++incCounter;


                if (value == "like")
                {
                    // The pattern is lower-cased to match the lower() applied to the column below.
                    filtersObjectDict.Add(key, "%" + item.value.ToLower() + "%");
                }

                else if (value == "in" || value=="valInArray")
                {
                    // Items are split on commas and trimmed, so "1, 2,3" becomes three integers.
                    array = item.value.Split(',').Select(v => v.Trim()).ToArray();
                    // The list is numeric only when every element is an integer; otherwise it is
                    // bound as text.
                    if (array.All(v => int.TryParse(v, out tmpInt)))
                    {
                        filtersObjectDict.Add(key, new List<int>(array.Select(int.Parse)));
                    }
                    else
                    {
                        filtersObjectDict.Add(key, new List<String>(array));
                    }
                }

                //Capture dates and times as DateTime objects
                else if (!decimal.TryParse(item.value, out decimalCheck) && DateTime.TryParse(item.value, out dt) == true)
                {
                    filtersObjectDict.Add(key, dt);
                }

                //Capture bools as bools
                else if (bool.TryParse(item.value, out b) == true)
                {
                    filtersObjectDict.Add(key, b);
                }

                

                else if (int.TryParse(item.value, out tmpInt) == true)
                {
                    filtersObjectDict.Add(key, tmpInt);
                }
                else
                {
                    // Anything else, including decimals that are not integers, is bound as the raw
                    // string.
                    filtersObjectDict.Add(key, item.value);
                }

                // Dropping the last character of the key removes the suffix digit, so status0
                // becomes the quoted identifier "status".
                columnName = "\"" + key.Remove(key.Length - 1) + "\"";
                parameterName = ":" + key;

                if (value == "like")
                {

                    strBuilder.Append("lower(" + columnName + ") ").Append(value + " " + parameterName);
                }
                else
                {
                    strBuilder.Append(columnName);

                    if (value == "equals")
                    {
                        strBuilder.Append("=" + parameterName);
                    }
                    else if (value == "in")
                    {
                        // PostgreSQL = ANY compares the column with each element of the bound
                        // list.
                        strBuilder.Append("= ANY(" + parameterName + ")");
                    }
                     else if(value=="valInArray")
                    {
                        // @> is the array containment test: the array column must contain the
                        // bound value.
                        strBuilder.Append(" @> (ARRAY[" + parameterName + "]) ");
                    }
                    else
                    {
                        // Any other operator that passed the check, for example >=, is written as
                        // given between column and parameter.
                        strBuilder.Append(value + " " + parameterName);
                    }
                }
                strBuilder.Append(" AND ");
            }

            whereClauseString = strBuilder.ToString();

            if (String.IsNullOrEmpty(whereClauseString) == false)
            {
                // Removes the trailing " AND ", which is five characters, left by the last
                // condition.
                whereClauseString = whereClauseString.Remove(whereClauseString.Length - 5);
            }

            if (ManipulateWhereClause != null)
            {
                // The optional callback gets the finished clause and its result replaces it, so it
                // can wrap or extend the conditions.
                whereClauseString = ManipulateWhereClause(whereClauseString);
            }
        }
        #endregion
        #endregion
    }
}
