namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Defines a message type with a code, a description and an active flag held as an int.
    /// </summary>
    public class messaging_message_type
    {
        public int type_id { get; set; }
        public string type_code { get; set; }
        public string type_description { get; set; }
        public int active { get; set; }
    }
}
