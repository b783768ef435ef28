using System;

namespace SELMELIN.Data
{
    /// <summary>
    /// Logs a caught exception through ErrorHandler, naming the method that threw it.
    /// </summary>
    public static class ErrorLogger
    {
        public static void ErrorLog(Exception ex, string extras = "")
        {
            string provider = ex.TargetSite == null ? "Data" : "Data:" + ex.TargetSite.DeclaringType?.Name + ":" + ex.TargetSite.Name;
            ErrorHandler.ErrorLog(ex.Message, provider, extras);
        }
    }
}
