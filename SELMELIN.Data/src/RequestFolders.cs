
/*
 * Maps a join of sys_request_folder with its translation table, where column names carry the
 * aliases st and tt. Each instance is one folder in one language.
 */
namespace SELMELIN.Data
{
    [TableName("sys_request_folder st join sys_request_folder_translation tt on tt.folder_id=st.folder_id", true, true, true)]
    public class RequestFolders
    {
        [Column("st.folder_id", true, false, false, true)]
        public int id { get; set; }

        [Column("tt.folder_name", false, false, false, true)]
        public string description { get; set; }

        [Column("st.folder_code", false, false, false, true)]
        public string code { get; set; }

        /// <summary>
        /// Folders with several translations appear once per language, so filtering on this column
        /// selects a single language.
        /// </summary>
        [Column("tt.language", false, false, false, true)]
        public string languagecode { get; set; }

        [Column("st.orderby", false, false, false, true)]
        public int orderby { get; set; }
    }
}
