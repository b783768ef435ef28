/*
 * Wraps one TeamTaskGroupedDTO and a list of them; State is skipped by AutoMapper.
 */
using AutoMapper;
using BTInfra.Data;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Tasks
{

    public class TeamTaskGroupedViewFullDTO : IObjectWithState
    {
        public TeamTaskGroupedDTO TaskViewDTO { get; set; }
        public List<TeamTaskGroupedDTO> ListTaskViewDTO { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }


}
