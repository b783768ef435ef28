/*
 * Binds ScorecardExcelImportTargetsPerson to the score_scorecard_values_person_import_target
 * table, with each property going to the column of the same name, then calls AutoMap.
 */
using Binarytree.Data.Mapping;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using System.Web.UI;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
namespace SELMELIN.POCOs
{
  public class ScorecardExcelImportTargetsPersonMap : EntityMap<ScorecardExcelImportTargetsPerson>
  {
    public ScorecardExcelImportTargetsPersonMap()
    {
      EntityName = "score_scorecard_values_person_import_target";
      // table_id is the read-only key, so rows are identified by it but it is not written from the
      // object. Every other column, employee_code and batch_code included, is written as set.
      Map(f => f.table_id).Column("table_id").ReadOnly().Key();
      Map(f => f.scorecard_id).Column("scorecard_id");
      Map(f => f.employee_code).Column("employee_code");
      Map(f => f.period_code).Column("period_code");
      Map(f => f.kpi_code).Column("kpi_code");
      Map(f => f.target).Column("target");
      Map(f => f.batch_code).Column("batch_code");
      Map(f => f.company_id).Column("company_id");
      Map(f => f.create_user).Column("create_user");
      Map(f => f.create_date).Column("create_date");
      Map(f => f.source).Column("source");
      AutoMap();
    }
  }
}
