/*
 * Maps the cat_result_slab table, whose rows carry a title, a remark and less_than and
 * greater_than values, through the Dapper base repository. UpsertCATResultSlab chooses insert or
 * update by id and stamps the audit fields, and DeleteCATResultSlab marks a row deleted instead of
 * removing it as deleteSql does.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATResultSlabRepository: DapperRepository<CATResultSlab>
    {
        #region MAIN

        public CATResultSlabRepository(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn)
		{
        }

        public CATResultSlabRepository(DapperContext ctx, string keyColumn)
			: base(ctx, keyColumn)
		{
        }

        /// <summary>
        /// No is_deleted filter is built in, so soft-deleted slabs come back unless the {where}
        /// clause excludes them.
        /// </summary>
        public override string selectSql { get { return @"SELECT	* FROM cat_result_slab {where} {orderby} {page_offset} {page_limit};"; } }

        public override string countSql { get { return @"SELECT count(id) FROM cat_result_slab {where};"; } }

        public override string insertSql { get { return @"INSERT INTO cat_result_slab(title,description,less_than,greater_than,remark,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:description,:less_than,:greater_than,:remark,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,description,less_than,greater_than,remark,create_date,create_user,last_update,last_user,company_id,is_deleted;"; } }

        /// <summary>
        /// The audit columns, company_id and is_deleted are not written, so an update neither
        /// records last_user nor restores a deleted slab.
        /// </summary>
        public override string updateSql
		{
			get
			{
				return
				@"UPDATE cat_result_slab 
                            SET title=:title,
                                description=:description,
                                less_than=:less_than,
                                greater_than=:greater_than,
                                remark=:remark
                         WHERE id=:id
                            RETURNING id,title,description,less_than,greater_than,remark,create_date,create_user,last_update,last_user,company_id,is_deleted;";
			}
		}

        public override string deleteSql { get { return @"DELETE FROM cat_result_slab WHERE id=:id;"; } }

        #endregion MAIN

        #region OTHER METHODS

        /// <summary>
        /// An id of 0 means a new slab and any other id updates that row; the caller's data object
        /// receives the audit values in both branches.
        /// </summary>
        public CATResultSlabDetail UpsertCATResultSlab(CATResultSlabDetail data, int personID, int companyID)
        {
            CATResultSlab detail = new CATResultSlab();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                detail = new CATResultSlab(data);
                detail = this.Insert(detail);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                detail = new CATResultSlab(data);
                detail = this.Update(detail);
            }
            return new CATResultSlabDetail(detail);
        }

        /// <summary>
        /// Unlike the choice repositories there is no is_deleted = false guard, so a repeat call
        /// updates the row again; the id is returned either way and 0 runs nothing.
        /// </summary>
        public int DeleteCATResultSlab(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                query = string.Format("UPDATE cat_result_slab SET is_deleted = true WHERE id = {0};", id);
                this.ExecuteQuery(query);
            }

            return id;
        }

        #endregion OTHER METHODS
    }
}
