/*
 * Holds one person's locked target value beside the original target and margin percentage, as a
 * plain data object filled either through its setters or through the five-argument constructor.
 */
#region Imports
using System.Data.SqlClient;
#endregion

namespace SELMELIN.POCOs.Targets
{
    public class LockedTargets
    {
         
        #region Setters and Getters
        public int person_id  {get; set;}
        public string employee_code  {get; set; }
        public decimal locked_target_value { get; set; }
        public decimal original_target { get; set; }
        public decimal original_margin_pct { get; set; }
       
        #endregion
        #region Constructors
        public LockedTargets()
        {

        }

        /// <summary>
        /// Copies each argument into its matching property without any checks, so a null empCode or
        /// a negative target is stored exactly as given.
        /// </summary>
        public LockedTargets(int personID, string empCode, decimal targetVal, decimal originalTarget, decimal marginPct)
        {
            this.person_id = personID;
            this.employee_code = empCode;
            this.locked_target_value = targetVal;
            this.original_target = originalTarget;
            this.original_margin_pct = marginPct;
        }
        #endregion
    }
}
