/*
 * Manages transaction types per company in the transaction_type table. The base repository runs
 * the select, count, insert, update and delete templates, and the extra methods run inline SQL.
 * UpsertTransactionType decides between insert and update by id 0 and fills the audit fields, and
 * DeleteTransactionType only flags rows as deleted. Two lookups fetch one type by id or by
 * case-insensitive title within a company, and a third reads a person's default_pharmacy_id from
 * the persion table. Each lookup returns an empty object when its input is skipped, and null when
 * no row matches or after logging an exception.
 */
using System;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyWallet
{
    public class TransactionTypeRepository : DapperRepository<TransactionType>
    {
        public TransactionTypeRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public TransactionTypeRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM transaction_type {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM transaction_type {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update are stamped with the database now(), so the
                // DateTime.Now values set in UpsertTransactionType are not what the insert stores.
                return @"INSERT INTO transaction_type(title,description,module_id,Operator,is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,comment)
						VALUES (:title,:description,:module_id,:Operator,:is_active,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:comment)
                        RETURNING id,title,description,module_id,Operator,is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,comment;";
            }
        }

        public override string updateSql
        {
            get
            {
                // The update rewrites is_active, module_id, Operator and the text columns. It
                // leaves company_id, is_deleted and the creation stamps as stored, and last_update
                // comes from the bound parameter.
                return @"UPDATE transaction_type 
                            SET title=:title,
                                description=:description ,
                                module_id=:module_id,
                                Operator=:Operator,
                                is_active=:is_active,
                                comment=:comment,
                                last_update=:last_update,
                                last_user=:last_user
                         WHERE id=:id
                            RETURNING id,title,description,module_id,Operator,is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,comment;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM transaction_type WHERE id=:id;";
            }
        }
        /// <summary>
        /// New rows (id 0) get the company, the creator and is_deleted false. Existing rows only
        /// get last_update and last_user, and every other field goes through as sent. The input
        /// object is modified in place before being copied into a TransactionType.
        /// </summary>
        public TransactionTypeDetail UpsertTransactionType(TransactionTypeDetail data, int personID, int companyID)
        {
            TransactionType tempData = new TransactionType();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                tempData = new TransactionType(data);

                tempData = this.Insert(tempData);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                tempData = new TransactionType(data);
                tempData = this.Update(tempData);
            }

            return new TransactionTypeDetail(tempData);
        }

        public int DeleteTransactionType(int id)
        {
            string sqlCommand = string.Empty;
            if (id != 0)
            {
                // Flags the row rather than deleting it. The id is returned even when it is 0 and
                // no statement ran.
                sqlCommand = string.Format("UPDATE transaction_type SET is_deleted = true WHERE id = {0};", id);
                this.ExecuteQuery(sqlCommand);
            }

            return id;
        }

        public TransactionTypeDetail GetTransactionType(int id, int companyID)
        {
            try
            {
                TransactionTypeDetail result = new TransactionTypeDetail();
                // An id of 0 or below skips the query and returns the empty detail object. A valid
                // id with no matching row gives null from FirstOrDefault.
                if (id > 0)
                {
                    // This lookup filters on id and companyID, not on is_deleted.
                    string sqlCommand = "SELECT c.* FROM transaction_type c WHERE id = " + id + " AND company_id = " + companyID;
                    result = this.QueryContext<TransactionTypeDetail>(sqlCommand).FirstOrDefault();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any failure is logged with the id and turned into null, so callers see the same
                // value for a database error as for a missing row.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:TransactionTypeRepository:GetTransactionType", "id: " + id );
                return null;
            }
        }

    
        public TransactionTypeDetail GetTransactionTypeByName(string name, int companyID)
        {
            try
            {
                TransactionTypeDetail result = new TransactionTypeDetail();
                // A null or empty name skips the query and returns an empty detail object.
                if (!string.IsNullOrEmpty(name))
                {
                    // Both sides are lowercased, so the match ignores case, and single quotes are
                    // doubled for the SQL literal, e.g. it's becomes it''s. If several rows share
                    // the title, FirstOrDefault takes whichever the database returns first, as
                    // there is no ORDER BY.
                    string sqlCommand = "select * from transaction_type where company_id = " + companyID + " and LOWER(title) = '" + name.ToLower().Replace("'", "''") + "'";
                    result = this.QueryContext<TransactionTypeDetail>(sqlCommand).FirstOrDefault();
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:TransactionTypeRepository:GetTransactionTypeByName", "companyID: " + companyID);
                return null;
            }
        }

        public persondetails Getpersiondetailspoi(int person_id,int companyID)
        {
            try
            {
                persondetails result = new persondetails();
                if (person_id != 0)
                {
                    // Only default_pharmacy_id is selected, so every other field of the returned
                    // persondetails keeps its default. A person_id of 0 returns an empty object
                    // without querying.
                    string sqlCommand = "select default_pharmacy_id from persion where company_id = " + companyID + " and person_id = " + person_id + " ";
                    result = this.QueryContext<persondetails>(sqlCommand).FirstOrDefault();
                }
                return result;
            }
            catch (Exception ex)
            {
                // Failures are logged with the company id only and yield null.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:TransactionTypeRepository:Getpersiondetailspoi", "companyID: " + companyID);
                return null;
            }
        }
    }
}
