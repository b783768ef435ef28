/*
 * Page model for a salesman target page that derives today's submission deadline from
 * StoreTarget.submit_until_descr, read as hour and minute text separated by a colon.
 */
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;

namespace SELMELIN.Data.Data_POCOS
{
    public class TargetsSalesmenPrVM : BasePageConfig
    {
        public string VmObjectSalesmanTargetInfo { get; set; }
        public StoreTarget StoreTarget { get; set; }
        public List<Generic_ListItem> Folders { get; set; }
        public bool AllowChanges { get; set; }
        public List<string> AvailableTabs { get; set; } 
        public string PageSize { get; set; }
        public string ChosenFolder { get; set; }

        /// <summary>
        /// Each read parses submit_until_descr again; "18:30" gives Hours 18 and Minutes 30. A null
        /// StoreTarget, a missing colon or a non-numeric part throws.
        /// </summary>
        public int Hours
        {
            get { return int.Parse(StoreTarget.submit_until_descr.Split(':')[0]); }
        }

        public int Minutes
        {
            get { return int.Parse(StoreTarget.submit_until_descr.Split(':')[1]); }
        }
        /// <summary>
        /// Today's local date at Hours:Minutes:00. An hour above 23 or a minute above 59 makes the
        /// DateTime constructor throw.
        /// </summary>
        public DateTime submitUntil
        {
            get { return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Hours, Minutes, 0); }
        }

    }
}
