/*
 * Sets up the client-side Score object so that dates render as UTC day/month/year, value and
 * target render as Greek-locale numbers, and two extra observables are added.
 */
using SELMELIN.POCOs.Knockout;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class ScoreKo : KoObject<Score>
    {
        public ScoreKo(){
            this.ObjectName = "Score";
            
            this.Map(f => f.last_update).Required().Format("moment.utc(#Data#).format('DD/MM/YYYY')");
            // With 'el-GR' and at most two decimals, 1234.567 is shown as "1.234,57".
            this.Map(f => f.value).Format("(#Data#).toLocaleString('el-GR', { maximumFractionDigits: 2 } )");
            this.Map(f => f.target).Format("(#Data#).toLocaleString('el-GR', { maximumFractionDigits: 2 } )");
            // cat_class is built once from category_id, so 3 gives 'grad3', and it does not follow
            // later changes.
            this.Extends = @"
                        self.cat_class = ko.observable('grad' + self.category_id());

                        self.edit_mode = ko.observable(false);
                       ";
            this.AutoMap();

        }        
    }
}
