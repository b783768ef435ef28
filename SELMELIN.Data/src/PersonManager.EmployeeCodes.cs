using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Dapper;
using Npgsql;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {
        /// <summary>
        /// Returns the people of a company whose employee codes are in the list. With excludeOut,
        /// people with no active person_permissions row in the company (out of it) are left out.
        /// </summary>
        public List<Person> GetPersonsByEmployeeCodes(List<string> employeeCodes, int companyID, bool excludeOut = false)
        {
            try
            {
                string sql = @"SELECT p.* FROM person p
                                WHERE p.employee_code = ANY(@codes)
                                AND EXISTS (SELECT 1 FROM person_permissions pp
                                            WHERE pp.person_id = p.person_id AND pp.company_id = @companyID" + (excludeOut ? " AND pp.active = true" : "") + ");";
                using (NpgsqlConnection conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
                {
                    return conn.Query<Person>(sql, new { codes = employeeCodes.ToArray(), companyID }).ToList();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PersonManager:GetPersonsByEmployeeCodes", "companyID: " + companyID);
                return null;
            }
        }
    }
}
