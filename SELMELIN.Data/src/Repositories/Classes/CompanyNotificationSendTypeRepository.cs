/*
 * Stores, for each company, which send type applies to each notification, in the
 * company_notification_send_type table. The company id given to the constructor is inserted into
 * select and count, so both see only that company's rows. Update and delete find their rows by
 * notif_id together with the company_id in the bound parameters.
 */
using System;
using System.Linq;

using SynoTo.Data.Dapper;

using SELMELIN.POCOs.Notifications;


namespace SELMELIN.Data.Repositories.Classes
{
	class CompanyNotificationSendTypeRepository: DapperRepository<CompanyNotificationSendType>
	{
		/// <summary>
		/// Company id that scopes select and count; for company 3 the select's inner query reads
		/// where company_id=3.
		/// </summary>
		private int company;

		public CompanyNotificationSendTypeRepository(string connstr, string providerName, string keyColumn, int company)
			: base(connstr, providerName, keyColumn)
		{
			this.company = company;
		}

		public CompanyNotificationSendTypeRepository(DapperContext ctx, string keyColumn, int company)
			: base(ctx, keyColumn)
		{
			this.company = company;
		}


		#region Queries
		public override string selectSql
		{
			get
			{
				// Filtering happens in a subquery aliased t, so any {where} or {orderby} text
				// applies only to the company's rows and can name the table's columns unqualified.
				return @"select id,notif_id,notif_send_type,company_id,create_date,last_update,create_user,last_user from (select * from company_notification_send_type where company_id={0}) t {where} {orderby} {page_limit} {page_offset};".Replace("{0}", company.ToString());
			}
		}

		public override string countSql
		{
			get
			{
				return @"SELECT count(id) FROM company_notification_send_type where company_id={0};".Replace("{0}", company.ToString());
				
			}
		}

		public override string insertSql
		{
			get
			{
				return @"INSERT INTO company_notification_send_type(notif_id,notif_send_type,company_id,create_date,last_update,create_user,last_user)
						VALUES (:notif_id, :notif_send_type, :company_id, now(), now(),:create_user, :last_user)
                        RETURNING id, notif_id ,notif_send_type,company_id,create_date,last_update,create_user,last_user;";
				
			}
		}

		public override string updateSql
		{
			get
			{
				// Matches on the pair notif_id and company_id rather than on id, so every row with
				// that pair is changed at once.
				return @"UPDATE company_notification_send_type 
							    SET	notif_send_type_lst=:notif_send_type_lst
							    WHERE notif_id=:notif_id and company_id=:company_id;";
			}
		}

		public override string deleteSql
		{
			get
			{
				// Like the update, this removes every row for the notif_id and company_id pair.
				return @"delete from company_notification_send_type
                         where notif_id=:notif_id and company_id=:company_id;";
			}
		}


		#endregion
	}
}
