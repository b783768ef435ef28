/*
 * Describes one row of competitor sailing data: rival, ship, ports, route, passenger and vehicle
 * counts, and scheduled versus real dates and times. CompanyCompetitionMap binds each property to
 * a column of the same name in the company_meeting_minutes entity, with record_id as the key, and
 * then calls AutoMap. CompanyCompetitionKo exposes the same class through the KoObject base under
 * the object name "CompanyCompetition".
 */
using System;

using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;
using SELMELIN.POCOs.Knockout;

using Newtonsoft.Json;

namespace SELMELIN.POCOs.Company
{
    public class CompanyCompetition
    {
        /// <summary>
        /// The key is declared twice, by this attribute and by Key() in CompanyCompetitionMap, so a
        /// change to the key must touch both places.
        /// </summary>
        [PrimaryKey]
        public int record_id { get; set; }
        public Guid batch_id { get; set; }
        /// <summary>
        /// action_date_from and action_date_to form a date range held as two separate columns.
        /// </summary>
        public DateTime action_date_from { get; set; }
        public DateTime action_date_to { get; set; }
        public string rival { get; set; }
        public string ship { get; set; }
        public string port_from { get; set; }
        public string port_to { get; set; }
        /// <summary>
        /// number_of_routes is an int count, unlike the string number_of_route below; the two are
        /// separate columns and must not be merged.
        /// </summary>
        public int number_of_routes { get; set; }
        public int number_of_passengers { get; set; }
        public int number_of_small_cars { get; set; }
        public int number_of_big_cars { get; set; }
        public int number_of_tracks { get; set; }
        public int number_of_bikes { get; set; }
        /// <summary>
        /// This is a string, so any value stored here is kept as text rather than as a number.
        /// </summary>
        public string number_of_route { get; set; }
        public DateTime scheduled_date { get; set; }
        public DateTime real_date { get; set; }
        /// <summary>
        /// Times of day are held as TimeSpan values, apart from the dates in scheduled_date and
        /// real_date.
        /// </summary>
        public TimeSpan scheduled_depart_time { get; set; }
        public TimeSpan scheduled_arrive_time { get; set; }
        public TimeSpan real_depart_time { get; set; }
        public TimeSpan real_arrive_time { get; set; }
        /// <summary>
        /// is_deleted is an ordinary mapped column, and nothing in this class or its map filters
        /// rows on it.
        /// </summary>
        public bool is_deleted { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_used { get; set; }

    }
    
    public class CompanyCompetitionMap : EntityMap<CompanyCompetition>
    {
       public CompanyCompetitionMap()
        {
            // The entity name is company_meeting_minutes rather than a name built from the class,
            // so every read and write of this class goes through that entity.
            EntityName = "company_meeting_minutes";
            // record_id is mapped as the key and read-only, matching the [PrimaryKey] attribute on
            // the class.
            Map(f => f.record_id).Column("record_id").Key().ReadOnly();
            Map(f => f.batch_id).Column("batch_id");
            Map(f => f.action_date_from).Column("action_date_from");
            Map(f => f.action_date_to).Column("action_date_to");
            Map(f => f.rival).Column("rival");
            Map(f => f.ship).Column("ship");
            Map(f => f.port_from).Column("port_from");
            Map(f => f.port_to).Column("port_to");
            Map(f => f.number_of_routes).Column("number_of_routes");
            Map(f => f.number_of_passengers).Column("number_of_passengers");
            Map(f => f.number_of_small_cars).Column("number_of_small_cars");
            Map(f => f.number_of_big_cars).Column("number_of_big_cars");
            Map(f => f.number_of_tracks).Column("number_of_tracks");
            Map(f => f.number_of_bikes).Column("number_of_bikes");
            Map(f => f.number_of_route).Column("number_of_route");
            Map(f => f.scheduled_date).Column("scheduled_date");
            Map(f => f.real_date).Column("real_date");
            Map(f => f.scheduled_depart_time).Column("scheduled_depart_time");
            Map(f => f.scheduled_arrive_time).Column("scheduled_arrive_time");
            Map(f => f.real_depart_time).Column("real_depart_time");
            Map(f => f.real_arrive_time).Column("real_arrive_time");
            Map(f => f.is_deleted).Column("is_deleted");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.is_used).Column("is_used");
            // AutoMap runs after all the explicit Map calls.
            AutoMap();
        }
    }
    
    public class CompanyCompetitionKo : KoObject<CompanyCompetition>
    {
    
        public CompanyCompetitionKo()
        {
            // ObjectName repeats the class name as a string, so renaming the class does not change
            // it.
            ObjectName = "CompanyCompetition";

            AutoMap();
        }
    }
    
}
