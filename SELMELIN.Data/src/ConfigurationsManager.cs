namespace SELMELIN.Data
{
    /// <summary>
    /// Settings the managers compare against; Country holds the spif_country values a SPIF header
    /// carries in its country column.
    /// </summary>
    public static class ConfigurationsManager
    {
        public enum Country
        {
            Greece = 1,
            Cyprus = 2
        }
    }
}
