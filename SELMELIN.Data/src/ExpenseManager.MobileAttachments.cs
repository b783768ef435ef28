/*
 * Moves expense item attachments between the database and the mobile layer. Two reads join each
 * active attachment row to its file row so the stored bytes come back with it. A save applies a
 * batch sent from a device: for each undeleted item whose attachment_id has no row, it inserts a
 * file row and then an attachment row, saving after each so the file's generated key can be used.
 * It then removes the deleted items and their files and commits once. Errors are logged and
 * reported as false instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Linq;
using System.Data;
using DataAnnotationsExtensions;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.Utilities;
using Binarytree.Data;
using SELMELIN.Data.Mobile.Objects;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        /// <summary>
        /// Returns every active attachment of one expense item together with its file data, or an
        /// empty list if there are none. Because this is an inner join, an attachment without a
        /// matching file row is left out.
        /// </summary>
        public List<ExpenseItemAttachment> Mobile_GetExpenseItemAttachments(int expense_item_id)
        {
            return (from t in db.expense_attachment
                    join f in db.expense_file on t.file_id equals f.file_id
                    where t.expense_item_id == expense_item_id && t.active == true
                    select new ExpenseItemAttachment
                    {
                        // ID and expense_item_mobile_id are set to zero and deleted to false; only
                        // the database columns are copied from the rows.
                        ID = 0
                        , expense_item_mobile_id = 0
                        , active = t.active
                        , attachment_id = t.attachment_id
                        , expense_item_id = t.expense_item_id
                        , extension = t.extension
                        , file_id = t.file_id
                        , filename = t.filename
                        , urlcode = t.urlcode
                        , version = t.version
                        , filedata = f.filedata
                        , deleted = false
                    }).ToList();
        }

        /// <summary>
        /// Same projection for a single attachment; null when the id is unknown, inactive, or has
        /// no file row.
        /// </summary>
        public ExpenseItemAttachment Mobile_GetExpenseItemAttachment(int attachment_id)
        {
            return (from t in db.expense_attachment
                    join f in db.expense_file on t.file_id equals f.file_id
                    where t.attachment_id == attachment_id && t.active == true
                    select new ExpenseItemAttachment
                    {
                        ID = 0
                        , expense_item_mobile_id = 0
                        , active = t.active
                        , attachment_id = t.attachment_id
                        , expense_item_id = t.expense_item_id
                        , extension = t.extension
                        , file_id = t.file_id
                        , filename = t.filename
                        , urlcode = t.urlcode
                        , version = t.version
                        , filedata = f.filedata
                        , deleted = false
                    }).FirstOrDefault();
        }

        /// <summary>
        /// Returns true only if every step completes. Inserts are committed one by one, so on false
        /// any rows saved before the failure stay in the database.
        /// </summary>
        public bool Mobile_SaveExpenseItemAttachments(int person_id, int expense_id, List<ExpenseItemAttachment> data)
        {
            try
            {
                //create the new ones first
                foreach (ExpenseItemAttachment item in data.Where(t => !t.deleted))
                {
                    // An item whose attachment_id already has a row is left unchanged; only ids
                    // with no row lead to an insert.
                    expense_attachment attachment = db.expense_attachment.Where(m => m.attachment_id == item.attachment_id).FirstOrDefault();
                    if (attachment == null)
                    {
                        //retrieve other needed data
                        expense z  = db.expense.Where(x => x.expense_id == expense_id).FirstOrDefault();
                        // If the expense or person is not found, z or p is null, and reading its
                        // properties below throws, which the catch turns into false.
                        person p = db.person.Where(x => x.person_id == person_id).FirstOrDefault();
                        // One timestamp fills the create and last-update fields on both rows.
                        DateTime stamp = DateTime.Now;

                        //parent
                        expense_file f = new expense_file
                        {
                            active = item.active
                            , extension = item.extension
                            , filename = item.filename
                            , urlcode = item.urlcode
                            , version = item.version
                            , filedata = item.filedata
                            , create_date = stamp
                            , create_time = stamp.TimeOfDay
                            , create_user = p.username
                            , last_update = stamp
                            , last_time = stamp.TimeOfDay
                            , last_user = p.username
                        };
                        db.expense_file.Add(f);
                        // Saving here gives f its file_id, which the attachment row below refers
                        // to.
                        db.SaveChanges();

                        //now the child
                        attachment = new expense_attachment
                        {
                            active = item.active
                            , company_id = z.company_id
                            , expense_item_id = item.expense_item_id
                            , extension = item.extension
                            , file_id = f.file_id
                            , filename = item.filename
                            , urlcode = item.urlcode
                            , version = item.version
                            , create_date = stamp
                            , create_time = stamp.TimeOfDay
                            , create_user = p.username
                            , last_update = stamp
                            , last_time = stamp.TimeOfDay
                            , last_user = p.username
                        };
                        db.expense_attachment.Add(attachment);
                        db.SaveChanges();
                    }
                }
                //now deal with the ones to delete
                foreach (ExpenseItemAttachment item in data.Where(t => t.deleted))
                {
                    // A deleted item whose attachment_id has no row is ignored.
                    expense_attachment attachment = db.expense_attachment.Where(m => m.attachment_id == item.attachment_id).FirstOrDefault();
                    if (attachment != null)
                    {
                        //both parent, child
                        expense_file f = db.expense_file.Where(m => m.file_id == attachment.file_id).FirstOrDefault();
                        if (f != null)
                        {
                            // The file row is removed only when it is found; the attachment is
                            // removed either way.
                            db.expense_file.Remove(f);
                        }
                        db.expense_attachment.Remove(attachment);
                    }
                }
                // All removals are committed together in this single save.
                db.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller just sees false.
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:Mobile_SaveExpenseitemAttachments", "");
                return false;
            }
        }
    }
}
