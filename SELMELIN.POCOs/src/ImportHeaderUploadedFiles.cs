/*
 * Holds one uploaded import file: its batch Guid, file name, raw bytes, entity type number and
 * import date, mapped to import_header_uploaded_files. Columns are mapped without explicit names,
 * and no key is declared.
 */
using Binarytree.Data.Mapping;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    public class ImportHeaderUploadedFiles
    {
        public Guid batch_id { get; set; }

        public string filename { get; set; }

        public byte[] imported_file { get; set; }

        public int entity_type { get; set; }

        public DateTime import_date { get; set; }
    }

    public class ImportHeaderUploadedFilesMap : EntityMap<ImportHeaderUploadedFiles>
    {
        public ImportHeaderUploadedFilesMap()
        {
            EntityName = "import_header_uploaded_files";

            Map(f => f.batch_id);
            Map(f => f.filename);
            Map(f => f.imported_file);
            Map(f => f.entity_type);
            Map(f => f.import_date);

            AutoMap();
        }
    }
}
