/*
 * Supplies the SQL text that a generic Dapper repository base uses to read, insert and update rows
 * of the marketplace_item_attachment table, mapped to the MarketPlaceItemAttachment POCO. The base
 * class receives the connection details and the key column through either constructor.
 */
using System;
using SynoTo.Data.Dapper;
using SELMELIN.Utilities;
using log4net;

namespace SELMELIN.Data.Repositories.Classes.MarketPlaceItem
{
    public class MarketPlaceItemAttachmentRepository : DapperRepository<SELMELIN.POCOs.MarketPlaceItem.MarketPlaceItemAttachment>
    {
        /// <summary>
        /// Builds from a raw connection string and provider name, and hands keyColumn to the base
        /// unchanged.
        /// </summary>
        public MarketPlaceItemAttachmentRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        /// <summary>
        /// Reuses an existing DapperContext instead of taking connection details.
        /// </summary>
        public MarketPlaceItemAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} tokens make this a template that is not runnable SQL
                // until they are replaced.
                return @"SELECT id, market_place_item_master_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM marketplace_item_attachment {where} {orderby}
                        ";
            }
        }

        public override string countSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public override string insertSql
        {
            get
            {
                // Both timestamps come from now() in the database rather than from parameters,
                // is_deleted always starts false, and RETURNING gives back the stored row with its
                // generated id.
                return @"INSERT INTO marketplace_item_attachment (market_place_item_master_id, file_extension, file_data, file_name, flag, create_date, create_user, last_update, last_user, company_id, is_deleted)
						VALUES (:market_place_item_master_id, :file_extension, :file_data, :file_name, :flag, now(), :create_user, now(), :last_user, :company_id, false)
						RETURNING id, market_place_item_master_id, file_extension, file_data, file_name, flag, create_date, create_user, last_update, last_user, company_id, is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only the content columns and flag change, while the create and audit columns,
                // company_id and is_deleted keep their stored values. is_deleted is also absent
                // from the RETURNING list.
                return @"UPDATE marketplace_item_attachment 
                            SET market_place_item_master_id=:market_place_item_master_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                flag=:flag
                         WHERE id=:id
                            RETURNING id, market_place_item_master_id, file_extension, file_data, file_name, flag, create_date, create_user, last_update, last_user, company_id;";
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }
    }
}
