/*
 * Holds a compact task summary (id, title, priority, status, company) and implements
 * IObjectWithState, so the summary carries a State alongside its data.
 */
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.Tasks
{
    public class SearchCompanyTask : IObjectWithState
    {
        public int task_id { get; set; }
        public string title { get; set; }
        public int priority { get; set; }
        public int status { get; set; }
        public int company_id { get; set; }

        /// <summary>
        /// IgnoreMap keeps State out of AutoMapper mappings, so mapped instances never get it
        /// filled in.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public SearchCompanyTask()
        {

        }
    }
}
