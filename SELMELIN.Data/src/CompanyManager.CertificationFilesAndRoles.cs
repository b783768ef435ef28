/*
 * Stores and versions uploaded certification files and custom certification files, keeps the
 * attachment rows that link custom files to a company's certifications, and reads company roles,
 * teams, stores and role relationships for lists and dropdowns. File bytes arrive as a
 * MemoryStream and go straight into the row through the entity context db. Replacing a file first
 * copies the current row into a history table, then overwrites that same row with a higher version
 * and a new urlcode, so callers must use the returned urlcode afterwards. Files and attachments
 * are always looked up by an id or certification together with a urlcode. The file methods let
 * exceptions propagate, while the attachment, role and lookup methods catch them, log through
 * ErrorHandler.ErrorLog and return null or false, so their callers must check for that.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Microsoft.AspNet.Identity;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        #region MyCompanyCertificationFile

        /// <summary>
        /// Replaces the content of the certification file row that matches both prevfileID and
        /// prevUrlCode, keeping the old content as a history row. If no row matches, prev_file is
        /// null and the first property read throws, and this method has no catch to absorb it.
        /// </summary>
        public company_certification_file updateCertificationFile(MemoryStream memstr, string filename, int prevfileID, string prevUrlCode, LoginInfo loginUser)
        {
            var prev_file = db.company_certification_file.Where(f => f.file_id == prevfileID && f.urlcode == prevUrlCode).FirstOrDefault();

            // The snapshot must be taken before any field of prev_file is overwritten below,
            // because both read from the same tracked object; swapping the order would store the
            // new content as history. last_update and last_time are not copied into the history
            // row.
            company_certification_file_history history = new company_certification_file_history();
            history.file_id = prev_file.file_id;
            history.version = prev_file.version;
            history.active = prev_file.active;
            history.create_user = prev_file.create_user;
            history.last_user = prev_file.last_user;
            history.filename = prev_file.filename;
            history.extension = prev_file.extension;
            history.urlcode = prev_file.urlcode;
            history.filedata = prev_file.filedata;
            history.create_date = prev_file.create_date;
            history.create_time = prev_file.create_time;
            // Add only stages the history insert; it is written together with the changes to
            // prev_file by the single SaveChanges further down.
            db.company_certification_file_history.Add(history);

            //here we update the previous one
            prev_file.last_user = loginUser.username;
            prev_file.filename = System.IO.Path.GetFileName(filename);
            // GetExtension returns the extension with its leading dot, e.g. ".pdf"; TrimStart
            // strips the dot to give "pdf". A filename with no extension yields an empty string.
            prev_file.extension = System.IO.Path.GetExtension(filename).TrimStart('.');
            // The old urlcode survives only in the history row, so any link built from it no
            // longer finds the current file through getCertificationFile.
            prev_file.urlcode = GenerateUrlFriendlyGuid();
            // A row at version 3 becomes version 4, while the history row written above keeps
            // version 3.
            prev_file.version = prev_file.version + 1;
            // MemoryStream.ToArray copies the whole buffer regardless of the stream's Position, so
            // a stream that was just written and not rewound still yields all its bytes.
            prev_file.filedata = memstr.ToArray();

            // The creation stamp is reset to the moment of this upload; the earlier creation date
            // and time remain only in the history row. create_user is left as it was.
            prev_file.create_date = DateTime.Now;
            prev_file.create_time = DateTime.Now.TimeOfDay;
            prev_file.last_update = DateTime.Now;
            prev_file.last_time = DateTime.Now.TimeOfDay;
            db.SaveChanges();

            // The returned object is the tracked row itself, carrying the new version and urlcode
            // the caller needs for later lookups.
            return prev_file;
        }

        /// <summary>
        /// Creates version 1 of a certification file; the same extension rule applies, so a
        /// filename without an extension gets an empty extension.
        /// </summary>
        public company_certification_file addCertificationFile(MemoryStream memstr, string filename, LoginInfo loginUser)
        {
            var theFile = new company_certification_file();
            theFile.active = true;
            theFile.create_user = loginUser.username;
            theFile.last_user = loginUser.username;
            theFile.filename = System.IO.Path.GetFileName(filename);
            theFile.extension = System.IO.Path.GetExtension(filename).TrimStart('.');
            // A fresh random code is generated for each new file, so two uploads of the same
            // content still get different urlcodes.
            theFile.urlcode = GenerateUrlFriendlyGuid();
            // Numbering starts at 1; each later replacement through updateCertificationFile adds
            // one.
            theFile.version = 1;
            theFile.filedata = memstr.ToArray();

            theFile.create_date = DateTime.Now;
            theFile.create_time = DateTime.Now.TimeOfDay;
            theFile.last_update = DateTime.Now;
            theFile.last_time = DateTime.Now.TimeOfDay;

            // Nothing is written until SaveChanges; any error from it propagates to the caller
            // because this method has no catch.
            db.company_certification_file.Add(theFile);
            db.SaveChanges();

            return theFile;
        }

        /// <summary>
        /// Both the id and the urlcode must match. The single &amp; on two booleans evaluates both
        /// sides and gives the same result as &amp;&amp; here. Returns null when nothing matches.
        /// </summary>
        public company_certification_file getCertificationFile(int file_id, string urlcode)
        {
            return db.company_certification_file.Where(f => f.file_id == file_id & f.urlcode == urlcode).FirstOrDefault();
        }

        /// <summary>
        /// Creates an attachment row linking an already stored custom certification file to a
        /// certification. The row takes its own copy of the file's name, extension, urlcode and
        /// version, so it has to be updated again whenever that file is replaced.
        /// </summary>
        public company_custom_certification_attachment addCustomCertificationAttachment(int certificationID, company_custom_certification_file upFile, LoginInfo loginUser)
        {
            try
            {
                company_custom_certification_attachment a = new company_custom_certification_attachment();
                a.active = true;

                a.certification_id = certificationID;
                // The company comes from the logged-in user rather than from a parameter, which is
                // what the other attachment methods here filter on.
                a.company_id = loginUser.company;
                a.file_id = upFile.file_id;
                a.create_user = loginUser.username;
                a.last_user = loginUser.username;
                a.filename = upFile.filename;
                a.extension = upFile.extension;
                a.urlcode = upFile.urlcode;
                a.version = upFile.version;

                a.create_date = DateTime.Now;
                a.create_time = DateTime.Now.TimeOfDay;
                a.last_update = DateTime.Now;
                a.last_time = DateTime.Now.TimeOfDay;


                db.company_custom_certification_attachment.Add(a);
                db.SaveChanges();

                return a; ;
            }
            catch (Exception x)
            {

                // Any failure, including a failing SaveChanges, is logged and reported to the
                // caller as null rather than thrown.
                ErrorHandler.ErrorLog(x.Message, "Data:companyManager:addCustomCertificationAttachment", "");
                return null;
            }
        }
        /// <summary>
        /// Finds the user's attachment for this certification by its current urlcode and repoints
        /// it at upFile. The match does not check active, so an inactive attachment is found as
        /// well and is reactivated on the next line. If nothing matches, f is null, the first
        /// assignment throws, and the catch below logs it and returns null.
        /// </summary>
        public company_custom_certification_attachment updateCustomCertificationAttachment(int certificationID, company_custom_certification_file upFile, string urlcode, LoginInfo loginUser)
        {
            try
            {
                var f = db.company_custom_certification_attachment.Where(cca => cca.company_id == loginUser.company && cca.certification_id == certificationID && cca.urlcode == urlcode).FirstOrDefault();

                f.active = true;

                f.certification_id = certificationID;
                f.company_id = loginUser.company;
                f.file_id = upFile.file_id;
                f.last_user = loginUser.username;
                f.filename = upFile.filename;
                f.extension = upFile.extension;
                // After this the attachment is found by upFile.urlcode; the urlcode passed in no
                // longer matches it.
                f.urlcode = upFile.urlcode;
                f.version = upFile.version;

                // Only the last-change stamps move; create_user and the creation date and time
                // stay as they were first written.
                f.last_update = DateTime.Now;
                f.last_time = DateTime.Now.TimeOfDay;

                db.SaveChanges();

                return f; ;
            }
            catch (Exception x)
            {

                ErrorHandler.ErrorLog(x.Message, "Data:companyManager:updateCustomCertificationAttachment", "");
                return null;
            }
        }
        public List<company_custom_certification_attachment> getMyCompanyCustomCertificationAttachments(LoginInfo loginUser)
        {
            try
            {

                // Scopes the query to the logged-in user's company. The called overload has its
                // own catch, so failures there are logged there and come back as null.
                return getCompanyCustomCertificationAttachments(loginUser.company);
            }
            catch (Exception x)
            {

                ErrorHandler.ErrorLog(x.Message, "Data:companyManager:getMyCompanyCustomCertificationAttachments", loginUser.company.ToString());
                return null;
            }

        }

        public List<company_custom_certification_attachment> getCompanyCustomCertificationAttachments(int companyID)
        {
            try
            {
                // Only active rows are returned; a company with none gets an empty list, not null.
                return db.company_custom_certification_attachment.Where(a => a.company_id == companyID && a.active == true).ToList();


            }
            catch (Exception x)
            {

                ErrorHandler.ErrorLog(x.Message, "Data:companyManager:getMyCompanyCustomCertificationAttachments", companyID.ToString());
                return null;
            }

        }

        public company_custom_certification_attachment getCustomCertificationAttachment(int certification_id, string urlcode, LoginInfo loginUser)
        {
            try
            {

                // Filters on company, certification, urlcode and active together; a missing or
                // inactive attachment gives null.
                return db.company_custom_certification_attachment.Where(a => a.company_id == loginUser.company && a.certification_id == certification_id && a.urlcode == urlcode && a.active == true).FirstOrDefault();
            }
            catch (Exception x)
            {

                ErrorHandler.ErrorLog(x.Message, "Data:companyManager:getCustomCertificationAttachment", urlcode);
                return null;
            }

        }
        public bool deleteCustomCertificationAttachment(int certification_id, string urlcode, LoginInfo loginUser)
        {
            try
            {

                // Uses the same four-part match as getCustomCertificationAttachment, so an
                // inactive attachment cannot be deleted through this method.
                company_custom_certification_attachment records = db.company_custom_certification_attachment.Where(a => a.company_id == loginUser.company && a.certification_id == certification_id && a.urlcode == urlcode && a.active == true).FirstOrDefault();
                // Remove deletes the row physically instead of clearing active. The method returns
                // true only when the row was found and the delete saved; any exception along the
                // way is logged and reported as false.
                db.company_custom_certification_attachment.Remove(records);
                db.SaveChanges();
                return true;
            }
            catch (Exception x)
            {

                ErrorHandler.ErrorLog(x.Message, "Data:companyManager:deleteCustomCertificationAttachment", urlcode);
                return false;
            }

        }


        /// <summary>
        /// Same replace-with-history sequence as updateCertificationFile, applied to the custom
        /// file table and its own history table. The history snapshot must come before the
        /// overwrite, and a missing match throws uncaught.
        /// </summary>
        public company_custom_certification_file updateCustomCertificationFile(MemoryStream memstr, string filename, int prevfileID, string prevUrlCode, LoginInfo loginUser)
        {
            var prev_file = db.company_custom_certification_file.Where(f => f.file_id == prevfileID && f.urlcode == prevUrlCode).FirstOrDefault();

            company_custom_certification_file_history history = new company_custom_certification_file_history();
            history.file_id = prev_file.file_id;
            history.version = prev_file.version;
            history.active = prev_file.active;
            history.create_user = prev_file.create_user;
            history.last_user = prev_file.last_user;
            history.filename = prev_file.filename;
            history.extension = prev_file.extension;
            history.urlcode = prev_file.urlcode;
            history.filedata = prev_file.filedata;
            history.create_date = prev_file.create_date;
            history.create_time = prev_file.create_time;
            db.company_custom_certification_file_history.Add(history);

            //here we update the previous one
            prev_file.last_user = loginUser.username;
            prev_file.filename = System.IO.Path.GetFileName(filename);
            prev_file.extension = System.IO.Path.GetExtension(filename).TrimStart('.');
            // The new urlcode replaces the old one on the file row only; an attachment still
            // holding the old value keeps it until updateCustomCertificationAttachment is called
            // with this returned file.
            prev_file.urlcode = GenerateUrlFriendlyGuid();
            prev_file.version = prev_file.version + 1;
            prev_file.filedata = memstr.ToArray();

            prev_file.create_date = DateTime.Now;
            prev_file.create_time = DateTime.Now.TimeOfDay;
            prev_file.last_update = DateTime.Now;
            prev_file.last_time = DateTime.Now.TimeOfDay;
            db.SaveChanges();

            return prev_file;
        }

        /// <summary>
        /// Creates version 1 of a custom certification file with a fresh urlcode; its result is
        /// what addCustomCertificationAttachment expects as upFile.
        /// </summary>
        public company_custom_certification_file addCustomCertificationFile(MemoryStream memstr, string filename, LoginInfo loginUser)
        {
            var theFile = new company_custom_certification_file();
            theFile.active = true;
            theFile.create_user = loginUser.username;
            theFile.last_user = loginUser.username;
            theFile.filename = System.IO.Path.GetFileName(filename);
            theFile.extension = System.IO.Path.GetExtension(filename).TrimStart('.');
            theFile.urlcode = GenerateUrlFriendlyGuid();
            theFile.version = 1;
            theFile.filedata = memstr.ToArray();

            theFile.create_date = DateTime.Now;
            theFile.create_time = DateTime.Now.TimeOfDay;
            theFile.last_update = DateTime.Now;
            theFile.last_time = DateTime.Now.TimeOfDay;

            db.company_custom_certification_file.Add(theFile);
            db.SaveChanges();

            return theFile;
        }

        /// <summary>
        /// Needs both the id and the urlcode to match and returns null otherwise; no exception
        /// handling.
        /// </summary>
        public company_custom_certification_file getCustomCertificationFile(int file_id, string urlcode)
        {
            return db.company_custom_certification_file.Where(f => f.file_id == file_id & f.urlcode == urlcode).FirstOrDefault();
        }

        private string GenerateUrlFriendlyGuid()
        {
            // A Guid has 16 bytes, which Base64 encodes as 24 characters, the last two of them "="
            // padding. Taking the first 22 drops exactly that padding, and swapping "/" and "+"
            // for "_" and "-" leaves only characters that are safe in a URL path or query.
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("/", "_").Replace("+", "-").Substring(0, 22);
        }

        #endregion

        #region CompanyRoles
        // GetCompanyRoles
        public List<SELMELIN.POCOs.Company.CompanyRole> GetCompanyRoles(LoginInfo loginUser)
        {
            try
            {
                // Delegates with the logged-in user's company; the int overload catches its own
                // errors, logs them and returns null.
                return GetCompanyRoles(loginUser.company);
            }
            catch (Exception x)
            {

                ErrorHandler.ErrorLog(x.Message, "Data:CompanyManager:GetCompanyRoles(LoginInfo loginUser)", loginUser.person_id.ToString());
                return null;
            }

        }
        // GetCompanyRolesGenericList
        public List<SELMELIN.POCOs.Generic_DropdownList> GetCompanyRolesGenericList(int companyID)
        {
            try
            {
                List<SELMELIN.POCOs.Generic_DropdownList> theList = new List<SELMELIN.POCOs.Generic_DropdownList>();
                // The aliases rename the columns to id and description so the rows map onto
                // Generic_ListItemCustom. companyID is an int, so the formatted text is always a
                // plain number.
                string statement = String.Format(@"select role_id as id, description from company_role where company_id = {0} ", companyID);

                List<Generic_ListItemCustom> roles = null;
                // Inside this block the local named db hides the class's entity context field of
                // the same name; the query runs through SQLExecute, not through the entity
                // context.
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    roles = db.Query<Generic_ListItemCustom>(statement);
                }

                // Each row becomes a dropdown item with value taken from id and text from
                // description. No matching rows gives an empty list.
                foreach(var l in roles)
                {
                    SELMELIN.POCOs.Generic_DropdownList g = new SELMELIN.POCOs.Generic_DropdownList();
                    g.text = l.description;
                    g.value = l.id;
                    theList.Add(g);
                }

                // ToList returns a new copy of the list that was just built.
                return theList.ToList();
            }
            catch(Exception x)
            {
                ErrorHandler.ErrorLog(x.Message, "Data:SearchEngine:SearchRemainingUsersInGroupPoi", "");
                return null;
            }
        }

        // GetCompanyTeamsGenericList
        public List<SELMELIN.POCOs.Generic_DropdownList> GetCompanyTeamsGenericList(int companyID)
        {
            try
            {
                List<SELMELIN.POCOs.Generic_DropdownList> theList = new List<SELMELIN.POCOs.Generic_DropdownList>();
                // Same row-to-dropdown mapping as GetCompanyRolesGenericList, but reads
                // company_store_group with store_group_id as the id.
                string statement = String.Format(@"select store_group_id as id, description from company_store_group where company_id = {0} ", companyID);

                List<Generic_ListItemCustom> storeGroups = null;
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    storeGroups = db.Query<Generic_ListItemCustom>(statement);
                }

                foreach (var l in storeGroups)
                {
                    SELMELIN.POCOs.Generic_DropdownList g = new SELMELIN.POCOs.Generic_DropdownList();
                    g.text = l.description;
                    g.value = l.id;
                    theList.Add(g);
                }

                return theList.ToList();
            }
            catch (Exception x)
            {
                ErrorHandler.ErrorLog(x.Message, "Data:SearchEngine:SearchRemainingUsersInGroupPoi", "");
                return null;
            }
        }

        // GetCompanyGroupsGenericList
        public List<SELMELIN.POCOs.Generic_DropdownList> GetCompanyGroupsGenericList(int companyID)
        {
            try
            {
                List<SELMELIN.POCOs.Generic_DropdownList> theList = new List<SELMELIN.POCOs.Generic_DropdownList>();
                // Same mapping again, reading company_stores with store_id as the id.
                string statement = String.Format(@"select store_id as id, description from company_stores where company_id = {0} ", companyID);

                List<Generic_ListItemCustom> stores = null;
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    stores = db.Query<Generic_ListItemCustom>(statement);
                }

                foreach (var l in stores)
                {
                    SELMELIN.POCOs.Generic_DropdownList g = new SELMELIN.POCOs.Generic_DropdownList();
                    g.text = l.description;
                    g.value = l.id;
                    theList.Add(g);
                }

                return theList.ToList();
            }
            catch (Exception x)
            {
                ErrorHandler.ErrorLog(x.Message, "Data:SearchEngine:SearchRemainingUsersInGroupPoi", "");
                return null;
            }
        }

        // GetCompanyRoles
        public List<SELMELIN.POCOs.Company.CompanyRole> GetCompanyRoles(int company_id)
        {
            try
            {
                /// We create an extender for the Paging and Sorting Use
                PagingExtender p = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,

                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            // The filter value is sent as text, so the int company_id is turned
                            // into a string here.
                            key = "company_id",
                            mark = "equals",
                            value = company_id.ToString()
                        }
                    },
                    sort = new List<SortNode>
                    {
                        new SortNode
                        {
                            // Roles sort by power from highest to lowest, then alphabetically by
                            // description among equal powers. For example, power 5 "Admin", power
                            // 5 "Auditor", then power 1 "Clerk".
                            key = "power",
                            order = dbSortDirection.Descending
                        },
                        new SortNode
                        {
                            key = "description",
                            order = dbSortDirection.Ascending
                        }
                    },
                    quickFilter = new List<FilterNode> { }
                };
                List<SELMELIN.POCOs.Company.CompanyRole> theList = new List<SELMELIN.POCOs.Company.CompanyRole>();
                List<SELMELIN.POCOs.Company.CompanyRoleRelatedRole> relatedRoles = null;
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    theList = db.Select<SELMELIN.POCOs.Company.CompanyRole>(p.GetExtender<SELMELIN.POCOs.Company.CompanyRole>(dbType.PostgreSQL));
                    // Every relationship row for the company is read in one query, and the rows
                    // are matched to roles in memory below, so there is one query per call instead
                    // of one per role.
                    relatedRoles = db.Query<SELMELIN.POCOs.Company.CompanyRoleRelatedRole>(" select relationship_id, role_id, company_id, related_role_code, create_user, create_date, last_user, last_update from company_role_related_role where company_id = " + company_id + " ");
                }

                foreach (SELMELIN.POCOs.Company.CompanyRole r in theList)
                {
                    // Gathers the related_role_code values of the rows whose role_id equals this
                    // role's. Rows (3, "MGR") and (3, "AUD") give role 3 the list ["MGR", "AUD"];
                    // a role with no rows gets an empty list.
                    r.relatedRoles = relatedRoles.Where(rr => rr.role_id == r.role_id).Select(rr => rr.related_role_code).ToList();
                }

                return theList;
            }
            catch (Exception x)
            {
                ErrorHandler.ErrorLog(x.Message, "Data:CompanyManager:GetCompanyRoles", "CompanyID: " + company_id);
                return null;
            }

        }

        /// <summary>
        /// Returns the full company_role rows whose code is listed as related, within the company,
        /// to any of the given roles. The join is on code, not on id.
        /// </summary>
        public List<SELMELIN.POCOs.Company.CompanyRole> GetRelatedCompanyRoles(int company_id, List<SELMELIN.POCOs.PersonCompanyRole.PersonCompanyRole> roles)
        {
            try
            {
                List<SELMELIN.POCOs.Company.CompanyRole> theList = new List<SELMELIN.POCOs.Company.CompanyRole>();
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The role ids are joined with ", ", so ids 3 and 7 become "in (3, 7)". An
                    // empty roles list gives "in ()", which PostgreSQL rejects; that error is
                    // caught below and null is returned. A code related to two of the given roles
                    // comes back twice, because there is no distinct.
                    theList = db.Query<SELMELIN.POCOs.Company.CompanyRole>($@"select cr.*
                                            from company_role cr join
                                            company_role_related_role crrr on cr.code = crrr.related_role_code
                                            where crrr.company_id = {company_id} and crrr.role_id in ({string.Join(", ", roles.Select(x => x.role_id))})
                                            ");
                }

                return theList;
            }
            catch (Exception x)
            {
                ErrorHandler.ErrorLog(x.Message, "Data:CompanyManager:GetCompanyRoles", "CompanyID: " + company_id);
                return null;
            }

        }
        // GetRoles
        public List<SELMELIN.POCOs.Generic_DropdownList> GetRoles(LoginInfo loginUser)
        {
            try
            {
                // Delegates with the logged-in user's company; the int overload logs its own
                // failures and returns null.
                return GetRoles(loginUser.company);
            }
            catch (Exception x)
            {

                ErrorHandler.ErrorLog(x.Message, "Data:CompanyManager:GetRoles(LoginInfo loginUser)", loginUser.person_id.ToString());
                return null;
            }
        }



        // GetRoles
        public List<SELMELIN.POCOs.Generic_DropdownList> GetRoles(int company_id)
        {
            try
            {
                /// We create an extender for the Paging and Sorting Use
                PagingExtender p = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,

                    pageIndex = 0,
                    pageSize = 10,

                    filter = new List<FilterNode>
                    {
                        new FilterNode
                        {
                            key = "company_id",
                            mark = "equals",
                            value = company_id.ToString()
                        }
                    },
                    sort = new List<SortNode>
                    {
                        new SortNode
                        {
                            // Same filter and ordering as GetCompanyRoles, except that ties in
                            // power are broken by code instead of description.
                            key = "power",
                            order = dbSortDirection.Descending
                        },
                        new SortNode
                        {
                            key = "code",
                            order = dbSortDirection.Ascending
                        }
                    },
                    quickFilter = new List<FilterNode> { }
                };

                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<SELMELIN.POCOs.Company.CompanyRole> l = db.Select<SELMELIN.POCOs.Company.CompanyRole>(p.GetExtender<SELMELIN.POCOs.Company.CompanyRole>(dbType.PostgreSQL));

                    List<SELMELIN.POCOs.Generic_DropdownList> theList = new List<SELMELIN.POCOs.Generic_DropdownList>();
                    // Each role becomes a dropdown item with its role_id as value and its
                    // description as text; the list is built and returned before the SQLExecute
                    // block is disposed.
                    foreach (SELMELIN.POCOs.Company.CompanyRole c in l)
                    {
                        SELMELIN.POCOs.Generic_DropdownList s = new SELMELIN.POCOs.Generic_DropdownList();
                        s.value = c.role_id;
                        s.text = c.description;
                        theList.Add(s);
                    }

                    return theList;
                }
            }
            catch (Exception x)
            {
                ErrorHandler.ErrorLog(x.Message, "Data:CompanyManager:GetRoles", "CompanyID: " + company_id);
                return null;
            }

        }


        #endregion
        public SELMELIN.Data.EntityModels.expense_roles GetExpenseRoleByID(int role_id)
        {
            try
            {
                // ToList()[0] takes the first match. With no match, indexing the empty list throws
                // ArgumentOutOfRangeException, which the catch logs and turns into null.
                return db.expense_roles.Where(o => o.role_id == role_id).ToList()[0];

            }
            catch (Exception x)
            {
                ErrorHandler.ErrorLog(x.Message, "Data:CompanyManager:GetExpenseRoleByID(int role_id)", role_id.ToString());
                return null;
            }

        }

        public SELMELIN.Data.EntityModels.messaging_roles GetMessageRoleByID(int role_id)
        {
            try
            {
                // Same first-match lookup against messaging_roles; no match is logged and gives
                // null.
                return db.messaging_roles.Where(o => o.role_id == role_id).ToList()[0];

            }
            catch (Exception x)
            {
                ErrorHandler.ErrorLog(x.Message, "Data:CompanyManager:GetMessagingRoleByID(int role_id)", role_id.ToString());
                return null;
            }

        }

        public SELMELIN.Data.EntityModels.company_tax_category AddUpdateTaxCategory(SELMELIN.Data.EntityModels.company_tax_category taxCategory, LoginInfo LoginUser)
        {
            try
            {
                // A category_id of 0 marks a category not yet saved, so it is added; any other id
                // is treated as an existing row and updated.
                if (taxCategory.category_id == 0)
                {
                    taxCategory = addTaxCategory(taxCategory, LoginUser);
                }
                else
                {
                    taxCategory = updateTaxCategory(taxCategory, LoginUser);
                }


                // The result of whichever helper ran replaces the argument, so the caller receives
                // that helper's returned object.
                return taxCategory;

            }
            catch (Exception x)
            {

                ErrorHandler.ErrorLog(x.Message, "Data:CompanyManager:AddUpdateTaxCategory", taxCategory.ToString());
                return null;
            }

        }
    }
}
