/*
 * Reads each person's saved view settings from person_last_viewstate, keyed by group code and
 * attribute code and always limited to SessionInfo's person. String arguments go into the SQL
 * through TextLiteral. Failures are logged and become null or empty-string results instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace SELMELIN.Data
{
    public static class ViewStateRepo
    {
        public static List<ViewState> getAttrListByGroup(string groupcode)
        {
            string sql = "";
            try
            {
                sql = @" select groupcode,attr_code,attr_value from person_last_viewstate where person_id = "
                    + SessionInfo.person_id + " and groupcode = " + TextLiteral(groupcode) + " ";
                return DataManager.SQLExecute.QueryList<ViewState>(sql).ToList();
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex, sql);
                // Null means an error; a group with no rows gives an empty list.
                return null;
            }
        }
        public static string getAttrByKey(string key, string groupcode)
        {
            try
            {
                ViewState st = DataManager.SQLExecute.QuerySingle<ViewState>(@" select groupcode,attr_code,attr_value from person_last_viewstate where person_id = "
                    + SessionInfo.person_id + " and attr_code = " + TextLiteral(key) + "  and groupcode = " + TextLiteral(groupcode) + " ");
                string ret = "";
                // A missing row gives "", but a row whose attr_value is null returns null.
                if (st != null)
                {
                    ret = st.attr_value;
                }
                return ret;
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex, "");
                return "";
            }
        }
        /// <summary>
        /// Builds a PostgreSQL escape-string literal by dropping single quotes and doubling
        /// backslashes, so a'b\c becomes E'ab\\c'. A null value throws, and the caller's catch
        /// turns that into its error result.
        /// </summary>
        private static string TextLiteral(string value)
        {
            return "E'" + value.Replace("'", "").Replace("\\", "\\\\") + "'";
        }
        /// <summary>
        /// Copies the session's company and person ids onto the given object; returns false when
        /// that works and true only if it throws.
        /// </summary>
        public static bool setAttr(SELMELIN.POCOs.PersonLastViewstate PersonState)
        {
            try
            {
                PersonState.company_id = SessionInfo.company_id;
                PersonState.person_id = SessionInfo.person_id;
                return false;
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex, "");
                return true;
            }
        }
    }
    /// <summary>
    /// Property names match the selected columns, so query rows map straight onto it.
    /// </summary>
    public class ViewState
    {
        public string groupcode { get; set; }
        public string attr_code { get; set; }
        public string attr_value { get; set; }
    }
}
