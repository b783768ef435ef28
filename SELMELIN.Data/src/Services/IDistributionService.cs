using System;
using System.Collections.Generic;

namespace SELMELIN.Data.Services
{
    /// <summary>
    /// The interface is internal, so it is visible only inside this assembly. LoadDataSource must
    /// be called before mapTargets so there is data to map.
    /// </summary>
    interface IDistributionService<SourceType,TargetType>
    {
        // method to load data
        void LoadDataSource(List<SourceType> src);

        // method to perform distrbiution logic
        DistributionResults<TargetType> mapTargets();

        //method to log Exceptions
        void LogException(Exception ex, string extras);

        //check for errors in inputs and return the messgaes back to callers
        List<string> checkForValidInputs();

        //Log info a source wants to log itself 
        void LogInfo(string brief, string details);

        // Log information that is not exceptions but can be come some other form of notification 
        void LogInfo(string brief, List<string> details);

    }
}
