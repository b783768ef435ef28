/*
 * Builds the Knockout view-model for QuickResponseCode. It formats three of the dates as text with
 * moment and adds a script that relabels codes that were never used.
 */
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class QuickResponseCodeKo : KoObject<QuickResponseCode>
    {
        public QuickResponseCodeKo()
        {
            ObjectName = "QuickResponseCode";

            // The HH pattern gives a 24-hour clock, which the unused check below
            // matches.
            Map(f => f.create_date).Format("moment(#Data#).format('DD-MM-YYYY HH:mm:ss')");
            Map(f => f.used_date).Format("moment(#Data#).format('DD-MM-YYYY HH:mm:ss')");
            Map(f => f.expire_date).Format("moment(#Data#).format('DD-MM-YYYY HH:mm:ss')");

            // When the formatted used_date equals the fixed timestamp text, both used_date and
            // used_person_username are overwritten with 'Not used' for display.
            Extends = @"
            if(self.used_date() == ""01-01-2001 00:00:00""){ self.used_date('Not used'); self.used_person_username('Not used');};
                ";

            AutoMap();
        }
    }
}
