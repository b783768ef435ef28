/*
 * A port record keyed by port_id, with a code, a description and an enabled flag; company_id and
 * the audit fields come from SelmelinBaseEntity.
 */
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Helpers;
using Newtonsoft.Json;
using SELMELIN.Utilities.Reporting;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class Port : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int port_id { get; set; }
        public string port_code { get; set; }
        public string port_description { get; set; }
        public bool enabled { get; set; }

        public Port()
        {
        }
    }

}
