namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Keyword as shown against a search category in the tree. visible is a view flag with no
    /// column on the join row.
    /// </summary>
    public class CategorySearchKeywordVM
    {
        public int id { get; set; }
        public string label { get; set; }
        public string description { get; set; }
        public bool visible { get; set; }
    }
}
