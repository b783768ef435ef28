/*
 * Reads every batch user row not yet normalized, builds a username and random password for each,
 * and resolves its role and store codes to ids within the row's company. Each row is then saved.
 * Rows that pass every check are marked normalized. Rows that fail get a comment listing each
 * failed check and stay unnormalized, so a later call selects them again. A single connection is
 * shared by all queries and updates, and any exception ends the run with a false result.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Generators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public class BatchUserManager
    {
        /// <summary>
        /// Normalizes the values of batch users
        /// </summary>
        /// <returns></returns>
        public bool NormalizeBatchUsers()
        {
            try
            {
                // Selects rows whose normalized column equals the string form of false; the same
                // paging fields are reused for the role and store lookups below.
                var qE = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                         new FilterNode{ key = "normalized", mark = "equals", value = false.ToString() }                       
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // The using block disposes the connection after the loop, whether it finishes or
                // throws.
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<BatchUserCreation> batch_users = sql.Select<BatchUserCreation>(qE.GetExtender<BatchUserCreation>(dbType.PGSQL));
                    foreach (BatchUserCreation batch_user in batch_users)
		            {
                        //Normalize the data
                        var lastname_no_accents = TransformToLatin.getLatinWord(batch_user.lastname.ToLower());
                        // This is empty exactly when the transliterated lastname is empty, so the
                        // two lastname messages below are always added together.
                        var first1st = lastname_no_accents.Count() > 0 ? lastname_no_accents[0].ToString().ToLower() : "";
                        // Only the first character of the name is lowercased and transliterated,
                        // and it is empty only when the name itself is empty.
                        var name1st = batch_user.name.Count() > 0 ? TransformToLatin.getLatinWord(batch_user.name[0].ToString().ToLower()) : "";
                
                        // For example, if the lastname becomes "perez" and the name starts with
                        // "A", the username is "pereza".
                        var username = lastname_no_accents + name1st;
                        // A fixed "@@" suffix is appended to every generated password.
                        var password = RandomPasswordGenerator.GenerateRandomPassword() + "@@";

                        // Zero means not found, because the checks below require both ids to be
                        // above zero.
                        int role_id = 0, store_id = 0;

                        // Finds the role whose code matches the row's lowercased role code within
                        // the row's company.
                        PagingExtender cE = new PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<FilterNode>
                            {
                                new FilterNode{ key = "company_id", mark = "equals", value = batch_user.company_id.ToString() },
                                new FilterNode{ key = "code", mark = "equals", value = batch_user.role_code.ToLower()},
                            },
                            sort = new List<SortNode>(),
                            quickFilter = new List<FilterNode>()
                        };

                        // Finds the store whose code matches the row's lowercased store code
                        // within the same company.
                        PagingExtender sE = new PagingExtender
                        {
                            totalPages = 1,
                            totalRows = 1,
                            pageIndex = 0,
                            pageSize = 10,
                            filter = new List<FilterNode>
                            {
                                new FilterNode{ key = "company_id", mark = "equals", value = batch_user.company_id.ToString() },
                                new FilterNode{ key = "store_code", mark = "equals", value = batch_user.store_code.ToLower()},
                            },
                            sort = new List<SortNode>(),
                            quickFilter = new List<FilterNode>()
                        };
                        List<CompanyRole> companyRoles = sql.Select<CompanyRole>(cE.GetExtender<CompanyRole>(dbType.PGSQL));
                        if (companyRoles.Count > 0)
                        {
                            // If several roles match, the first one returned is used.
                            role_id = companyRoles.First().role_id;
                        }
                        List<CompanyStore> companyStores = sql.Select<CompanyStore>(sE.GetExtender<CompanyStore>(dbType.PGSQL));
                        if (companyStores.Count > 0)
                        {
                            // If several stores match, the first one returned is used.
                            store_id = companyStores.First().store_id;
                        }

                        // Lowercasing never empties a non-empty code, so this matches the employee
                        // code check in the else branch.
                        if (lastname_no_accents != "" && first1st != "" && name1st != "" && batch_user.employee_code.ToLower() != "" &&
                            role_id>0 && store_id>0)
                        {
                            batch_user.username = username;
                            batch_user.password = password;
                            // The username is passed to the encryption together with the password,
                            // so it must already be computed at this point.
                            batch_user.password_encrypted = EncFunctions.encrypt(password, username);
                            batch_user.role_id = role_id;
                            batch_user.store_id = store_id;
                            batch_user.result_comment = "Normalized";
                            // Setting this flag keeps the row out of the initial query on later
                            // runs.
                            batch_user.normalized = true;
                            sql.Update<BatchUserCreation>(batch_user);
                        }
                        else
                        {
                            // The comment is cleared first so that messages from an earlier run do
                            // not pile up. For example, a row missing both ids gets "Invalid role
                            // code for that company- Invalid store code for that company ".
                            batch_user.result_comment = "";
                            if (lastname_no_accents == "")
                            {
                                batch_user.result_comment += "Lastname characters mismatch- ";
                            }
                            if (first1st=="")
                            {
                                batch_user.result_comment += "Lastname first character mismatch- ";
                            }
                            if (name1st=="")
                            {
                                batch_user.result_comment += "Name first character mismatch- ";
                            }
                            if (batch_user.employee_code=="")
                            {
                                batch_user.result_comment += "Employee code missing- ";
                            }
                            if (role_id<1)
                            {
                                batch_user.result_comment += "Invalid role code for that company- ";
                            }
                            if (store_id < 1)
                            {
                                batch_user.result_comment += "Invalid store code for that company ";
                            }
                            // The normalized flag stays false, so the next call picks this row up
                            // again.
                            sql.Update<BatchUserCreation>(batch_user); //Let it save the result_comment, too
                        }
                    }
                }

                // The method returns true even when some rows failed validation, because those
                // failures are recorded only in their comments.
                return true;
            }
            catch(Exception e)
            {
                string x = e.Message;
                // Any exception, whether from a query, an update or null data, is reported only as
                // false.
                return false;
            }
        }
    }
}
