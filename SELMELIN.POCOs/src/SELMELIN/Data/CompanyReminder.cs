using BTInfra.Data;
using System;

namespace SELMELIN.Data
{
    /// <summary>
    /// Reminder definition per company; module, entity, reminder_event and type together select
    /// what the reminder applies to.
    /// </summary>
    public class CompanyReminder : IObjectWithState
    {
        public int reminder_id { get; set; }

        public string code { get; set; }

        public string title { get; set; }

        public int days { get; set; }

        public int hours { get; set; }

        public DateTime create_date { get; set; }

        public DateTime last_date { get; set; }

        public int create_user { get; set; }

        public int last_user { get; set; }

        public int module { get; set; }

        public int entity { get; set; }

        public int reminder_event { get; set; }

        public int type { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Sets the audit fields for a new or an updated reminder
        /// </summary>
        /// <param name="company_id"></param>
        /// <param name="current_user"></param>
        public void setAuditFields(int company_id, int current_user)
        {
            //in case of update, the rowfield variable should contain the value
            if (this.reminder_id != 0)
            {
                // On update the create fields and company_id are left as loaded, so the object
                // must come from storage with them filled in.
                this.last_date = DateTime.Now;
                this.last_user = current_user;
                //createdAt and createby are not necessary for modification

            }
            else
            {
                // DateTime.Now is read once per field, so create_date and last_date can differ by
                // a few ticks.
                this.create_date = DateTime.Now;
                this.create_user = current_user;
                this.last_date = DateTime.Now;
                this.last_user = current_user;
                this.company_id = company_id;
            }
        }

    }
}
