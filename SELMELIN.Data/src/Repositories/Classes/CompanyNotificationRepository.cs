/*
 * Reads and writes notification rows for one company, which is fixed when the repository is built.
 * The select and count statements call the search_company_notification database function with that
 * company id inserted into the text. Insert, update and delete work directly on the
 * company_notification table through named parameters. Each SQL property builds its text again on
 * every read, so the company field is the only state the queries share.
 */
using System;
using System.Linq;

using SynoTo.Data.Dapper;

using SELMELIN.POCOs.Notifications;


namespace SELMELIN.Data.Repositories.Classes
{
	public class CompanyNotificationRepository : DapperRepository<CompanyNotification>
	{
		/// <summary>
		/// Company id inserted into the select and count SQL; only the constructors assign it.
		/// </summary>
		private int company;

		public CompanyNotificationRepository(string connstr, string providerName, string keyColumn, int company)
			: base(connstr, providerName, keyColumn)
		{
			this.company = company;
		}

		public CompanyNotificationRepository(DapperContext ctx, string keyColumn, int company)
			: base(ctx, keyColumn)
		{
			this.company = company;
		}


		#region Queries
		public override string selectSql
		{
			get
			{
				// Only {0} is replaced, so company 7 gives search_company_notification(7) and the
				// other brace tokens stay as they are; id is returned twice, once cast to text as
				// app_notification_code.
				return @"select id,cast(id as varchar) as app_notification_code,app_code,app_notification_title,title,description,active,app_notification_type,company_id,create_date,last_update,create_user,last_user,company_notification_id,notif_send_type from search_company_notification({0}) {where} {orderby} {page_limit} {page_offset};".Replace("{0}", company.ToString());
			}
		}

		public override string countSql
		{
			get
			{
				// Counts every row the function returns for the company and has no {where}, so
				// filters used on the select do not narrow this count.
				return @"SELECT count(id) from search_company_notification({0});".Replace("{0}", company.ToString());
			}
		}

		public override string insertSql
		{
			get
			{

				// The entity's app_notification_type value fills the notification_type column, and
				// both timestamps come from the database clock.
				return @"INSERT INTO company_notification(title,description,active,notification_type,company_id,create_date,last_update,create_user,last_user)
						VALUES (:title, :description, :active,:app_notification_type,:company_id, now(), now(), :create_user, :last_user)
                        RETURNING id,title,description,active,notification_type,company_id,create_date,last_update,create_user,last_user;";
			}
		}

		public override string updateSql
		{
			get
			{
				// The row is matched by company_notification_id rather than id, and last_update is
				// taken from the caller instead of now().
				return @"UPDATE company_notification
							    SET	title=:title,
			                        description=:description,
								    active=:active,
								    notification_type=:app_notification_type,
                                    last_update=:last_update
							    WHERE id=:company_notification_id;";
			}
		}

		public override string deleteSql
		{
			get
			{
				return @"delete from company_notification
                         where id=:company_notification_id;";
			}
		}


		#endregion
	}
}
