/*
 * Maps PYABatchImport to the pya_batch_import entity. The batch_id column is set up specially, and
 * the rest is automapped.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class PYABatchImportMap : EntityMap<PYABatchImport>
    {
        /// <summary>
        /// Maps PYABatchImports
        /// </summary>
        public PYABatchImportMap() {

            EntityName = "pya_batch_import";

            // Marks batch_id as key and read-only. It is also the first sort column, descending,
            // so the highest batch ids come first.
            Map(f => f.batch_id).Column("batch_id").Key().ReadOnly().OrderBy(dbSortDirection.DESC, orderPosition: 0);

            AutoMap();
        }
    }
}
