using System;

namespace SELMELIN.Utilities.Reporting
{
    /// <summary>
    /// Keeps a property out of the sheet that ExcelReport writes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ExcelReportIgnoreAttribute : Attribute
    {
    }
}
