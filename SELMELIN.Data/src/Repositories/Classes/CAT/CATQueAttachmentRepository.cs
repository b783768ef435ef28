/*
 * Reads and writes question attachments in CAT_question_attachment through the Dapper base
 * repository, which is given SQL texts for insert, select and update, while count and delete are
 * refused. getProductImages runs its own query for one company and CAT id and turns the stored
 * bytes into a base64 data URI that can serve directly as an image source.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
	public class CATQueAttachmentRepository : DapperRepository<CATQuestionAttachment>
	{
		#region MAIN
		public CATQueAttachmentRepository(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn)
		{
		}

		public CATQueAttachmentRepository(DapperContext ctx, string keyColumn)
			: base(ctx, keyColumn)
		{
		}

		/// <summary>
		/// Any base operation that reads countSql or deleteSql throws NotSupportedException, so
		/// counting and hard deleting are not available for this table.
		/// </summary>
		public override string countSql { get { throw new NotSupportedException(); } }
		public override string deleteSql { get { throw new NotSupportedException(); } }
		/// <summary>
		/// create_date and last_update come from the database's now() and is_deleted is fixed to
		/// false, so the entity's values for them are not sent; RETURNING hands back the stored row
		/// with its generated id.
		/// </summary>
		public override string insertSql
		{
			get
			{
				return
				@"INSERT INTO CAT_question_attachment (cat_id, file_extension, file_data, file_name, flag, create_date, create_user, last_update, last_user, company_id, is_deleted)
						VALUES (:cat_id, :file_extension, :file_data, :file_name, :flag, now(), :create_user, now(), :last_user, :company_id, false)
						RETURNING id, cat_id, file_extension, file_data, file_name, flag, create_date, create_user, last_update, last_user, company_id, is_deleted;";
			}
		}
		public override string selectSql
		{
			get
			{
				return
				@"SELECT id, cat_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM CAT_question_attachment {where} {orderby}
                        ";
			}
		}
		/// <summary>
		/// Only the content columns and flag change; the audit columns and is_deleted keep their
		/// stored values, and is_deleted is not returned.
		/// </summary>
		public override string updateSql
		{
			get
			{
				return
				@"UPDATE CAT_question_attachment 
                            SET cat_id=:cat_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                flag=:flag
                         WHERE id=:id
                            RETURNING id, cat_id, file_extension, file_data, file_name, flag, create_date, create_user, last_update, last_user, company_id;";
			}
		}
		#endregion MAIN

		#region OTHER METHODS

		/// <summary>
		/// Returns a fresh CATQueImage with its fields left as constructed when either id is 0 or
		/// no undeleted row matches; with several matches only the first row returned is used. The
		/// prefix is always image/png whatever file_extension holds, and null file_data gives an
		/// empty image string. Example: bytes 01 02 03 become data:image/png;base64,AQID.
		/// </summary>
		public CATQueImage getProductImages(int company_id, int Cat_id)
		{
			CATQueImage CATAttachment = new CATQueImage();
			CATQueImage CATImage = new CATQueImage();
			string sql = string.Empty;
			if ((company_id != 0) && (Cat_id != 0))
			{
				sql = string.Format("SELECT *,id as attachment_id FROM CAT_question_attachment WHERE company_id = {0} AND Cat_id = {1} AND is_deleted = false ", company_id, Cat_id);
				CATAttachment = QueryContext<CATQueImage>(sql).FirstOrDefault();
				if (CATAttachment != null)
				{
					CATImage.attachment_id = CATAttachment.attachment_id;
					CATImage.cat_id = CATAttachment.cat_id;
					CATImage.file_name = CATAttachment.file_name;
					CATImage.image = CATAttachment.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(CATAttachment.file_data) : "";
					CATImage.success = true;
				}
			}
			return CATImage;
		}

		#endregion OTHER METHODS
	}
}
