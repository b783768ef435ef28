/*
 * Response model for one scorecard view, carrying header, scores, KPI constraints, KPIs and
 * categories. It also holds descriptive strings, a ranking, a target count and preformatted chart
 * JSON. Three computed properties derive their values from sc_score. They all switch behaviour
 * when the sum of score percentages exceeds 200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.POCOs
{
    public class ScorecardResponse
    {
        public Scorecard sc_head { get; set; }
        public List<Score> sc_score { get; set; }
        public List<KpiConstraint> kpiconstr { get; set; }
        public List<ScorecardKPI> kpis { get; set; }
        public List<ScorecardKPICategory> sc_categories { get; set; }
        public String StoreDescription { get; set; }
        public String Description { get; set; }
        public DateTime lastUpdate { get; set; }
        public String periodCode { get; set; }
        public String periodDescription { get; set; }
        /// <summary>
        /// Sums the score percentages. Above 200 the sum is halved and divided by 100, giving a
        /// factor: 300 becomes 300 / 2 / 100 = 1.5. At or below 200 the raw sum is returned, so 180
        /// stays 180. A null sc_score gives 0.
        /// </summary>
        public decimal PercentValue
        {
            get
            {
                decimal resp = 0;
                if (sc_score != null)
                {
                    resp = sc_score.Sum(s => s.percentage);
                    if (resp > 200)
                    {
                        resp = (resp / 2) / 100;
                    }
                }
                return resp;
            }
        }
        /// <summary>
        /// Returns the sum of points. Only when the percentage sum passes 200 is it multiplied by
        /// PercentValue and rounded with Math.Round. For example, 40 points with percentages
        /// totalling 300 gives Math.Round(40 × 1.5) = 60.
        /// </summary>
        public decimal GrandTotal
        {
            get
            {
                decimal resp = 0;
                if (sc_score != null)
                {
                    resp = sc_score.Sum(s => s.points);
                    if (sc_score.Sum(s => s.percentage) > 200)
                    {
                        resp = Math.Round(sc_score.Sum(s => s.points) * PercentValue);
                    }
                }
                return resp;
            }
        }

        /// <summary>
        /// Returns "1.00" unless the percentage sum exceeds 200. In that case it returns
        /// PercentValue rounded to two places, with any comma decimal separator from the current
        /// culture turned into a dot.
        /// </summary>
        public string IncrementFactor
        {
            get
            {
                String result = "1.00";
                if (sc_score != null && sc_score.Sum(s => s.percentage) > 200)
                {
                    result = Math.Round(PercentValue, 2).ToString().Replace(",", ".");
                }
                return result;
            }
        }
        public int Ranking { get; set; }

        public int TargetsNumber { get; set; }
        /// <summary>
        /// Both chart fields start non-null, as an empty dictionary and an empty string.
        /// </summary>
        public Dictionary<string, string> chartCategoriesJsonData = new Dictionary<string, string>();
        public string chartGeneralJsonData = "";

    }
}
