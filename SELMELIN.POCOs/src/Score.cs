/*
 * Holds one KPI score row for a scorecard period: the value entered, its target, the percentage
 * and points beside them, plus titles, codes and the table row the score belongs to. PersonScore
 * and StoreScore derive from it without adding members, so these properties are the whole shape of
 * both.
 */
using System;

namespace SELMELIN.POCOs
{
    public class Score
    {
        public string title
        {
            get;
            set;
        }
        public int scorecard_id
        {
            get;
            set;
        }
        public int category_id
        {
            get;
            set;
        }

        public int kpi_id
        {
            get;
            set;
        }

        public string categorytitle
        {
            get;
            set;
        }
        public string kpititle
        {
            get;
            set;
        }
        /// <summary>
        /// table_id, table_code and table_description name the row a score belongs to without
        /// saying what kind of row it is; StoreScoreMap fills them from same-named columns of a
        /// store view.
        /// </summary>
        public int table_id
        {
            get;
            set;
        }
        public string table_code
        {
            get;
            set;
        }
        public string table_description
        {
            get;
            set;
        }
        public decimal value
        {
            get;
            set;
        }
        public int value_id
        {
            get;
            set;
        }
        public decimal target
        {
            get;
            set;
        }
        public decimal percentage
        {
            get;
            set;
        }
        public int points
        {
            get;
            set;
        }
        public int targetpoints
        {
            get;
            set;
        }
        public int valuetype
        {
            get;
            set;
        }
        public string kpi_code
        {
            get;
            set;
        }
        public string valuetypedescr
        {
            get;
            set;
        }
        public int company_id
        {
            get;
            set;
        }
        /// <summary>
        /// In StoreScoreMap, month and year are marked Ignore along with color and
        /// has_whatif_changes, rather than being bound to a column.
        /// </summary>
        public int month
        {
            get;
            set;
        }
        public int year
        {
            get;
            set;
        }
        public DateTime last_update
        {
            get;
            set;
        }
        public string period_code
        {
            get;
            set;
        }
        public int period_id
        {
            get;
            set;
        }

        public string color
        {
            get;
            set;
        }

        public bool has_whatif_changes
        {
            get;
            set;
        }

    }
}
