namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Gives the display name of a folder in one language, keyed by folder_id.
    /// </summary>
    public class messaging_folder_translation
    {
        public int folder_id { get; set; }
        public string language { get; set; }
        public string folder_name { get; set; }
    }
}
