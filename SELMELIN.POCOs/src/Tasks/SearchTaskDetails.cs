/*
 * Pairs a list of support materials with a list of task details. The empty constructor leaves both
 * lists null, so callers must assign them before use.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Tasks
{
    public class SearchTaskDetails
    {
        public List<TaskActionSupportMaterialView> SupportMaterials { get; set; }
        public List<TaskDetailDTO> Tasks { get; set; }


        public SearchTaskDetails()
        {

        }

    }
}
