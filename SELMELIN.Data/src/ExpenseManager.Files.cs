using SELMELIN.Data.EntityModels;
using System;
using System.IO;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        /// <summary>
        /// Replaces the content of an existing file while keeping its file_id. The current row is
        /// copied into history before being overwritten, and the version goes up by one. When no
        /// file matches, nothing changes and null is returned, as getExpenseFile does.
        /// </summary>
        public expense_file updateExpenseFile(MemoryStream memstr, string filename, int prevfileID, string prevUrlCode, LoginInfo loginUser)
        {
            // Both ID and current urlcode must match; once a file is updated, its old urlcode no
            // longer finds it.
            expense_file o_expenseFile = db.expense_file.Where(f => f.file_id == prevfileID && f.urlcode == prevUrlCode).FirstOrDefault();
            if (o_expenseFile == null)
            {
                return null;
            }

            // The snapshot is taken before any field changes, so history keeps the previous
            // version's data and urlcode.
            expense_file_history history = new expense_file_history();
            history.file_id = o_expenseFile.file_id;
            history.version = o_expenseFile.version;
            history.active = o_expenseFile.active;
            history.create_user = o_expenseFile.create_user;
            history.last_user = o_expenseFile.last_user;
            history.filename = o_expenseFile.filename;
            history.extension = o_expenseFile.extension;
            history.urlcode = o_expenseFile.urlcode;
            history.filedata = o_expenseFile.filedata;
            history.create_date = o_expenseFile.create_date;
            history.create_time = o_expenseFile.create_time;
            db.expense_file_history.Add(history);

            o_expenseFile.last_user = loginUser.username;
            o_expenseFile.filename = System.IO.Path.GetFileName(filename);
            // Drops the leading dot, e.g. "receipt.pdf" gives "pdf". With no extension
            // GetExtension returns "" and the extension is stored empty.
            o_expenseFile.extension = System.IO.Path.GetExtension(filename).TrimStart('.');
            // A new urlcode is issued on each version, so links built from the old code stop
            // resolving.
            o_expenseFile.urlcode = GenerateUrlFriendlyGuid();
            o_expenseFile.version = o_expenseFile.version + 1;
            o_expenseFile.filedata = memstr.ToArray();
            // create_date is reset to now, so it records when this version was uploaded, not when
            // the file first appeared.
            o_expenseFile.create_date = DateTime.Now;
            o_expenseFile.create_time = DateTime.Now.TimeOfDay;
            o_expenseFile.last_update = DateTime.Now;
            o_expenseFile.last_time = DateTime.Now.TimeOfDay;

            // A single SaveChanges writes both the history row and the update together.
            db.SaveChanges();

            return o_expenseFile;
        }

        /// <summary>
        /// Creates version 1 of a file. The same extension rule applies: a filename without an
        /// extension is stored with an empty one.
        /// </summary>
        public expense_file addExpenseFile(MemoryStream memstr, string filename, LoginInfo loginUser)
        {
            expense_file o_expenseFile = new expense_file();
            o_expenseFile.active = true;
            o_expenseFile.create_user = loginUser.username;
            o_expenseFile.last_user = loginUser.username;
            o_expenseFile.filename = System.IO.Path.GetFileName(filename);
            o_expenseFile.extension = System.IO.Path.GetExtension(filename).TrimStart('.');
            o_expenseFile.urlcode = GenerateUrlFriendlyGuid();
            o_expenseFile.version = 1;
            o_expenseFile.filedata = memstr.ToArray();
            o_expenseFile.create_date = DateTime.Now;
            o_expenseFile.create_time = DateTime.Now.TimeOfDay;
            o_expenseFile.last_update = DateTime.Now;
            o_expenseFile.last_time = DateTime.Now.TimeOfDay;

            db.expense_file.Add(o_expenseFile);
            db.SaveChanges();

            return o_expenseFile;
        }

        /// <summary>
        /// Returns null when the ID and urlcode do not both match.
        /// </summary>
        public expense_file getExpenseFile(int file_id, string urlcode)
        {
            return (from x in db.expense_file
                    where x.file_id == file_id & x.urlcode == urlcode
                    select x).FirstOrDefault();
        }

        /// <summary>
        /// A GUID is 16 bytes, which gives 24 Base64 characters ending in "==". Taking 22
        /// characters drops the padding, and replacing "/" and "+" makes the result safe to use in
        /// a URL.
        /// </summary>
        private string GenerateUrlFriendlyGuid()
        {
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("/", "_").Replace("+", "-").Substring(0, 22);
        }
    }
}
