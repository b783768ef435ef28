namespace SELMELIN.POCOs.Campaign
{
    /// <summary>
    /// Read-only projection of a person with an image path and a counter.
    /// </summary>
    public class PersonImageThumb
    {
        /// <summary>
        ///person id
        /// </summary>
        public int person_id { get; set; }
        /// <summary>
        /// image url relative path
        /// </summary>
        public string image { get; set; }
        /// <summary>
        /// number of time the person was given the task
        /// </summary>
        public int counter { get; set; }
        /// <summary>
        /// person name
        /// </summary>
        public string full_name { get; set; }
    }
}
