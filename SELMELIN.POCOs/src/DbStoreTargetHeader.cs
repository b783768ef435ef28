/*
 * Holds a per-store, per-date target row without a category, mapped to
 * company_store_target_header. It has the same budget, hour and setter fields as DbStoreTarget,
 * plus actual_value_cumulative and budget_value_cumulative. DbStoreTargetHeaderMap binds all
 * twenty-one properties to same-named columns, marks table_id as the key sorted descending, and
 * calls AutoMap last.
 */
using System;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
  public class DbStoreTargetHeader : SelmelinBaseEntity
  {
    [PrimaryKey]
    public int table_id { get; set; }

    public string store { get; set; }
    public DateTime trndate { get; set; }
    public decimal budget_value { get; set; }
    public decimal budget_value_wif { get; set; }
    public decimal budget_value_weight { get; set; }
    public decimal budget_value_adj { get; set; }
    public decimal budget_margin { get; set; }
    public decimal budget_margin_wif { get; set; }
    public decimal budget_margin_weight { get; set; }
    public decimal budget_margin_adj { get; set; }
    public decimal budget_margin_pct { get; set; }
    public int balance_id { get; set; }
    public int store_operation_hours { get; set; }
    public int target_set_person { get; set; }
    /// <summary>
    /// As in DbStoreTarget, this is a non-nullable DateTime, so it holds DateTime.MinValue on a new
    /// instance until set.
    /// </summary>
    public DateTime target_set_person_date { get; set; }
    public decimal store_oper_cost_per_hour { get; set; }
    public decimal total_workhours { get; set; }
    public decimal actual_value { get; set; }
    /// <summary>
    /// The cumulative fields are plain stored columns. Nothing in this class computes them or keeps
    /// them in step with actual_value or budget_value.
    /// </summary>
    public decimal actual_value_cumulative { get; set; }
    public decimal budget_value_cumulative { get; set; }

    public DbStoreTargetHeader()
    {
    }
  }

  /// <summary>
  /// Entity map class for the business entity.
  /// </summary>
  public class DbStoreTargetHeaderMap : EntityMap<DbStoreTargetHeader>
  {
    public DbStoreTargetHeaderMap()
    {
      EntityName = "company_store_target_header";
      Map(f => f.table_id).Column("table_id").Key().ReadOnly(dbCommandType.SelectOnly).OrderBy(dbSortDirection.Descending);
      Map(f => f.store).Column("store");
      Map(f => f.trndate).Column("trndate");
      Map(f => f.budget_value).Column("budget_value");
      Map(f => f.budget_value_wif).Column("budget_value_wif");
      Map(f => f.budget_value_weight).Column("budget_value_weight");
      Map(f => f.budget_value_adj).Column("budget_value_adj");
      Map(f => f.budget_margin).Column("budget_margin");
      Map(f => f.budget_margin_wif).Column("budget_margin_wif");
      Map(f => f.budget_margin_weight).Column("budget_margin_weight");
      Map(f => f.budget_margin_pct).Column("budget_margin_pct");
      // Each Map call pairs a property lambda with a column string, so the calls need not follow
      // declaration order. Here budget_margin_adj is mapped after budget_margin_pct although it is
      // declared before it.
      Map(f => f.budget_margin_adj).Column("budget_margin_adj");
      Map(f => f.balance_id).Column("balance_id");
      Map(f => f.store_operation_hours).Column("store_operation_hours");
      Map(f => f.target_set_person).Column("target_set_person");
      Map(f => f.target_set_person_date).Column("target_set_person_date");
      Map(f => f.store_oper_cost_per_hour).Column("store_oper_cost_per_hour");
      Map(f => f.total_workhours).Column("total_workhours");
      Map(f => f.actual_value).Column("actual_value");
      Map(f => f.actual_value_cumulative).Column("actual_value_cumulative");
      Map(f => f.budget_value_cumulative).Column("budget_value_cumulative");
      AutoMap();
    }
  }
}
