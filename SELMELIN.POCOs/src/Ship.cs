/*
 * A ship record keyed by ship_id, with a code, a description and an enabled flag; company_id and
 * the audit fields come from SelmelinBaseEntity, and ShipMap maps the class to company_ships.
 */
using SELMELIN.Utilities.Reporting;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Helpers;
using Newtonsoft.Json;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Information regarding a Ship
    /// </summary>
    public class Ship : SelmelinBaseEntity
    {
        [PrimaryKey]
        public int ship_id { get; set; }
        public string ship_code { get; set; }
        public string ship_description { get; set; }
        public bool enabled { get; set; }

        public Ship()
        {

        }
    }
}
