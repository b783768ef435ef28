/*
 * Builds id/code/description lists for selection lists, either from lookup tables joined to their
 * translation tables or from fixed values written in the code. The two database-backed methods
 * pick the name in the caller's language and fall back to English. The fixed lists use the
 * language argument only when logging an error. Every method except ExpenseStatuses catches
 * exceptions, logs them through ErrorHandler.ErrorLog and returns null instead of a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using log4net;
using System.Data;


using SELMELIN.Data;
using SELMELIN.Data.EntityModels;


using SELMELIN.POCOs;
using SELMELIN.Data.Entity;



namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// Has no try/catch, so a database error or a null lang (lang.ToLower() throws) reaches the
        /// caller, unlike the other methods here.
        /// </summary>
        public List<Generic_ListItem> ExpenseStatuses(string lang)
        {

            // The group join gathers all translations of each status, and the where clause keeps
            // only statuses with a translation in lang or in "en"; a status with neither is left
            // out of the result. Languages are compared after ToLower, so "FR" matches "fr".
            var records = from ct in db.sys_expense_status
                          join tr in db.sys_expense_status_translation on ct.status_id equals tr.status_id into gtr
                          where gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) || gtr.Select(t => t.language.ToLower()).Contains("en")
                          select new
                          {
                              id = ct.status_id,
                              origcode = ct.status_code,
                              origdescription = ct.description,
                              trans = gtr
                          };


            // The query runs when this loop enumerates it, one item per status kept by the filter.
            var ret_val = new List<Generic_ListItem>();
            foreach (var i in records)
            {

                var trans = new Generic_ListItem();
                trans.id = i.id;
                // The code is the numeric id as text (status 3 gives "3"), not the status code
                // column.
                trans.code = i.id.ToString();

                // Fallback order is the requested language, then English, then the status table's
                // own description. For example, lang "de" with only an "en" row gives the English
                // name. The table description is reached only when the matching translation's name
                // is null, since the filter already requires an lang or "en" row.
                trans.description = i.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.status_name).FirstOrDefault();
                if (trans.description == null)
                {
                    trans.description = i.trans.Where(o => o.language.ToLower() == "en").Select(o => o.status_name).FirstOrDefault();
                }
                if (trans.description == null)
                {
                    trans.description = i.origdescription;
                }
                ret_val.Add(trans);

            }

            return ret_val;
        }

        
        /// <summary>
        /// Returns three fixed contexts, ids 1 to 3 with empty codes. The descriptions are
        /// uppercase keys and are not translated with language.
        /// </summary>
        public List<Generic_ListItem> RequestContext(string language)
        {
            try
            {
                var records = new List<Generic_ListItem>();
                var record = new Generic_ListItem();

                // public

                record.id = 1;
                record.description = "PUBLIC";
                record.code = "";

                records.Add(record);

                // group
                record = new Generic_ListItem();
                record.id = 2;
                record.description = "GROUP";
                record.code = "";

                records.Add(record);


                // selection
                record = new Generic_ListItem();
                record.id = 3;
                record.description = "SELECTION";
                record.code = "";

                records.Add(record);


                return records.ToList();

            }
            catch (Exception ex)
            {
                // Error Logging
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:RequestContext", language);
                // Callers must handle null, which stands for a failure that has already been
                // logged.
                return null;
            }

        }


        /// <summary>
        /// Same fixed pattern as RequestContext, with ids 1 to 3 for company, group and
        /// individuals, and descriptions in title case.
        /// </summary>
        public List<Generic_ListItem> RequestNotificationContext(string language)
        {
            try
            {
                var records = new List<Generic_ListItem>();
                var record = new Generic_ListItem();

                // company

                record.id = 1;
                record.description = "Company";
                record.code = "";

                records.Add(record);

                // group
                record = new Generic_ListItem();
                record.id = 2;
                record.description = "Group";
                record.code = "";

                records.Add(record);


                // individuals
                record = new Generic_ListItem();
                record.id = 3;
                record.description = "Individuals";
                record.code = "";

                records.Add(record);


                return records.ToList();

            }
            catch (Exception ex)
            {
                // Error Logging
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:RequestNotificationContext", language);
                return null;
            }

        }

        /// <summary>
        /// id 0 means NO and id 1 means YES, so the id can serve as a boolean-like flag value.
        /// </summary>
        public List<Generic_ListItem> YesNo(string language)
        {
            try
            {

                var records = new List<Generic_ListItem>();
                var record = new Generic_ListItem();

                record.id = 0;
                record.description = "NO";
                record.code = "";

                records.Add(record);
                record = new Generic_ListItem();
                record.id = 1;
                record.description = "YES";
                record.code = "";
                records.Add(record);

                return records.ToList();
            }
            catch (Exception ex)
            {
                // Error Logging
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:YesNo", language);
                return null;
            }
        }

        /// <summary>
        /// Inbox and Archive use the same ids and codes as the first two entries of
        /// MessagesFolders.
        /// </summary>
        public List<Generic_ListItem> NotificationsFolders(string language)
        {
            try
            {

                var records = new List<Generic_ListItem>();
                var record = new Generic_ListItem();

                // INBOX
                record.id = 1;
                record.description = "Inbox";
                record.code = "INBOX";

                records.Add(record);

                // Archive

                record = new Generic_ListItem();
                record.id = 2;
                record.description = "Archive";
                record.code = "ARCHIVE";
                records.Add(record);

                return records.ToList();
            }
            catch (Exception ex)
            {
                // Error Logging
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:NotificationsFolders", language);
                return null;
            }
        }


        /// <summary>
        /// Four folders with ids 1 to 4, each with an uppercase code that, unlike the contexts, is
        /// not empty.
        /// </summary>
        public List<Generic_ListItem> MessagesFolders(string language)
        {
            try
            {

                var records = new List<Generic_ListItem>();
                var record = new Generic_ListItem();

                // INBOX
                record.id = 1;
                record.description = "Inbox";
                record.code = "INBOX";

                records.Add(record);

                // Archive

                record = new Generic_ListItem();
                record.id = 2;
                record.description = "Archive";
                record.code = "ARCHIVE";
                records.Add(record);

                // Sent

                record = new Generic_ListItem();
                record.id = 3;
                record.description = "Sent";
                record.code = "SENT";
                records.Add(record);

                // Draft

                record = new Generic_ListItem();
                record.id = 4;
                record.description = "Drafts";
                record.code = "DRAFTS";
                records.Add(record);
                
                return records.ToList();
            }
            catch (Exception ex)
            {
                // Error Logging
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:MessagesFolders", language);
                return null;
            }
        }

        /// <summary>
        /// Same translation lookup as ExpenseStatuses, but wrapped in try/catch, so a failure is
        /// logged and null is returned.
        /// </summary>
        public List<Generic_ListItem> UOM(string language)
        {

            try
            {

                // Query for getting the list
                var records = from o in db.sys_uom
                              join tr in db.sys_uom_translation on o.uom_id equals tr.uom_id into gtr
                              where gtr.Select(t => t.language.ToLower()).Contains(language.ToLower()) || gtr.Select(t => t.language.ToLower()).Contains("en")
                              select new
                              {
                                  id = o.uom_id,
                                  origcode = o.uom_code,
                                  origtitle = o.uom_description,
                                  trans = gtr
                              };
                var ret_val = new List<Generic_ListItem>();
                foreach (var i in records)
                {

                    var trans = new Generic_ListItem();
                    trans.id = i.id;
                    // The code here is the unit code column, not the id as in ExpenseStatuses.
                    trans.code = i.origcode;
                    // Falls back only to English. Unlike ExpenseStatuses there is no fallback to
                    // the unit description, so the description stays null when the matching
                    // translation's name is null.
                    trans.description = i.trans.Where(o => o.language.ToLower() == language.ToLower()).Select(o => o.uom_name).FirstOrDefault();
                    if (trans.description == null)
                    {
                        trans.description = i.trans.Where(o => o.language.ToLower() == "en").Select(o => o.uom_name).FirstOrDefault();
                    }
                    ret_val.Add(trans);
                }
                return ret_val;
            }
            catch (Exception ex)
            {
                // Error Logging
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:UOM", language);
                return null;
            }
        }
    }
}
