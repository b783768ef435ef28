/*
 * Builds the option lists (id, code, display description) that callers show for request statuses,
 * for request, approval, running and offer folders, for expense interval choices and for expense
 * folders. Most lists are fixed in code and pick a Greek or English description from the language
 * argument. ExpenseFolders instead reads folders and their translations through the
 * ApplicationDbContext passed to the constructor. The fixed-list methods catch any exception, hand
 * it to ErrorHandler.ErrorLog with a method tag and return null, so callers must handle a null
 * list. ExpenseStartEndIntervalsInitMethods and ExpenseFolders have no such catch and let
 * exceptions reach the caller.
 */
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        /// <summary>
        /// The context is supplied by the caller and used by the lists read through it; this class does
        /// not dispose it.
        /// </summary>
        ApplicationDbContext db { get; set; }
        /// <summary>
        /// Among the methods below only ExpenseFolders reads db; the fixed lists work without it.
        /// </summary>
        public listManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        /// <summary>
        /// Returns the nine request statuses in insertion order, not id order: ids run 1, 2, 3, 4,
        /// 10, 50, 60, 100 and then 20, so a caller that needs sorted ids must sort them. The
        /// language is lowered before comparing, so "GR" matches "gr" while "el" or any other value
        /// gets the English description. Codes are the same in both languages.
        /// </summary>
        public List<Generic_ListItem> RequestStatus(string language)
        {
            try
            {
                List<Generic_ListItem> aList = new List<Generic_ListItem>();

                Generic_ListItem l = new Generic_ListItem();
                l.id = 1;
                l.description = language.ToLower() == "gr" ? "Πρόχειρο" : "Draft";
                l.code = "DRAFT";
                aList.Add(l);

                l = new Generic_ListItem();
                l.id = 2;
                l.description = language.ToLower() == "gr" ? "Προγραμματισμένο" : "Schedule";
                l.code = "PENDING SCHEDULE";
                aList.Add(l);

                l = new Generic_ListItem();
                l.id = 3;
                l.description = language.ToLower() == "gr" ? "Έγκριση" : "Approval";
                l.code = "PENDING APPROVAL";
                aList.Add(l);

                l = new Generic_ListItem();
                l.id = 4;
                l.description = language.ToLower() == "gr" ? "Υποβολή" : "Submission";
                l.code = "PENDING SUBMITION";
                aList.Add(l);

                l = new Generic_ListItem();
                l.id = 10;
                l.description = language.ToLower() == "gr" ? "Τρέχον" : "Running";
                l.code = "RUNNING";
                aList.Add(l);

                l = new Generic_ListItem();
                l.id = 50;
                l.description = language.ToLower() == "gr" ? "Άκυρο" : "Canceled";
                l.code = "CANCELED";
                aList.Add(l);

                l = new Generic_ListItem();
                l.id = 60;
                l.description = language.ToLower() == "gr" ? "Απορρίφθηκε" : "Disapproved";
                l.code = "DISAPPROVED";
                aList.Add(l);

                l = new Generic_ListItem();
                l.id = 100;
                l.description = language.ToLower() == "gr" ? "Πρότυπο" : "Template";
                l.code = "TEMPLATE";
                aList.Add(l);

                l = new Generic_ListItem();
                l.id = 20;
                l.description = language.ToLower() == "gr" ? "Κλειστό" : "Closed";
                l.code = "CLOSED";
                aList.Add(l);

                // ToList copies aList, so the caller receives a new list; every fixed list in this
                // class ends with the same step.
                return aList.ToList();
            }
            catch (Exception ex)
            {
                // A null language makes ToLower throw inside the try, so execution ends here and
                // null is returned instead of a list.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:RequestStatus", language);
                return null;
            }
        }
        /// <summary>
        /// Folder list for requests, returned in the order Running, Pending, Draft, Templates,
        /// Canceled, Closed. Ids 10, 50 and 20 equal the RequestStatus ids that carry the same
        /// codes.
        /// </summary>
        public List<Generic_ListItem> RequestFolders(string language)
        {
            try
            {
                List<Generic_ListItem> aList = new List<Generic_ListItem>();

                Generic_ListItem ListItem = new Generic_ListItem();
                ListItem.id = 10;
                ListItem.description = language.ToLower() == "gr" ? "Τρέχοντα" : "Running";
                ListItem.code = "RUNNING";
                aList.Add(ListItem);


                ListItem = new Generic_ListItem();
                ListItem.id = 2;
                ListItem.description = language.ToLower() == "gr" ? "Προς Έγκριση" : "Pending";
                ListItem.code = "PENDING";
                aList.Add(ListItem);

                ListItem = new Generic_ListItem();
                ListItem.id = 1;
                ListItem.description = language.ToLower() == "gr" ? "Πρόχειρα" : "Draft";
                ListItem.code = "Draft";
                aList.Add(ListItem);

                ListItem = new Generic_ListItem();
                ListItem.id = 500;
                ListItem.description = language.ToLower() == "gr" ? "Πρότυπα" : "Templates";
                ListItem.code = "TEMPLATE";
                aList.Add(ListItem);

                ListItem = new Generic_ListItem();
                ListItem.id = 50;
                ListItem.description = language.ToLower() == "gr" ? "Άκυρα" : "Canceled";
                ListItem.code = "CANCELED";
                aList.Add(ListItem);

                ListItem = new Generic_ListItem();
                ListItem.id = 20;
                ListItem.description = language.ToLower() == "gr" ? "Κλειστά" : "Closed";
                ListItem.code = "CLOSED";
                aList.Add(ListItem);

                return aList.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:RequestContext", language);
                return null;
            }

        }
        /// <summary>
        /// Each item is first given its English description, which is then overwritten with the
        /// Greek one when the lowered language is "gr". This gives the same result as the
        /// conditional form used in the lists above.
        /// </summary>
        public List<Generic_ListItem> ApprovalFolders(string language)
        {
            try
            {
                List<Generic_ListItem> aList = new List<Generic_ListItem>();

                Generic_ListItem ListItem = new Generic_ListItem();
                ListItem.id = 1;
                ListItem.description = "Pending";
                ListItem.code = "PENDING";
                if (language.ToLower() == "gr")
                {
                    ListItem.description = "Εκκρεμότητες";
                }
                aList.Add(ListItem);


                ListItem = new Generic_ListItem();
                ListItem.id = 2;
                ListItem.description = "Approved";
                ListItem.code = "APPROVED";
                if (language.ToLower() == "gr")
                {
                    ListItem.description = "Εγκρίσεις";
                }
                aList.Add(ListItem);

                ListItem = new Generic_ListItem();
                ListItem.id = 3;
                ListItem.description = "Rejected";
                ListItem.code = "REJECTED";
                if (language.ToLower() == "gr")
                {
                    ListItem.description = "Απορρίψεις";
                }
                aList.Add(ListItem);

                return aList.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:ApprovalFolders", language);
                return null;
            }
        }
        /// <summary>
        /// The language argument is used only for the error log; the descriptions are always
        /// English, whatever language is passed.
        /// </summary>
        public List<Generic_ListItem> RunningRequestFolders(string language)
        {
            try
            {
                List<Generic_ListItem> aList = new List<Generic_ListItem>();

                Generic_ListItem ListItem = new Generic_ListItem();
                ListItem.id = 1;
                ListItem.description = "Open";
                ListItem.code = "OPEN";
                aList.Add(ListItem);


                ListItem = new Generic_ListItem();
                ListItem.id = 2;
                ListItem.description = "Closed";
                ListItem.code = "CLOSED";

                aList.Add(ListItem);



                return aList.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:RunningRequestFolders", language);
                return null;
            }
        }
        /// <summary>
        /// Offer folders Pending, Accepted and Rejected with ids 1 to 3. As in
        /// RunningRequestFolders, the descriptions are always English and language only reaches the
        /// error log.
        /// </summary>
        public List<Generic_ListItem> RequestOffersFolders(string language)
        {
            try
            {
                List<Generic_ListItem> aList = new List<Generic_ListItem>();

                Generic_ListItem ListItem = new Generic_ListItem();
                ListItem.id = 1;
                ListItem.description = "Pending";
                ListItem.code = "PENDING";
                aList.Add(ListItem);

                ListItem = new Generic_ListItem();
                ListItem.id = 2;
                ListItem.description = "Accepted";
                ListItem.code = "ACCEPTED";
                aList.Add(ListItem);

                ListItem = new Generic_ListItem();
                ListItem.id = 3;
                ListItem.description = "Rejected";
                ListItem.code = "REJECTED";
                aList.Add(ListItem);

                return aList.ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:RequestOffersFolders", language);
                return null;
            }
        }
        /// <summary>
        /// Unlike the other lists, this one tests for "en" rather than "gr". "EN" or "en" gives
        /// English, and any other value, including "fr", gives Greek. There is no try/catch, so a
        /// null language throws NullReferenceException to the caller. Items carry only an id and a
        /// description, with no code.
        /// </summary>
        public List<Generic_ListItem> ExpenseStartEndIntervalsInitMethods (string language)
        {
            string lang = language.ToLower();
            List<Generic_ListItem> l = new List<Generic_ListItem>();
            Generic_ListItem l0 = new Generic_ListItem() { id = 0, description = (lang == "en" ? "" : "") };
            Generic_ListItem l1 = new Generic_ListItem() { id = 1, description = (lang == "en" ? "Week" : "Εβδομάδα") };
            Generic_ListItem l2 = new Generic_ListItem() { id = 2, description = (lang == "en" ? "Month" : "Μήνας") };
            l.Add(l0);
            l.Add(l1);
            l.Add(l2);
            return l;
        }
        /// <summary>
        /// Reads expense folders ordered by their order column, each paired with its group of
        /// translation rows through a group join on folder_id. The where clause drops any folder
        /// that has no translation in either the requested language or "en", with both sides
        /// lowered before comparing.
        /// </summary>
        public List<Generic_ListItem> ExpenseFolders(string lang)
        {
            var q = from ct in db.sys_expense_folder
                    join tr in db.sys_expense_folder_translation on ct.folder_id equals tr.folder_id into gtr
                    where gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) || gtr.Select(t => t.language.ToLower()).Contains("en")
                    orderby ct.order
                    select new { id = ct.folder_id,
                        origcode = ct.folder_code,
                        origdescription = ct.description ,
                        trans = gtr 
                    };
            var r = new List<Generic_ListItem>();
            // Enumerating q is what runs the query against db; nothing is fetched before this
            // loop.
            foreach(var f in q)
            {
                Generic_ListItem item = new Generic_ListItem();
                item.id = f.id;
                // code holds the folder id as text, so id 7 gives "7"; it is not taken from
                // folder_code.
                item.code = f.id.ToString();
                // The description falls back in three steps: the requested language's folder_name
                // first, then the English one, then the folder's own description. Because the
                // query already requires a translation in lang or "en", the last step is reached
                // only when those rows have a null folder_name. Example: lang "GR" for a folder
                // with only an "en" row yields the English name.
                item.description = f.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.folder_name).FirstOrDefault();
                if (item.description == null)
                    item.description = f.trans.Where(o => o.language.ToLower() == "en").Select(o => o.folder_name).FirstOrDefault();
                if (item.description == null)
                    item.description = f.origdescription;
                r.Add(item);
            }

            return r;
        }

    }
}
