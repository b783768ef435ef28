/*
 * Settings passed to an answer-evaluation view. The page id, calling view and reference id come
 * from the constructor, while settings and previousSelectedAnswerValues start null and stay so
 * until assigned. CallingViews is filled by calling ToDictionary on the Undefined member of the
 * CallingView enum.
 */
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class QuestionnaireAnswerEvaluationConfig
    {
        public string pageID { get; set; }
        public SelmelinStoreConfig.SettingsEvaluationConfig settings { get; set; }
        public List<int> previousSelectedAnswerValues { get; set; }

        public Enums.CallingView calling_view { get; set; }
        public Dictionary<string, string> CallingViews { get; set; }
        public int ref_id { get; set; }

        public QuestionnaireAnswerEvaluationConfig(string pageID, Enums.CallingView view, int refID)
        {
            this.pageID = pageID;
            this.settings = null;
            this.previousSelectedAnswerValues = null;
            this.calling_view = view;
            this.CallingViews = Enums.CallingView.Undefined.ToDictionary();
            this.ref_id = refID;
        }
    }
}
