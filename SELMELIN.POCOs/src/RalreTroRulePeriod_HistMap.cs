using Binarytree.Data.Mapping;
using Binarytree.Data;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;

/*
    * USE THIS SEPARATELY FOR BINARYTREE DATA OBJECTS
    * DO NOT USE THIS FOR EXTERNAL KNOCKOUT OBJECTS
    * THIS MAPPING IS NECESSARY IF THE SQL FIELDS ARE DIFFERENT FROM THE POCO FIELDS
    * ONLY PLACE THE FIELDS WHICH ARE DIFFERENT IN THIS DEFINITION - OTHERWISE AUTOMAP
    */

namespace SELMELIN.POCOs
{  
	/// <summary>
	/// Maps RalreTroRulePeriod_Hist onto the history table for rule periods. Every property is listed
	/// with a column of the same name, so a rename on either side must be made here as well.
	/// </summary>
	public class RalreTroRulePeriod_HistMap : EntityMap<RalreTroRulePeriod_Hist>
    {
        public RalreTroRulePeriod_HistMap()
        {
            // The table name is given literally, so a renamed table must be changed here too.
            EntityName = "company_hsoilrule_period_hist";

            #region manual setting required when your field is named differently somewhere
            // table_id is the key. It is marked ReadOnly with dbCommandType.None, the same pattern
            // every map in this set uses for its key column.
            Map(f => f.table_id).Column("table_id").Key().ReadOnly(dbCommandType.None);
            Map(f => f.period_id).Column("period_id");
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.valid_from).Column("valid_from");
            Map(f => f.valid_until).Column("valid_until");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_user).Column("last_user");
            // action_type and deleted_by sit beside the audit columns and are mapped like any
            // other column.
            Map(f => f.action_type).Column("action_type");
            Map(f => f.deleted_by).Column("deleted_by");

            AutoMap(); //automatically pop in the remainders of the fields using camelcase2snakecase rule - otherwise fieldnames will be the same as the attribute names we've chosen in the poco
            #endregion
        }
    }
}
