/*
 * Holds three integers: an item id, a quantity and a reward id. It has no logic, and each value
 * reads as 0 until set.
 */
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class MywalletBalanceDTO
    {
        #region DataProperties
        
        public int item_id  { get; set; }
        public int quantity{ get; set; }
        public int reward_id{ get; set; }
        #endregion

        #region Constructors

        public MywalletBalanceDTO()
        { }

        #endregion

    }
}
