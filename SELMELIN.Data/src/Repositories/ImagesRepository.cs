/*
 * Maps the images table for the shared Dapper repository base, where each property supplies an SQL
 * template the base fills in and runs, with {where} and {orderby} placeholders in the select and
 * count texts. Inserts take both create_date and last_update from the database's now() and hand
 * back the new row's generated id through RETURNING. Deletes remove the row outright by id rather
 * than flagging it.
 */
using SELMELIN.POCOs;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Profile;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    public class ImagesRepository : DapperRepository<Images>
    {
        public ImagesRepository(string connstr, string providerName, string keyColumn)
           : base(connstr, providerName, keyColumn) { }

        public ImagesRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Every selected row carries the full image column, so listing many rows also
                // reads their stored image data.
                return @" SELECT id,image,file_name,file_extension,create_date,create_user,last_update,last_user,company_id
                        FROM images {where} {orderby} "
                    ;
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM images {where} {orderby} "
                    ;
            }
        }

        public override string insertSql
        {
            get
            {
                return $@"   INSERT INTO images(image,file_name,file_extension,create_date,create_user,last_update,last_user,company_id) 
                            VALUES (:image,:file_name,:file_extension,now(),:create_user,now(),:last_user,:company_id)
                            RETURNING id,image,file_name,create_date,create_user,last_update,last_user,company_id
                             "
                    ;
            }
        }

        public override string updateSql
        {
            get
            {
                return @"";
            }
        }

        public override string deleteSql
        {
            get
            {
                return $@"
                    DELETE FROM images WHERE id = :id
                ";
            }
        }
    }
}
