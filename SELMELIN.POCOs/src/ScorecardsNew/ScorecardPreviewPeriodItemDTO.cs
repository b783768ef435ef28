/*
 * Describes one period in a preview: id, title, a date_from and date_to pair, a period_quartal id
 * and title, and an item_type number.
 */
using System;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardPreviewPeriodItemDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public DateTime date_from { get; set; }
        public DateTime date_to { get; set; }
        public int period_quartal_id { get; set; }
        public string period_quartal_title { get; set; }
        public int item_type { get; set; }
    }
}
