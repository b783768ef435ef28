/*
 * Groups one company period template header with its list of periods.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class PeriodTemplateInfo
    {
        public SELMELIN.POCOs.Company.PeriodTemplate Header { get; set; }
        public List<SELMELIN.POCOs.Company.PeriodTemplatePeriods> Periods { get; set; }
    }
}
