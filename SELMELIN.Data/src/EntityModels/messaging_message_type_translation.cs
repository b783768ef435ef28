namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Gives the display name of a message type in one language, keyed by type_id.
    /// </summary>
    public class messaging_message_type_translation
    {
        public int type_id { get; set; }
        public string language { get; set; }
        public string type_name { get; set; }
    }
}
