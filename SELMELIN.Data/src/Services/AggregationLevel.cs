/*
 * Per-day or per-hour grouping, in Selmelin.Data.Services, a namespace separate from
 * SELMELIN.Data.
 */
namespace Selmelin.Data.Services
{
    public enum AggregationLevel
    {
        undefined = 0,
        Per_Day = 1,
        Per_Hour = 2
    }
}
