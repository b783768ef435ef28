namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Defines a message folder for a message type, with a code, a description and an active flag
    /// held as an int.
    /// </summary>
    public class messaging_folder
    {
        public int folder_id { get; set; }
        public int message_type { get; set; }
        public string folder_code { get; set; }
        public int active { get; set; }
        public string folder_description { get; set; }
        
    }
}
