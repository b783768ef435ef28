/*
 * Builds an embed URL for a report chosen by role, from a JSON configuration read once in the
 * constructor, and looks up a mapped username through a repository. GetReportUrlByRole reads only
 * the deserialized conf object. It can be used only after the constructor has read and parsed the
 * file. Each lookup takes the first entry that matches in its list.
 */
using System.Collections.Generic;
using RestSharp;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using SELMELIN.Data.Repositories.Classes;

namespace SELMELIN.Data
{
    public class TargitReportService
    {
        public TargitReportConfiguration conf;
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private TargitReportRepository dbRepo { get; set; }

        /// <summary>
        /// The configuration file is read synchronously and parsed straight away. A missing file or
        /// malformed JSON surfaces here as an exception from File.ReadAllText or JsonConvert.
        /// "record_id" is the key column handed to the repository.
        /// </summary>
        public TargitReportService(string confFilePath, string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            dbRepo = new TargitReportRepository(dbconnstr, dbprovider, "record_id");

            string json = File.ReadAllText(confFilePath);
            conf = JsonConvert.DeserializeObject<TargitReportConfiguration>(json);
        }

        /// <summary>
        /// When no role assignment matches roleCode, the report code stays "default". The URL is
        /// joined without adding a separator after touchserver_url, so that value must already end
        /// the way "embed.aspx" needs.
        /// </summary>
        public string GetReportUrlByRole(string roleCode, string targitAuthKey)
        {
            string report_code = "default";
            var roleMatch = conf.report_per_role.Where(r => r.role_code == roleCode).FirstOrDefault();
            if (roleMatch != null)
            {
                report_code = roleMatch.report_code;
            }

            var reportData = conf.targit_reports.Where(r => r.report_code == report_code).FirstOrDefault();

            return conf.touchserver_url + "embed.aspx?uid=" + targitAuthKey + "#vfs://" + reportData.report_url + "?" + reportData.criteria;
        }

        public string GetTargitUsernaneBySelmelinUsername(string username)
        {
            return dbRepo.GetTargitUsernameByUsername(username);
        }

    }

    /// <summary>
    /// Json.NET fills these properties from JSON keys of the same names.
    /// </summary>
    public class TargitReportConfiguration{

        public string test_username { get; set; }
        public string key { get; set; }
        public string touchserver_url { get; set; } 
        public string touchserver_url_auth { get; set; } 

        public List<TargitReport> targit_reports { get; set; }
        public List<TargitReportAssignment> report_per_role { get; set; }


        public TargitReportConfiguration(){}

    }

    public class TargitReport : BTInfra.Data.IObjectWithState
    {
        /// <summary>
        /// report_code is the key that GetReportUrlByRole matches against the code taken from
        /// report_per_role.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public string report_code { get; set; }
        public string report_url { get; set; } 
        public string criteria { get; set; } 
        public BTInfra.Data.State State { get; set; } 
    }

    public class TargitReportAssignment
    {
        public string role_code { get; set; } 
        public string report_code { get; set; } 
    }
}
