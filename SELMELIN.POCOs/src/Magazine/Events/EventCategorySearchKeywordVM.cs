namespace SELMELIN.POCOs.Magazine.Events
{
    /// <summary>
    /// Keyword as shown against an event category in the tree. visible is a view flag with no
    /// column on the join row.
    /// </summary>
    public class EventCategorySearchKeywordVM
    {
        public int id { get; set; }
        public string label { get; set; }
        public string description { get; set; }
        public bool visible { get; set; }
    }
}
