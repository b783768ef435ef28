/*
 * Holds one person's wallet totals and maps them to spif_wallet_total, keyed by spif_total_id. The
 * totals come in two sets, locked and trend. Each set is split into points, tickets, money and
 * awards. Tickets are int, while points, money and awards are decimal. The map lists every column
 * by name, adds the audit columns and spif_total_type, then calls AutoMap.
 */
using SELMELIN.POCOs.Helpers;
using System;
using System.Linq;

namespace SELMELIN.POCOs.Spif
{
    public class SPIFTotal
    {
        
        public int spif_total_id { get; set; }

        public int person_id { get; set; }

        public decimal total_locked_points { get; set; }

        /// <summary>
        /// Ticket totals are whole numbers, unlike the decimal points, money and awards totals
        /// beside them.
        /// </summary>
        public int total_locked_tickets { get; set; }

        public decimal total_locked_money { get; set; }

        public decimal total_locked_awards { get; set; }

        public decimal total_trend_points { get; set; }

        public int total_trend_tickets { get; set; }

        public decimal total_trend_money { get; set; }

        public decimal total_trend_awards { get; set; }

        public DateTime create_date { get; set; }

        public DateTime last_date { get; set; }

        public int create_user { get; set; }

        public int last_user { get; set; }
        /// <summary>
        /// This is a plain int with no values defined in this class, so its meaning rests on the
        /// code that reads and writes it.
        /// </summary>
        public int spif_total_type { get; set; }
    }

    public class SpifTotalMap : Binarytree.Data.Mapping.EntityMap<SPIFTotal>
    {
        public SpifTotalMap()
        {
            EntityName = "spif_wallet_total";
            Map(f => f.spif_total_id).Column("spif_total_id").Key().ReadOnly().OrderBy();
            Map(f => f.person_id).Column("person_id");
            Map(f => f.total_locked_points).Column("total_locked_points");
            Map(f => f.total_locked_tickets).Column("total_locked_tickets");
            Map(f => f.total_locked_money).Column("total_locked_money");
            Map(f => f.total_locked_awards).Column("total_locked_awards");
            Map(f => f.total_trend_points).Column("total_trend_points");
            Map(f => f.total_trend_tickets).Column("total_trend_tickets");
            Map(f => f.total_trend_money).Column("total_trend_money");
            Map(f => f.total_trend_awards).Column("total_trend_awards");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_date).Column("last_date");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.spif_total_type).Column("spif_total_type");
            AutoMap();
        }
    }
}
