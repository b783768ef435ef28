/*
 * Describes one salesman shift row (store, category, date, time, employee, budget figures and
 * actuals) and binds it to the company_store_salesman_today_shifts table through
 * DbSalesmanShiftMap. The map names the table and pairs most properties with columns of the same
 * name. It marks table_id as the key, sorted descending, and finishes with AutoMap.
 * DbSalesmanShiftKo builds on this same class.
 */
using System;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
  public class DbSalesmanShift
  {
    [PrimaryKey]
    public int table_id { get; set; }

    public string store { get; set; }
    public string category { get; set; }
    public DateTime trndate { get; set; }
    public TimeSpan trntime { get; set; }
    public string employee { get; set; }

    public decimal budget_value { get; set; }
    public decimal budget_value_wif { get; set; }
    public decimal budget_value_weight { get; set; }
    public decimal budget_value_adj { get; set; }
    public decimal budget_margin { get; set; }
    public decimal budget_margin_wif { get; set; }
    /// <summary>
    /// The column string below repeats this exact spelling, busget_margin_weight. That string must
    /// match the table column whatever the property is called.
    /// </summary>
    public decimal busget_margin_weight { get; set; }
    public decimal budget_margin_adj { get; set; }

    public int balance_id { get; set; }
    /// <summary>
    /// actual_value and actual_margin have no explicit Map call in DbSalesmanShiftMap, where
    /// AutoMap is the last step of the constructor.
    /// </summary>
    public decimal actual_value { get; set; }
    public decimal actual_margin { get; set; }

    public DbSalesmanShift()
    {
    }
  }

  /// <summary>
  /// Entity map class for the business entity.
  /// </summary>
  public class DbSalesmanShiftMap : EntityMap<DbSalesmanShift>
  {
    public DbSalesmanShiftMap()
    {
      EntityName = "company_store_salesman_today_shifts";
      Map(f => f.table_id).Column("table_id").Key().ReadOnly(dbCommandType.SelectOnly).OrderBy(dbSortDirection.Descending);
      Map(f => f.store).Column("store");
      Map(f => f.category).Column("category");
      Map(f => f.trndate).Column("trndate");
      Map(f => f.trntime).Column("trntime");
      Map(f => f.employee).Column("employee");
      Map(f => f.budget_value).Column("budget_value");
      Map(f => f.budget_value_wif).Column("budget_value_wif");
      Map(f => f.budget_value_weight).Column("budget_value_weight");
      Map(f => f.budget_value_adj).Column("budget_value_adj");
      Map(f => f.budget_margin).Column("budget_margin");
      Map(f => f.budget_margin_wif).Column("budget_margin_wif");
      Map(f => f.busget_margin_weight).Column("busget_margin_weight");
      Map(f => f.budget_margin_adj).Column("budget_margin_adj");
      Map(f => f.balance_id).Column("balance_id");
      AutoMap();
    }
  }
}
