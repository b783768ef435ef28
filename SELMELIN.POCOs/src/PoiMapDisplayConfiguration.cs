/*
 * Display settings for the points-of-interest map. They cover a clustering switch, size and max
 * zoom level, and a heatmap switch, base value, custom formula, gradient, radius and opacity, held
 * as plain ints and choice lists.
 */
using System.Collections.Generic;
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class PoiMapDisplayConfiguration
    {
        public bool ClusteringEnabled { get; set; }
        public int ClusteringSize { get; set; }
        public int ClusteringMaxZoomLevel { get; set; }

        public bool HeatmapEnabled { get; set; }
        public List<MultipleChoiceItem<string>> HeatmapBaseValue { get; set; }
        public string HeatmapCustomFormula { get; set; }
        public List<MultipleChoiceItem<string>> HeatmapGradient { get; set; }
        public int HeatmapRadius { get; set; }
        public int HeatmapOpacity { get; set; }
    }
}
