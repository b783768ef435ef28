namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Exposes  database values into entity framework LINQ queries.
    /// 
    /// This class is automatically generated
    /// 
    /// Do not edit unless your edits will be preserved 
    /// during the next generation run.
    /// </summary>
    public class person_image
    {
        public string username { get; set; }
        public int image_id { get; set; }
        public byte[] image { get; set; }
        public int person_id { get; set; }
        public byte[] image_thumbnail { get; set; }
        public byte[] image_icon { get; set; }
    }
}
