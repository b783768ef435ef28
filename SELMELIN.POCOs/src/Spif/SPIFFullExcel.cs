/*
 * Bundles a list of sales ranking rows with a list of voucher rows. Both lists are null until
 * assigned.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Spif
{
    public class SpifFullExcel
    {
        public List<SPIFBasicSalesRanking> SPIFBasicSalesRankingData { get; set; }
        public List<SPIFVoucher> SPIFVoucherData { get; set; }
    }
}
