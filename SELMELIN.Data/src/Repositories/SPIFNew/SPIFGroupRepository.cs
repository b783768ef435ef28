/*
 * Maps the spf_spif_group lookup table for the Dapper base repository, with each property giving
 * the SQL for one operation and parameters bound by name from SPIFGroup. Filtering and sorting go
 * through the {where} and {orderby} tokens. Delete is a soft delete that sets is_deleted, and
 * selects do not hide such rows on their own.
 */
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.SpifNew;

namespace SELMELIN.Data.Repositories.SPIFNew
{
    public class SPIFGroupRepository : DapperRepository<SPIFGroup>, ISPIFGroupRepository
    {
        /// <summary>
        /// Can be built either from a connection string and provider, or on an existing
        /// DapperContext so that it shares that context's connection.
        /// </summary>
        public SPIFGroupRepository(string connstr, string providerName, string keyColumn) :base(connstr, providerName, keyColumn) {}
        public SPIFGroupRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) {}

        public override string selectSql {
            get {
                // Returns soft-deleted and all-company rows alike unless {where} restricts them.
                return @"SELECT 
                        id,
	                    code,
	                    description,
	                    create_date,
	                    last_update,
	                    create_user,
	                    last_user,
	                    comment,
                        is_deleted,
	                    company_id
                        FROM spf_spif_group {where} {orderby}";
            }
        }

        public override string countSql {
            get {
                // Uses the same filter token as the select, without ordering, so the number
                // matches the total of filtered rows.
                return @"SELECT count(id) FROM spf_spif_group {where} ";
            }
        }

        public override string insertSql {
            get {
                // The column list leaves out id so the database generates it. RETURNING gives the
                // inserted row back with its id in one round trip.
                return @"INSERT INTO spf_spif_group(
	                        code,
	                        description,
	                        create_date,
	                        last_update,
	                        create_user,
	                        last_user,
	                        comment,
                            is_deleted,
	                        company_id)
                       VALUES (
	                        :code,
	                        :description,
	                        :create_date,
	                        :last_update,
	                        :create_user,
	                        :last_user,
	                        :comment,
                            :is_deleted,
	                        :company_id)
                       RETURNING 
                            id,
	                        code,
	                        description,
	                        create_date,
	                        last_update,
	                        create_user,
	                        last_user,
	                        comment,
                            is_deleted,
	                        company_id";
            }
        }

        public override string updateSql {
            get {
                // Overwrites every column from the object, creation audit fields included, so the
                // caller must pass the stored values for any field it does not mean to change.
                // When no row has :id, nothing is updated and RETURNING is empty.
                return @"UPDATE spf_spif_group
							SET 
	                            code=:code,
	                            description=:description,
	                            create_date=:create_date,
	                            last_update=:last_update,
	                            create_user=:create_user,
	                            last_user=:last_user,
	                            comment=:comment,
                                is_deleted=:is_deleted,
	                            company_id=:company_id
							WHERE 
                                id = :id
							    RETURNING id,
	                            code,
	                            description,
	                            create_date,
	                            last_update,
	                            create_user,
	                            last_user,
	                            comment,
                                is_deleted,
	                            company_id";
            }
        }

        public override string deleteSql {
            get {
                // A soft delete: the row remains with is_deleted set to true. Only :id is bound.
                return @"
                    UPDATE spf_spif_group SET is_deleted = true WHERE id = :id
                ";
            }
        }
    }
}
