/*
 * Bundles a task's company roles with its current and former team members, and gives each member
 * the evaluations in which they are the evaluated person. The member lists are kept by reference,
 * so the constructor changes the caller's member objects in place: every member gets a new
 * Evaluations list, and former members may also get a new role_id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.Company;

namespace SELMELIN.POCOs.Team
{
    public class TeamEvaluationDTO
    {
        #region DataBinding

        public int task_id { get; set; }
        public List<CompanyRole> CompanyRoles { get; set; }
        public List<TeamMember> CurrentTeam { get; set; }
        public List<TeamMember> OldTeamMembers { get; set; }
        #endregion

        public TeamEvaluationDTO(Int32 taskID,
                                 List<CompanyRole> compRoles,
                                 List<TeamMember> currentTeam,
                                 List<TeamMember> oldTeamMembers,
                                 List<TeamEvaluation> evals)
        {
            task_id = taskID;
            CompanyRoles = compRoles;
            CurrentTeam = currentTeam;
            OldTeamMembers = oldTeamMembers;
            if (CurrentTeam != null && CurrentTeam.Count > 0)
            {
                CurrentTeam.ForEach(m =>
                {
                    // FindAll returns an empty list, not null, when nothing matches. evals itself
                    // must be non-null whenever either member list has entries.
                    m.Evaluations = evals.FindAll(e =>  m.person_id == e.evaluated_person_id );
                    
                });
            }

            if (OldTeamMembers != null && OldTeamMembers.Count > 0)
            {
                OldTeamMembers.ForEach(m =>
                {
                    m.Evaluations = evals.FindAll(e => m.person_id == e.evaluated_person_id);
                    if (m.Evaluations != null && m.Evaluations.Count > 0)
                    {
                        // A former member takes the role recorded on the first matching
                        // evaluation, in the order evals holds them. A member with no evaluations
                        // keeps its existing role_id.
                        m.role_id = m.Evaluations.First().evaluated_person_role_id;
                    }
                });
            }
        }
    }
}
