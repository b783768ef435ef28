/*
 * Holds a store's opening hours as a from/to integer pair for each weekday, keyed by table_id and
 * tied to a company_id and a store string, and maps it to company_store_oper_hours. Every property
 * is bound explicitly to a column of the same name, with table_id as the key in descending order,
 * before AutoMap runs. The class does not derive from SelmelinBaseEntity and imports no System
 * namespace, since it holds no dates.
 */
using SELMELIN.POCOs.Helpers;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
  public class DbStoreOperationHours
  {
    [PrimaryKey]
    public int table_id { get; set; }

    public int company_id { get; set; }
    public string store { get; set; }
    /// <summary>
    /// Each day's from and to are plain ints with no range or ordering check here. Values such as a
    /// from greater than its to, or negative numbers, pass through to the table unchanged.
    /// </summary>
    public int monday_from { get; set; }
    public int monday_to { get; set; }
    public int tuesday_from { get; set; }
    public int tuesday_to { get; set; }
    public int wednesday_from { get; set; }
    public int wednesday_to { get; set; }
    public int thursday_from { get; set; }
    public int thursday_to { get; set; }
    public int friday_from { get; set; }
    public int friday_to { get; set; }
    public int saturday_from { get; set; }
    public int saturday_to { get; set; }
    public int sunday_from { get; set; }
    public int sunday_to { get; set; }

    public DbStoreOperationHours()
    {
    }
  }

  /// <summary>
  /// Entity map class for the business entity.
  /// </summary>
  public class DbStoreOperationHoursMap : EntityMap<DbStoreOperationHours>
  {
    public DbStoreOperationHoursMap()
    {
      EntityName = "company_store_oper_hours";
      Map(f => f.table_id).Column("table_id").Key().ReadOnly(dbCommandType.SelectOnly).OrderBy(dbSortDirection.Descending);
      Map(f => f.company_id).Column("company_id");
      Map(f => f.store).Column("store");
      Map(f => f.monday_from).Column("monday_from");
      Map(f => f.monday_to).Column("monday_to");
      Map(f => f.tuesday_from).Column("tuesday_from");
      Map(f => f.tuesday_to).Column("tuesday_to");
      Map(f => f.wednesday_from).Column("wednesday_from");
      Map(f => f.wednesday_to).Column("wednesday_to");
      Map(f => f.thursday_from).Column("thursday_from");
      Map(f => f.thursday_to).Column("thursday_to");
      Map(f => f.friday_from).Column("friday_from");
      Map(f => f.friday_to).Column("friday_to");
      Map(f => f.saturday_from).Column("saturday_from");
      Map(f => f.saturday_to).Column("saturday_to");
      Map(f => f.sunday_from).Column("sunday_from");
      Map(f => f.sunday_to).Column("sunday_to");
      AutoMap();
    }
  }
}
