/*
 * Saves a sales condition's item selections to PostgreSQL and closes a SPIF header. Three private
 * methods each read the condition's basicSalesSelections. Each one splits them by type code into
 * an include list (the positive type) and an exclude list (the matching negative type). It then
 * calls spif_update_basicSales_selections once per type over one connection and command: types
 * 1–4, 5–8 and 9–12 respectively. A method reports true only when every call returns 0, and any
 * exception is logged through ErrorHandler and becomes false. CloseSPIF marks a header closed and
 * saves it through a separate SQLExecute helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using Npgsql;
using C1.C1Excel;
using System.Configuration;
using BTInfra.Data;


namespace SELMELIN.Data
{
    public partial class SPIFundsManager
    {   
        //L2
        private bool UpdateConditionMainItemsDetails(SPIFCondition condition)
        {
            // Starts true and is ANDed with each call's result, so a single nonzero return makes
            // the whole method return false.
            bool allsucceeded = true;

            try
            {
                // Maps each item type to its (include, exclude) pair of comma-joined codes; the
                // loop below makes one database call per entry.
                Dictionary<int, Tuple<string, string>> itemslist = new Dictionary<int, Tuple<string, string>>();

                // Item1 gets the codes of type 1 and Item2 the codes of type -1, with duplicates
                // dropped. For codes "A", "B", "A" of type 1 and none of type -1, the pair is
                // ("A,B", ""). Types 2 to 4 repeat the pattern.
                itemslist.Add(1, new Tuple<string, string>(
                                    string.Join(",", condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 1).Select(x => x.code).ToList().Distinct().ToArray()),
                                    string.Join(",", condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -1).Select(x => x.code).ToList().Distinct().ToArray())));

                itemslist.Add(2, new Tuple<string, string>(
                                    string.Join(",", condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 2).Select(x => x.code).ToList().Distinct().ToArray()),
                                    string.Join(",", condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -2).Select(x => x.code).ToList().Distinct().ToArray())));

                itemslist.Add(3, new Tuple<string, string>(
                                    string.Join(",", condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 3).Select(x => x.code).ToList().Distinct().ToArray()),
                                    string.Join(",", condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -3).Select(x => x.code).ToList().Distinct().ToArray())));

                itemslist.Add(4, new Tuple<string, string>(
                                    string.Join(",", condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 4).Select(x => x.code).ToList().Distinct().ToArray()),
                                    string.Join(",", condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -4).Select(x => x.code).ToList().Distinct().ToArray())));

                // The connection string comes from configuration under PgSqlServices; if that
                // entry is absent, ToString throws and the catch returns false.
                using (NpgsqlConnection DBData = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString()))
                {
                    DBData.Open();

                    // The command and its parameters are built once. The spif, condition and user
                    // values stay fixed, while the type and selection values are overwritten on
                    // each pass of the loop.
                    using (NpgsqlCommand NDBData = new NpgsqlCommand("select * from spif_update_basicSales_selections(@spifID , @condID , @itemType , @inclSelections , @exclSelections , @personID )", DBData) { CommandType = CommandType.Text })
                    {
                        NDBData.Parameters.Add("@spifID", NpgsqlTypes.NpgsqlDbType.Integer).Value = condition.spif_id;
                        NDBData.Parameters.Add("@condID", NpgsqlTypes.NpgsqlDbType.Integer).Value = condition.spif_condition_id;
                        // Left without a value here because the loop sets it for each entry.
                        NDBData.Parameters.Add("@itemType", NpgsqlTypes.NpgsqlDbType.Integer);
                        NDBData.Parameters.Add("@inclSelections", NpgsqlTypes.NpgsqlDbType.Varchar);
                        NDBData.Parameters.Add("@exclSelections", NpgsqlTypes.NpgsqlDbType.Varchar);
                        NDBData.Parameters.Add("@personID", NpgsqlTypes.NpgsqlDbType.Integer).Value = condition.last_user;

                        // Every entry is sent even after an earlier one failed, because the result
                        // is combined with &= rather than a short-circuit operator.
                        foreach (KeyValuePair<int, Tuple<string, string>> item in itemslist)
                        {
                            NDBData.Parameters["@itemType"].Value = item.Key;
                            NDBData.Parameters["@inclSelections"].Value = item.Value.Item1;
                            NDBData.Parameters["@exclSelections"].Value = item.Value.Item2;

                            // The function's scalar result is unboxed as int, and 0 counts as
                            // success. A null or non-integer result throws, and the catch turns
                            // that into false, possibly after earlier types were already written.
                            allsucceeded &= (int)NDBData.ExecuteScalar() == 0 ? true : false;
                        }
                    }
                }

                return allsucceeded;
            }
            catch (Exception ex)
            {
                // Logs only the message and the condition id, then reports failure instead of
                // rethrowing.
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:UpdateConditionMainItemsDetails", "ConditionID: " + condition.spif_condition_id.ToString());
                return false;
            }
        }

        //L2
        private bool UpdateConditionExcludeItemsDetails(SPIFCondition condition)
        {
            // Same all-or-nothing flag as the main-items method, but for types 5 to 8.
            bool allsucceeded = true;

            try
            {
                // Holds the same (include, exclude) structure, keyed 5 to 8.
                Dictionary<int, Tuple<string, string>> itemslist = new Dictionary<int, Tuple<string, string>>();

                // These codes are joined with Aggregate seeded by an empty string, so every code
                // gets a leading comma. Codes "A", "B" give ",A,B", and no codes give "". This
                // differs from the string.Join form used for types 1 to 4. Types 6 to 8 use the
                // same form.
                itemslist.Add(5, new Tuple<string, string>(
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 5).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y),
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -5).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y)));

                itemslist.Add(6, new Tuple<string, string>(
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 6).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y),
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -6).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y)));

                itemslist.Add(7, new Tuple<string, string>(
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 7).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y),
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -7).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y)));

                itemslist.Add(8, new Tuple<string, string>(
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 8).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y),
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -8).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y)));

                // Opens its own connection, so this method does not depend on the main-items
                // method having run first.
                using (NpgsqlConnection DBData = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString()))
                {
                    DBData.Open();

                    // Same function and parameter set as the main-items method; only the type keys
                    // and the code-list format differ.
                    using (NpgsqlCommand NDBData = new NpgsqlCommand("select * from spif_update_basicSales_selections(@spifID , @condID , @itemType , @inclSelections , @exclSelections , @personID )", DBData) { CommandType = CommandType.Text })
                    {
                        NDBData.Parameters.Add("@spifID", NpgsqlTypes.NpgsqlDbType.Integer).Value = condition.spif_id;
                        NDBData.Parameters.Add("@condID", NpgsqlTypes.NpgsqlDbType.Integer).Value = condition.spif_condition_id;
                        NDBData.Parameters.Add("@itemType", NpgsqlTypes.NpgsqlDbType.Integer);
                        NDBData.Parameters.Add("@inclSelections", NpgsqlTypes.NpgsqlDbType.Varchar);
                        NDBData.Parameters.Add("@exclSelections", NpgsqlTypes.NpgsqlDbType.Varchar);
                        NDBData.Parameters.Add("@personID", NpgsqlTypes.NpgsqlDbType.Integer).Value = condition.last_user;

                        foreach (KeyValuePair<int, Tuple<string, string>> item in itemslist)
                        {
                            NDBData.Parameters["@itemType"].Value = item.Key;
                            NDBData.Parameters["@inclSelections"].Value = item.Value.Item1;
                            NDBData.Parameters["@exclSelections"].Value = item.Value.Item2;

                            // Each type is still attempted after a failure, and a non-int result
                            // throws into the catch below.
                            allsucceeded &= (int)NDBData.ExecuteScalar() == 0 ? true : false;
                        }
                    }

                    // Returned inside the using block; the command and connection are still
                    // disposed on the way out.
                    return allsucceeded;
                }
            }
            catch (Exception ex)
            {
                // Logs with the method name and condition id, then returns false to the caller.
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:UpdateConditionExcludeItemsDetails", "ConditionID: " + condition.spif_condition_id.ToString());
                return false;
            }
        }

        //L2
        private bool UpdateConditionBundleItemDetails(SPIFCondition condition)
        {
            // Same all-or-nothing flag, covering the four bundle types 9 to 12.
            bool allsucceeded = true;

            try
            {
                // Holds the (include, exclude) pairs keyed 9 to 12.
                Dictionary<int, Tuple<string, string>> itemslist = new Dictionary<int, Tuple<string, string>>();

                // Uses the same comma-prefixed Aggregate join: type 9 codes "X", "Y" give ",X,Y",
                // and type -9 with none gives "". Types 10 to 12 follow.
                itemslist.Add(9, new Tuple<string, string>(
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 9).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y),
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -9).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y)));

                itemslist.Add(10, new Tuple<string, string>(
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 10).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y),
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -10).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y)));

                itemslist.Add(11, new Tuple<string, string>(
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 11).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y),
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -11).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y)));

                itemslist.Add(12, new Tuple<string, string>(
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == 12).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y),
                                    condition.SalesCriteriaParams.basicSalesSelections.Where(x => x.type == -12).Select(x => x.code).ToList().Distinct().Aggregate("", (x, y) => x + "," + y)));

                // A separate connection from the other two selection methods, built from the same
                // PgSqlServices entry.
                using (NpgsqlConnection DBData = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString()))
                {
                    DBData.Open();

                    // Same function call; item type values 9 to 12 select the bundle rows.
                    using (NpgsqlCommand NDBData = new NpgsqlCommand("select * from spif_update_basicSales_selections(@spifID , @condID , @itemType , @inclSelections , @exclSelections , @personID )", DBData) { CommandType = CommandType.Text })
                    {
                        NDBData.Parameters.Add("@spifID", NpgsqlTypes.NpgsqlDbType.Integer).Value = condition.spif_id;
                        NDBData.Parameters.Add("@condID", NpgsqlTypes.NpgsqlDbType.Integer).Value = condition.spif_condition_id;
                        NDBData.Parameters.Add("@itemType", NpgsqlTypes.NpgsqlDbType.Integer);
                        NDBData.Parameters.Add("@inclSelections", NpgsqlTypes.NpgsqlDbType.Varchar);
                        NDBData.Parameters.Add("@exclSelections", NpgsqlTypes.NpgsqlDbType.Varchar);
                        NDBData.Parameters.Add("@personID", NpgsqlTypes.NpgsqlDbType.Integer).Value = condition.last_user;

                        // Sends all four bundle entries on the one command, reassigning only type
                        // and selections each pass.
                        foreach (KeyValuePair<int, Tuple<string, string>> item in itemslist)
                        {
                            NDBData.Parameters["@itemType"].Value = item.Key;
                            NDBData.Parameters["@inclSelections"].Value = item.Value.Item1;
                            NDBData.Parameters["@exclSelections"].Value = item.Value.Item2;

                            // Zero means success; any other integer clears the flag but does not
                            // stop the remaining calls.
                            allsucceeded &= (int)NDBData.ExecuteScalar() == 0 ? true : false;
                        }
                    }

                    // Returned from within the using blocks, after both are disposed.
                    return allsucceeded;
                }
            }
            catch (Exception ex)
            {
                // Logs with the method name and condition id and reports failure.
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:UpdateConditionBundleItemDetails", "ConditionID: " + condition.spif_condition_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns true when the helper's Update gives a non-null result, and false when it gives
        /// null or anything throws.
        /// </summary>
        public bool CloseSPIF(SPIFHeader spif)
        {
            try
            {
                // Status and timestamp are written to the caller's object before the save, so they
                // stay changed even when false is returned.
                spif.status = (int)Enums.SPIFStatusDescr.Closed;
                // Uses local time rather than UTC.
                spif.last_update = DateTime.Now;

                // This save goes through Binarytree.Data.SQLExecute with connection info from
                // ConnectionHelpers, not the PgSqlServices string used by the selection methods.
                using (Binarytree.Data.SQLExecute mbinarydata = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    if (mbinarydata.Update<SPIFHeader>(spif) != null)
                        return true;
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Logs the message with the spif id and returns false instead of rethrowing.
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:CloseSPIF", "SpifID: " + spif.spif_id.ToString());
                return false;
            }
        }
    }
}
