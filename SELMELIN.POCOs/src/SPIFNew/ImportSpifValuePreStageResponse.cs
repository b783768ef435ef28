/*
 * Holds a Guid token paired with a DateTime time, returned together.
 */
using System;

namespace SELMELIN.POCOs.SpifNew
{
    public class ImportSpifValuePreStageResponse
    {
        public Guid token { get; set; }
        public DateTime time { get; set; }
    }
}
