/*
 * Stores VAT entries in marketplace_vat, each with a code, description, rate, date range and
 * active flag. UpsertVat inserts when the id is zero and updates otherwise, stamping audit fields
 * on the caller's object first. DeleteVat soft-deletes one entry, and UpdateVat switches off every
 * entry a given user created. The two getters read one entry by id or a company's configuration
 * row.
 */
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MarketplaceNew;
using System;
using System.Linq;
using System.Runtime;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew
{
    public class VatRepository : DapperRepository<MarketplaceVat>
    {
       public VatRepository(string connstr, string providerName, string keyColumn) :
           base(connstr, providerName, keyColumn)
       { }

       public VatRepository(DapperContext ctx, string keyColumn) :
               base(ctx, keyColumn)
       { }

       public override string selectSql
       {
           get
           {
               return @"SELECT	* FROM marketplace_vat {where} {orderby} {page_offset} {page_limit};";
           }
       }

       public override string countSql
       {
           get { return "SELECT count(id) FROM marketplace_vat {where};"; }
       }

       public override string insertSql
       {
           get
           {
               return @"INSERT INTO marketplace_vat(code,description,vat,create_date,create_user,last_update,last_user,company_id,is_deleted,date_from,date_to,IsActive)
						VALUES (:code,:description,:vat,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:date_from,:date_to,:IsActive)
                        RETURNING id,code,description,vat,create_date,create_user,last_update,last_user,company_id,is_deleted,date_from,date_to,IsActive;";
           }
       }

       public override string updateSql
       {
           get
           {
               return @"UPDATE marketplace_vat 
                            SET code=:code,description=:description,vat=:vat,last_update=:last_update,last_user=:last_user,date_from=:date_from,date_to=:date_to,IsActive=:IsActive
                         WHERE id=:id
                            RETURNING id,code,description,vat,create_date,create_user,last_update,last_user,company_id,is_deleted,date_from,date_to,IsActive;";
           }
       }

       public override string deleteSql
       {
           get { return "DELETE FROM marketplace_vat WHERE id=:id;"; }
       }
       /// <summary>
       /// On update, company_id, create_date, create_user and is_deleted are absent from the update
       /// statement, so only last_update, last_user and the content fields change.
       /// </summary>
       public MarketplaceVat_Detail UpsertVat(MarketplaceVat_Detail data, int personID, int companyID)
       {
           MarketplaceVat RulesR = new MarketplaceVat();

           if (data.id == 0)
           {
               data.company_id = companyID;
               data.create_date = DateTime.Now;
               data.create_user = personID;
               data.last_update = DateTime.Now;
               data.last_user = personID;
               data.is_deleted = false;
               RulesR = new MarketplaceVat(data);
               RulesR = Insert(RulesR);
           }
           else
           {
               data.last_update = DateTime.Now;
               data.last_user = personID;
               RulesR = new MarketplaceVat(data);
               RulesR = Update(RulesR);
           }
           return new MarketplaceVat_Detail(RulesR);
       }

       public int DeleteVat(int id)
       {
           string query = string.Empty;
           if (id != 0)
           {
               // Soft delete: the given id is returned whether or not a row matched, and an id of
               // zero does nothing.
               query = string.Format("UPDATE marketplace_vat SET is_deleted = true WHERE id = {0};", id);

               ExecuteQuery(query);
           }

           return id;
       }
       /// <summary>
       /// Clears IsActive on every VAT row whose create_user matches, in any company, since no
       /// company filter is applied. It returns the number it was given, and zero does nothing.
       /// </summary>
       public int UpdateVat(int create_user)
       {
           string query = string.Empty;
           if (create_user != 0)
           {
               query = string.Format("UPDATE marketplace_vat SET IsActive = false WHERE create_user = {0};", create_user);

               ExecuteQuery(query);
           }

           return create_user;
       }

       public MarketplaceVat_Detail GetVat(int id, int companyID)
       {
           try
           {
               MarketplaceVat_Detail Vat = new MarketplaceVat_Detail();
               if (id > 0)
               {
                   // Looks up by id alone, so a deleted entry is returned too. Ids of zero or less
                   // give an empty object, and no match gives null.
                   string sqlString = @"SELECT c.* FROM marketplace_vat c WHERE id = " + id;
                   Vat = QueryContext<MarketplaceVat_Detail>(sqlString).FirstOrDefault();

               }
               return Vat;
           }
           catch (Exception ex)
           {
               ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:VatRepository:GetRule", "id: " + id);
               return null;
           }
       }

       public MarketplaceVat_Detail GetDefaultVat(int companyID)
       {
           try
           {
               MarketplaceVat_Detail Vat = new MarketplaceVat_Detail();
               if (companyID > 0)
               {
                   // Reads app_configuration_settings rather than marketplace_vat, so only columns
                   // whose names match MarketplaceVat_Detail properties are filled. With several
                   // active rows for the company, no ORDER BY decides which comes first. A
                   // companyID of zero or less gives an empty object, and an exception gives null
                   // after logging.
                   string sqlString = string.Format(@"SELECT * FROM app_configuration_settings WHERE company_id = {0} AND is_deleted = false AND active = true;", companyID);

                   Vat = QueryContext<MarketplaceVat_Detail>(sqlString).FirstOrDefault();

               }
               return Vat;
           }
           catch (Exception ex)
           {
               ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:VatRepository:GetDefaultVat", "Company ID: " + companyID);
               return null;
           }
       }
    }
}
