/*
 * Holds one store's id, description and integer completion percentage, as listed in
 * FlightPlanViewModel.FPActionDetailsStoresCompletion.
 */
namespace SELMELIN.POCOs
{
    public class FPActionDetailsStoreCompletion
    {
        public int store_id { get; set; }
        public string store_description { get; set; }
        public int completion_pct { get; set; }
    }
}
