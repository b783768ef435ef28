/*
 * Pairs an integer ref_id with an Enums.CallingView value.
 */
namespace SELMELIN.POCOs
{
    public class ScanOrPasswordConfig
    {
		public int ref_id { get; set; }
		public Enums.CallingView view { get; set; }

	}
}
