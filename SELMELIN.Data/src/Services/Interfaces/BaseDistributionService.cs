/*
 * Runs a distribution in a fixed order: LoadDataSource stores the source rows, mapTargets
 * validates them through checkForValidInputs, and only an empty message list lets the derived
 * distFunc run. Failures come back inside DistributionResults rather than as exceptions. The
 * logging helpers tag each entry with the runtime type name of the derived service.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data.Services.Interfaces
{
    /// <summary>
    /// Common frame of a distribution: the source rows are loaded, checked, and handed to the
    /// derived class's distFunc, whose targets come back wrapped in a DistributionResults.
    /// </summary>
    public abstract class BaseDistributionService<SourceType, TargetType> : IDistributionService<SourceType, TargetType>
    {
        public List<SourceType> dataSource { get; set; }

        // the distribution logic of the derived service
        public abstract List<TargetType> distFunc();

        public void LoadDataSource(List<SourceType> src)
        {
            dataSource = src;
        }

        public virtual List<string> checkForValidInputs()
        {
            List<string> messages = new List<string>();
            // A null list and an empty list are both refused, so mapTargets stops here unless
            // LoadDataSource was given at least one row.
            if (dataSource == null || dataSource.Count == 0)
            {
                messages.Add("No data source loaded");
            }
            return messages;
        }

        public DistributionResults<TargetType> mapTargets()
        {
            List<string> messages = checkForValidInputs();
            if (messages.Count > 0)
            {
                return new DistributionResults<TargetType>(messages);
            }
            try
            {
                // Any exception thrown by distFunc is caught below and reported through the
                // message-only constructor.
                return new DistributionResults<TargetType>(true, messages, distFunc());
            }
            catch (Exception ex)
            {
                LogException(ex, "mapTargets");
                return new DistributionResults<TargetType>(ex.Message);
            }
        }

        public void LogException(Exception ex, string extras)
        {
            ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:" + GetType().Name, extras);
        }

        public void LogInfo(string brief, string details)
        {
            ErrorHandler.ErrorLog(brief, "SELMELIN.Data.Services:" + GetType().Name, details);
        }

        public void LogInfo(string brief, List<string> details)
        {
            // Joins the list with "; ", so ["a", "b"] is logged as "a; b".
            LogInfo(brief, string.Join("; ", details));
        }
    }
}
