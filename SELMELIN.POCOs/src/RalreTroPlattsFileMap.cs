/*
 * Maps RalreTroPlattsFile to company_ralretro_platts_files, with file_id as the read-only key.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
    public class RalreTroPlattsFileMap : EntityMap<RalreTroPlattsFile>
    {
        public RalreTroPlattsFileMap()
        {
            EntityName = "company_ralretro_platts_files";
            Map(f => f.file_id).Column("file_id").Key().ReadOnly();
            // platts_id is a plain column here and not a key, so the map itself does not limit one
            // file to each platts row.
            Map(f => f.platts_id).Column("platts_id");
            // The byte array property is bound straight to the file column.
            Map(f => f.file).Column("file");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.file_extension).Column("file_extension");
            AutoMap();
        }
    }
}
