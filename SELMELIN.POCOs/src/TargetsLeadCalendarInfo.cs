/*
 * Holds an appointment count and total value, storing the value as given and reading it back
 * rounded.
 */
namespace SELMELIN.POCOs
{
    public class TargetsLeadCalendarInfo
    {
        public int AppointmentsCount { get; set; }

        private decimal _appointmentsValue { get; set; }        
        public decimal AppointmentsValue
        {
            get
            {
                // decimal.Round with no mode rounds midpoints to even, so 1.2345 reads as 1.234
                // and 1.2355 as 1.236.
                return decimal.Round(_appointmentsValue, 3);
            }
            set
            {
                _appointmentsValue = value;
            }
        }

        public TargetsLeadCalendarInfo(int apCount, decimal totalValue)
        {
            AppointmentsCount = apCount;
            AppointmentsValue = totalValue;
        }
    }
}
