/*
 * Holds a person's wallet totals and maps them onto the MyWallet_wallet_data table, whose name
 * does not follow the class name. Money, tickets, points and awards each come in three int
 * columns: secured, current and tendency. All fourteen properties are mapped to columns of the
 * same name before AutoMap runs.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data;
using Binarytree.Data.Enums;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class MyWallet_WalletInstance
    {
        /// <summary>
        /// The map makes person_id the only key, so company_id takes no part in identifying a row
        /// through this mapping.
        /// </summary>
        public int person_id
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
        /// All amounts are int, so money carries no fractional part here, unlike the decimal values
        /// used elsewhere in this namespace.
        /// </summary>
        public int money_secured
        {
            get;
            set;
        }

        public int tickets_secured
        {
            get;
            set;
        }

        public int points_secured
        {
            get;
            set;
        }

        public int awards_secured
        {
            get;
            set;
        }

        public int money_current
        {
            get;
            set;
        }

        public int tickets_current
        {
            get;
            set;
        }

        public int points_current
        {
            get;
            set;
        }

        public int awards_current
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing in this class ties the tendency fields to the secured and current values;
        /// whatever is stored is read back as is.
        /// </summary>
        public int money_tendency
        {
            get;
            set;
        }

        public int tickets_tendency
        {
            get;
            set;
        }

        public int points_tendency
        {
            get;
            set;
        }

        public int awards_tendency
        {
            get;
            set;
        }

        public MyWallet_WalletInstance()
        {
        }
    }

    public class MyWalletWalletInstanceMap : EntityMap<MyWallet_WalletInstance>
    {
        public MyWalletWalletInstanceMap()
        {
            // The table is named for wallet data rather than after the class, so the name must be
            // set here.
            EntityName = "MyWallet_wallet_data";

            #region manual setting required when your field is named differently somewhere
            //See /Data/Mapping/EntityMap.cs to prevent massive inserts and updates not explicitly marked unchanged.
            Map(f => f.person_id).Column("person_id").Key().ReadOnly(dbCommandType.None);
            Map(f => f.company_id).Column("company_id");
            Map(f => f.money_secured).Column("money_secured");
            Map(f => f.tickets_secured).Column("tickets_secured");
            Map(f => f.points_secured).Column("points_secured");
            Map(f => f.awards_secured).Column("awards_secured");
            Map(f => f.money_current).Column("money_current");
            Map(f => f.tickets_current).Column("tickets_current");
            Map(f => f.points_current).Column("points_current");
            Map(f => f.awards_current).Column("awards_current");
            Map(f => f.money_tendency).Column("money_tendency");
            Map(f => f.tickets_tendency).Column("tickets_tendency");
            Map(f => f.points_tendency).Column("points_tendency");
            Map(f => f.awards_tendency).Column("awards_tendency");
            AutoMap(); 

            #endregion
        }
    }
}
