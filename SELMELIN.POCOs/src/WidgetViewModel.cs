/*
 * Widget configuration together with its display data. IndicatorCriteria selects target and object
 * id lists, an object type and an indicator type. The data list holds actual and target values
 * with labels. WidgetViewModel carries its tracking State through IObjectWithState with no
 * IgnoreMap. Indicator bundles one state, one criteria and one data item for a single indicator.
 */
using System;
using System.Collections.Generic;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class WidgetViewModel : IObjectWithState
    {
        public Int32 widget_id { set; get; }
        public Int32 company_id { set; get; }
        public Int32 person_id { set; get; }
        public String code { set; get; }
        public Int32 app_id { get; set; }
        public IndicatorCriteria indicator_criteria { set; get; }
        public string layout_view { set; get; }
        public WidgetContext context_id { set; get; }
        public WidgetType type_id { set; get; }
        public String title { set; get; }
        public String content { set; get; }
        /// <summary>
        /// The list is not created here, so it stays null until assigned.
        /// </summary>
        public List<IndicatorData> data { set; get; }
        public State State { set; get; }
    }

    public class Indicator
    {
        public int indicator_id { get; set; }
        public IndicatorState state { set; get; }
        public IndicatorCriteria criteria { set; get; }
        public IndicatorData data { set; get; }
    }

    public class IndicatorData
    {
        /// <summary>
        /// actual_value and target_value are stored side by side, and nothing here derives one from
        /// the other.
        /// </summary>
        public decimal actual_value { set; get; }
        public decimal target_value { set; get; }
        public string label { get; set; }
    }

    public class IndicatorCriteria
    {
        /// <summary>
        /// Both id lists stay null until assigned.
        /// </summary>
        public List<int> target_id_list { get; set; }
        public List<int> object_id_list { get; set; }
        public SystemEntityType object_type { get; set; }
        public IndicatorType indicator { get; set; }
    }
}
