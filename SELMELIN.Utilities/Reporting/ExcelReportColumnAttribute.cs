using System;

namespace SELMELIN.Utilities.Reporting
{
    /// <summary>
    /// Marks a property as a column of the sheet that ExcelReport writes: columnName is the
    /// header text and position the zero-based place of the column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ExcelReportColumnAttribute : Attribute
    {
        public string columnName;
        public int position;
    }
}
