/*
 * Holds a single default pharmacy id as an int, which reads as 0 until set.
 */
using BTInfra.Data;
using AutoMapper;

namespace SELMELIN.POCOs.MyWallet
{
    public class persondetails
    {
        public int default_pharmacy_id { get; set; }
    }


}
