/*
 * Defines a company's cron schedule record and maps it onto the company_cron_schedule table. Every
 * property is mapped to a column of the same name before AutoMap runs, and schedule_id is flagged
 * as the read-only key. The audit columns create_date, create_user, last_update and last_user
 * match those on SelmelinBaseEntity, but this type declares its own copies instead of inheriting
 * them.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// This class does not derive from SelmelinBaseEntity and has no create_time or last_time, so
    /// UpSert's stamping of those fields needs the properties to exist on the object it is given.
    /// </summary>
    public class CompanyCronSchedule
    {

        
		public int schedule_id{get;set;}
		
		public string description{get;set;}
		
		public string cron_trigger{get;set;}
		
		public bool is_active{get;set;}
		
		public System.DateTime start_date{get;set;}
		
		/// <summary>
		/// Nullable, so a schedule can be stored with no end date.
		/// </summary>
		public Nullable<System.DateTime> end_date{get;set;}
		
		public int company_id{get;set;}
		
		public System.DateTime create_date{get;set;}
		
		public int create_user{get;set;}
		
		public System.DateTime last_update{get;set;}
		
		public int last_user{get;set;}
		
		public string title{get;set;}
		
		public string comments{get;set;}
		
		public string code{get;set;}
		
		public int yearly_count{get;set;}


    }

    /// <summary>
    /// Column mapping for CompanyCronSchedule: each lambda selects a property, and Column names the
    /// table column it maps to.
    /// </summary>
    public class CompanyCronScheduleMap : EntityMap<CompanyCronSchedule>
    {
        public CompanyCronScheduleMap()
        {
            EntityName = "company_cron_schedule";          
			

            // The key is the only column marked read-only in this map.
            Map(f => f.schedule_id).Column("schedule_id").ReadOnly().Key();	

            Map(f => f.description).Column("description");	

            Map(f => f.cron_trigger).Column("cron_trigger");	

            Map(f => f.is_active).Column("is_active");	

            Map(f => f.start_date).Column("start_date");	

            Map(f => f.end_date).Column("end_date");	

            Map(f => f.company_id).Column("company_id");	

            Map(f => f.create_date).Column("create_date");	

            Map(f => f.create_user).Column("create_user");	

            Map(f => f.last_update).Column("last_update");	

            Map(f => f.last_user).Column("last_user");	

            Map(f => f.title).Column("title");	

            Map(f => f.comments).Column("comments");	

            Map(f => f.code).Column("code");	

            Map(f => f.yearly_count).Column("yearly_count");	


            AutoMap();
        }
    }

}
