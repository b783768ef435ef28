using SELMELIN.POCOs;
using System.Collections.Concurrent;

namespace SELMELIN.Data.Services
{
    /// <summary>
    /// Class responsible for the retrieval and configuration of slewified PCB Indicators 
    /// </summary>
    public class IndicatorService
    {
        /// <summary>
        /// Container holding all the active indicatrs that are being monitored
        /// </summary>
        public ConcurrentDictionary<int, Indicator> ActiveIndicators { get; set; }

        public void RegisterIndicator()
        {

        }

        public void RecalculateIndicators()
        {

        }

        public IndicatorData GetIndicatorData()
        {

            return null;
        }
    }
}
