/*
 * Carries the new start, end and finalize dates for one SPIF; each date may be null.
 */
using System;

namespace SELMELIN.POCOs
{
    public class SPIFUpdateFieldsDTO
    {
        public int spif_id { get; set; }
        public DateTime? new_start_date { get; set; }
        public DateTime? new_end_date { get; set; }
        public DateTime? new_finalize_date { get; set; }
    }
}
