/*
 * Holds one row of a person's wallet entry for a spif and maps it onto the MyWallet_spifs table.
 * It has the same eleven fields as the competitions-or-activities entry, apart from the two ids.
 * Each property is mapped to a column of the same name before AutoMap runs, and spifs_id is the
 * key.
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
    public class MyWallet_Spifs
    {
        /// <summary>
        /// This is the row key; spif_id, one letter shorter, is a separate plain column, so the two
        /// are easy to swap by mistake.
        /// </summary>
        public int spifs_id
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

        public int spif_id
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
        /// Not nullable: a new instance holds DateTime.MinValue until it is set.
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

        public MyWallet_Spifs()
        {
        }
    }

    public class MyWalletSpifsMap : EntityMap<MyWallet_Spifs>
    {
        public MyWalletSpifsMap()
        {
            // Set by hand because the table name's casing does not follow the class name.
            EntityName = "MyWallet_spifs";

            #region manual setting required when your field is named differently somewhere
            //See /Data/Mapping/EntityMap.cs to prevent massive inserts and updates not explicitly marked unchanged.
            Map(f => f.spifs_id).Column("spifs_id").Key().ReadOnly(dbCommandType.None);
            Map(f => f.person_id).Column("person_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.spif_id).Column("spif_id");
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
