/*
 * Holds one row of a person's wallet entry for a competition or activity, and maps it onto the
 * MyWallet_competitions_or_activities table. The map gives each of the eleven properties a column
 * of the same name and marks the row id as the key. It then calls AutoMap for anything left over,
 * so a new property must be added to the map or follow AutoMap's naming rule.
 */
using System;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data;
using Binarytree.Data.Enums;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class MyWallet_CompetitionsOrActivities
    {
        /// <summary>
        /// The map marks this plural-named id as the key; competition_or_activity_id, in the
        /// singular, is a separate ordinary column.
        /// </summary>
        public int competitions_or_activities_id
        {
            get;
            set;
        }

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

        public int competition_or_activity_id
        {
            get;
            set;
        }

        public int comp_percent
        {
            get;
            set;
        }

        public bool is_completed
        {
            get;
            set;
        }

        public bool is_favorite
        {
            get;
            set;
        }

        public int type
        {
            get;
            set;
        }

        public bool is_achieved
        {
            get;
            set;
        }

        /// <summary>
        /// A plain DateTime, so a new instance holds DateTime.MinValue until it is set, and no null
        /// can be carried here.
        /// </summary>
        public DateTime date_achieved
        {
            get;
            set;
        }

        public bool is_redeemed
        {
            get;
            set;
        }

        public MyWallet_CompetitionsOrActivities()
        {
        }
    }

    public class MyWalletCompetitionsOrActivitiesMap : EntityMap<MyWallet_CompetitionsOrActivities>
    {
        public MyWalletCompetitionsOrActivitiesMap()
        {
            // The table name does not follow the class name's casing, so it is set explicitly.
            EntityName = "MyWallet_competitions_or_activities";

            #region manual setting required when your field is named differently somewhere
            //See /Data/Mapping/EntityMap.cs to prevent massive inserts and updates not explicitly marked unchanged.
            Map(f => f.competitions_or_activities_id).Column("competitions_or_activities_id").Key().ReadOnly(dbCommandType.None);
            Map(f => f.person_id).Column("person_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.competition_or_activity_id).Column("competition_or_activity_id");
            Map(f => f.comp_percent).Column("comp_percent");
            Map(f => f.is_completed).Column("is_completed");
            Map(f => f.is_favorite).Column("is_favorite");
            Map(f => f.type).Column("type");
            Map(f => f.is_achieved).Column("is_achieved");
            Map(f => f.date_achieved).Column("date_achieved");
            Map(f => f.is_redeemed).Column("is_redeemed");
            AutoMap();
            #endregion
        }
    }
}
