/*
 * Lists a KPI by id and description, with four flags for which Excel import kinds it allows:
 * period actual, period target, quarter actual and quarter target.
 */
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class ScorecardKPIExcelImportList
    {
        /// <summary>
        /// Each private field backs exactly one public property whose get and set do nothing else,
        /// so every flag is false until set.
        /// </summary>
        private int _id;
        private string _description;
        private bool _AllowExcelImport_PeriodActual;
        private bool _AllowExcelImport_PeriodTarget;
        private bool _AllowExcelImport_QuarterActual;
        private bool _AllowExcelImport_QuarterTarget;

        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string description
        {
            get { return _description; }
            set { _description = value; }
        }

        public bool AllowExcelImport_PeriodActual
        {
            get { return _AllowExcelImport_PeriodActual; }
            set { _AllowExcelImport_PeriodActual = value; }
        }

        public bool AllowExcelImport_PeriodTarget
        {
            get { return _AllowExcelImport_PeriodTarget; }
            set { _AllowExcelImport_PeriodTarget = value; }
        }

        public bool AllowExcelImport_QuarterActual
        {
            get { return _AllowExcelImport_QuarterActual; }
            set { _AllowExcelImport_QuarterActual = value; }

        }
        public bool AllowExcelImport_QuarterTarget
        {
            get { return _AllowExcelImport_QuarterTarget; }
            set { _AllowExcelImport_QuarterTarget = value; }

        }
    }
}
