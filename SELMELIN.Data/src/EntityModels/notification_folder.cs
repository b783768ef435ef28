namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Defines a notification folder with a code, a description and an active flag held as an int.
    /// </summary>
    public class notification_folder
    {
        public int folder_id { get; set; }
        public string folder_code { get; set; }
        public int active { get; set; }
        public string folder_description { get; set; }
    }
}
