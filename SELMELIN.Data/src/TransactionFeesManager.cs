/*
 * Reads and settles a company's transaction fees through an Entity Framework context passed in by
 * the caller. Fee rules come straight from the fee table. Outstanding charges and their totals
 * come from two database table functions queried with raw SQL. Settling writes one payment header
 * and one detail row per outstanding charge, and sets each settled transaction's folder to 2.
 * Every method logs and returns null or false on an exception instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;

using System.Data.Entity;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace SELMELIN.Data
{
    public class TransactionFeesManager
    {
        private ApplicationDbContext db { get; set; }
        public TransactionFeesManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        public List<sys_transaction_fee> companyTransactionFees(int companyID, LoginInfo loginUser)
        {
            try
            {
                // Returns only rows whose active value is 1; the company and user arguments do not
                // narrow the query.
                var list = db.sys_transaction_fee.Where(ctf => ctf.active == 1).ToList();

                return list;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TransactionFeesManager:companyTransactionFees", "companyID = " + companyID);
                return null;
            }
        }


        public bool payOutstandingFees(int companyID, int personID)
        {
            try
            {
                // These are passed as quoted SQL string arguments, so for company 7 the query text
                // becomes select * from search_company_transactions_table(7,' and folder = 1
                // ','','', ' ORDER BY resp_date DESC ').
                var Folder = "' and folder = 1 '";
                var orderby = "' ORDER BY resp_date DESC '";

                List<TransactionCharge> outstanding = db.Database.SqlQuery<TransactionCharge>
                    ("select * from search_company_transactions_table(" + companyID + "," + Folder + ",'','', " + orderby + ")")
                    .ToList();

                // If no charges come back, the total is 0 and the header below is still written.
                var total = outstanding.Sum(p => p.charge_amount);


                //build invoice
                sys_transaction_payment tp = new sys_transaction_payment();
                tp.company_id = companyID;
                tp.person_id = personID;

                tp.create_date = DateTime.Now;
                tp.create_time = DateTime.Now.TimeOfDay;
                tp.invoice_code = "";
                tp.invoice_number = 0;

                tp.invoice_create_date = DateTime.Now;
                tp.invoice_id = 0;

                tp.total_payment_amount = total;

                db.sys_transaction_payment.Add(tp);
                // Saving here lets the database assign payment_id, which every detail row below
                // copies.
                db.SaveChanges();



                foreach (TransactionCharge c in outstanding)
                {
                    sys_transaction_payment_detail tpd = new sys_transaction_payment_detail();
                    tpd.payment_id = tp.payment_id;
                    tpd.company_id = companyID;
                    tpd.person_id = personID;
                    tpd.fee_id = 0;
                    tpd.fee_percentage = (float)c.fee_percentage;
                    tpd.transaction_amount = c.offer_accepted_amount;
                    tpd.payment_amount = c.charge_amount;
                    tpd.offer_id = c.offer_id;
                    tpd.invoice_id = 0;
                    tpd.create_date = DateTime.Now;
                    tpd.create_time = DateTime.Now.TimeOfDay;


                    db.sys_transaction_payment_detail.Add(tpd);

                    var t = db.sys_company_transaction.FirstOrDefault(ct => ct.id == c.id);
                    if (t != null)
                    {
                        // Folder 2 sets this transaction apart from the folder 1 rows that were
                        // read as outstanding.
                        t.folder = 2;
                        db.SaveChanges();
                    }


                }
                // Stores the detail rows; the header and any folder changes were already saved, so
                // they remain if this call throws.
                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TransactionFeesManager:payOutstandingFees", "companyID = ");
                return false;
            }
        }

        public TransactionCharge getOutstandingBalance(int companyID)
        {
            try
            {
                var Folder = "' and folder = 1 '";
                var orderby = "' ORDER BY resp_date DESC '";
                // The company comes from SessionInfo.company_id, not from companyID, which appears
                // only in the log entry; the method returns the first totals row, or null when
                // there is none.
                return db.Database.SqlQuery<TransactionCharge>
                    ("select * from search_company_transactions_totals_table(" + SessionInfo.company_id + "," + Folder + ",'',''," + orderby + ")")
                    .ToList()
                    .FirstOrDefault();
            }

            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TransactionFeesManager:getCurrentTotalOutstandingBalance", "companyID = " + companyID);
                return null;
            }

        }
    }
}
