namespace SelmeLin.Utilities.Services
{
    /// <summary>
    /// One page of results for a grid: the number of pages, the number of rows in all and the
    /// rows of the page.
    /// </summary>
    public class k<TPages, TRecords, TData>
    {
        public TPages totalPages { get; set; }
        public TRecords totalRecords { get; set; }
        public TData data { get; set; }

        public k(TPages totalPages, TRecords totalRecords, TData data)
        {
            this.totalPages = totalPages;
            this.totalRecords = totalRecords;
            this.data = data;
        }
    }
}
