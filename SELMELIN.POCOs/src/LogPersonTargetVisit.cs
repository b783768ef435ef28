/*
 * Holds one log entry of a person_id and a visit time, mapped to log_person_target_visit with
 * log_id as the key sorted descending.
 */
using System;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
  public class LogPersonTargetVisit
  {
    public LogPersonTargetVisit()
    {
      // Initialise it to have now date now
      this.log_id = 0;
      // The parameterless constructor leaves person_id at 0, so callers must set it or use the
      // other constructor.
      this.person_id = 0;
      // DateTime.Now is local machine time, so entries written on machines in different time zones
      // are not directly comparable.
      this.visit_date = System.DateTime.Now;
    }

    public LogPersonTargetVisit(int person_id)
    {
      // Initialise it to have now date now
      this.log_id = 0;
      this.person_id = person_id;
      this.visit_date = System.DateTime.Now;
    }

    [PrimaryKey]
    public int log_id { get; set; }
    public int person_id { get; set; }
    public DateTime visit_date { get; set; }
  }

  public class LogPersonTargetVisitMap : EntityMap<LogPersonTargetVisit>
  {
    public LogPersonTargetVisitMap()
    {
      EntityName = "log_person_target_visit";
			Map(f => f.log_id).Column("log_id").Key().ReadOnly(dbCommandType.SelectOnly).OrderBy(dbSortDirection.Descending);
			Map(f => f.person_id).Column("person_id");
			Map(f => f.visit_date).Column("visit_date");

			AutoMap();
    }
  }
}
