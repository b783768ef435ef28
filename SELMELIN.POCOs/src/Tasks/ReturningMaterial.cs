namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// The bytes of a task material, keyed by its material_id.
    /// </summary>
    public class ReturningMaterial
    {
        public int material_id { get; set; }
        public byte[] file_data { get; set; }
    }
}
