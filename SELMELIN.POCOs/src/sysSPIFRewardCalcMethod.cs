using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Lookup of reward calculation methods. Only rows with active set apply.
    /// </summary>
    public class sysSPIFRewardCalcMethod
    {
        [PrimaryKey]
        public int calculation_method_id { get; set; } // Reward Calculation Method id
        public string description { get; set; } // Reward Calculation Method description  
        public bool active { get; set; }

    }
}
