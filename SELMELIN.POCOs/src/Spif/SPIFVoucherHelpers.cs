using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Spif
{
    /// <summary>
    /// This is not a real table, only used to keep certain information when inserting the SPIF vouchers
    /// </summary>
    public class SPIFVoucherHelper
    {
        /// <summary>
        /// Gets or sets Condition Type.
        /// </summary>
        public int condition_type { get; set; }
        /// <summary>
        /// Gets or sets Condition Validation Type.
        /// </summary>
        public int condition_validation_type { get; set; }
        /// <summary>
        /// Gets or sets Quantity Limit From.
        /// </summary>
        public decimal quantity_limit_from { get; set; }
        /// <summary>
        /// Gets or sets Quantity Limit To.
        /// </summary>
        public decimal quantity_limit_to { get; set; }
        /// <summary>
        /// Gets or sets Scope.
        /// </summary>
        public int scope { get; set; }
    }

    /// <summary>
    /// Not a real table, keeps the running totals of an employee while rewards are calculated
    /// </summary>
    public class RewardCalcHelper
    {
        /// <summary>
        /// Gets or sets Employee Code.
        /// </summary>
        public string employee_code { get; set; }
        /// <summary>
        /// Gets or sets Net Sales.
        /// </summary>
        public decimal net_sales { get; set; }
        /// <summary>
        /// Gets or sets the number of passed conditions.
        /// </summary>
        public int passedCount { get; set; }
        /// <summary>
        /// Gets or sets Total Reward.
        /// </summary>
        public decimal total_reward { get; set; }

        /// <summary>
        /// Starts every total at zero and the code at an empty string, so running sums can be added
        /// to at once without a null check.
        /// </summary>
        public RewardCalcHelper()
        {
            employee_code = "";
            net_sales = 0m;
            passedCount = 0;
            total_reward = 0m;
        }
    }
}
