/*
 * Supplies the SQL text that the DapperRepository base class fills in and runs against
 * SalesBudgetOverview for RalreTroSalesBudget objects. The select template takes {where},
 * {orderby}, {page_start} and {page_end} placeholders to return one sorted page. The count
 * template shares the same {where} filter, so its total covers every row that the pages are drawn
 * from. Insert, update and delete use colon-prefixed named parameters, and each is bound from a
 * property of the same name. The class defines no state of its own, and both constructors pass
 * their arguments straight to the base.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    /// <summary>
    /// Repository over SalesBudgetOverview with paging plus write statements. Parameter names must
    /// match the RalreTroSalesBudget property names for binding.
    /// </summary>
    public class SalesBudgetDapperRepo : DapperRepository<RalreTroSalesBudget>
    {
        /// <summary>
        /// Builds the repository from a connection string and provider name, and passes keyColumn
        /// through unchanged.
        /// </summary>
        public SalesBudgetDapperRepo(string connstr, string providerName, string keyColumn)
                : base(connstr, providerName, keyColumn)
        {

        }

        /// <summary>
        /// Reuses an existing DapperContext instead of opening from a connection string.
        /// </summary>
        public SalesBudgetDapperRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                // Rows are numbered with the same {orderby} as the outer sort. page_start and
                // page_end are inclusive and 1-based, so 1 to 25 gives the first 25 rows.
                return @" SELECT * FROM (
                                SELECT row_number() over ({orderby}) bt_rownum, * FROM SalesBudgetOverview {where}
                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby} ";
            }
        }

        /// <summary>
        /// Applies only the {where} filter, with no ordering or page bounds. For example, 60
        /// matching rows paged 1 to 25 still count as 60.
        /// </summary>
        public override string countSql
        {
            get
            {
                return @" SELECT count(*) FROM SalesBudgetOverview {where} ";
            }
        }
        /// <summary>
        /// Lists every column except id, so the new row's id comes from the database rather than
        /// from the object.
        /// </summary>
        public override string insertSql
        {
            get
            {
                // RETURNING * sends the stored row back, including the id that the database
                // assigned, so the caller gets the saved values.
                return @" INSERT INTO SalesBudgetOverview (PL_Group, RouteGroup, Version, Date, Vessel, VesselID, Budget_TotalQuantity, Budget_PassengersQuantity, Budget_MotoQuantity, Budget_VehicleQuantity, Budget_TrucksQuantity, Budget_ParcelQuantity, Budget_TotalValue, Budget_PassengersValue, Budget_MotoValue, Budget_VehicleValue, Budget_TrucksValue, Budget_ParcelValue, Budget_RoutesNo, Budget_Miles) VALUES (
                                                    :PL_Group,
                                                    :RouteGroup,
                                                    :Version,
                                                    :Date,
                                                    :Vessel,
                                                    :VesselID,
                                                    :Budget_TotalQuantity,
                                                    :Budget_PassengersQuantity,
                                                    :Budget_MotoQuantity,
                                                    :Budget_VehicleQuantity,
                                                    :Budget_TrucksQuantity,
                                                    :Budget_ParcelQuantity,
                                                    :Budget_TotalValue,
                                                    :Budget_PassengersValue ,
                                                    :Budget_MotoValue,
                                                    :Budget_VehicleValue,
                                                    :Budget_TrucksValue,
                                                    :Budget_ParcelValue,
                                                    :Budget_RoutesNo,
                                                    :Budget_Miles
                                                        )
                                                    RETURNING * ";
            }
        }
        /// <summary>
        /// The id parameter is used only in the WHERE clause, so an update can never change a row's
        /// key. An id that matches no row changes nothing.
        /// </summary>
        public override string updateSql
        {
            get
            {
                // Every budget column is overwritten from the object, so unset properties are
                // written as their default values. The row is selected by id only.
                return @" UPDATE SalesBudgetOverview SET
                                              PL_Group  =:PL_Group,
                                              RouteGroup= :RouteGroup ,
                                              Version =:Version  ,
                                              Date =:Date  ,
                                              Vessel  =:Vessel   ,
                                              VesselID  =:VesselID   ,
                                              Budget_TotalQuantity = :Budget_TotalQuantity   ,
                                              Budget_PassengersQuantity   =:Budget_PassengersQuantity ,
                                              Budget_MotoQuantity   =:Budget_MotoQuantity    ,
                                              Budget_VehicleQuantity  =:Budget_VehicleQuantity ,
                                              Budget_TrucksQuantity =:Budget_TrucksQuantity   ,
                                              Budget_ParcelQuantity  =:Budget_ParcelQuantity   ,
                                              Budget_TotalValue  =:Budget_TotalValue     ,
                                              Budget_PassengersValue =:Budget_PassengersValue ,
                                              Budget_MotoValue =:Budget_MotoValue     ,
                                              Budget_VehicleValue =:Budget_VehicleValue  ,
                                              Budget_TrucksValue=:Budget_TrucksValue   ,
                                              Budget_ParcelValue  =:Budget_ParcelValue   ,
                                              Budget_RoutesNo=:Budget_RoutesNo      ,
                                              Budget_Miles =:Budget_Miles
                                                  WHERE id = :id ";
            }
        }
        /// <summary>
        /// Binds the key from the object's id property, and no other column affects which row is
        /// removed.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                // Deletes exactly the row whose id matches. No match deletes nothing.
                return @" DELETE FROM SalesBudgetOverview WHERE id = :id ";
            }
        }
    }
}
