/*
 * Provides company-scoped reads, duplicate-checked saves and guarded deletes for ships, ports and
 * fuel types, plus reads for oilers. Each method opens a new Binarytree SQLExecute from
 * ConnectionHelpers for its own call. Each lookup is described by a PagingExtender, whose equals
 * filters GetExtender turns into a PostgreSQL query. Saves look for rows with the same lowercased
 * code in the logged-in user's company, and upsert only when none exists or the one found is the
 * entry itself. Ship and port deletes first query RalreTroRuleArchive by id and delete only when
 * that lookup returns null; the list saves call the single saves one entry at a time.
 */
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Enums;

namespace SELMELIN.Data
{
    /// <summary>
    /// All methods catch their own exceptions and log them with a
    /// "Data:RalreTroManager:&lt;method&gt;" tag. Callers see null or false, never an exception.
    /// </summary>
    public partial class RalreTroManager
    {
        ApplicationDbContext db { get; set; }
        public RalreTroManager(ApplicationDbContext dbCtx)
        {
            this.db = dbCtx;
        }
        #region Ship
        /// <summary>
        /// Returns the company's ships, optionally only the enabled ones, or null if the query
        /// throws. The company comes from the parameter, whereas the save methods scope by the
        /// logged-in user's company.
        /// </summary>
        public List<SELMELIN.POCOs.Ship> GetCompanyShipsTypes(int company_id, bool OnlyEnabled = false)
        {
            try
            {
                List<SELMELIN.POCOs.Ship> shipList = new List<Ship>();
                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Filters are plain key/mark/value strings, so the id is passed as its decimal
                    // text; for example, 42 becomes "42". The paging fields are fixed at page
                    // index 0 with size 10, and GetExtender decides how they are used.
                    PagingExtender sortAndPage = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>()
                        {
                            new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() },
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };

                    if (OnlyEnabled)
                    {
                        // bool.ToString() gives "True", so the enabled filter carries that
                        // capitalised text and is added alongside the company filter in the same
                        // list.
                        sortAndPage.filter.Add(new FilterNode() { key = "enabled", mark = "equals", value = true.ToString() });
                    }

                    shipList = sq.Select<POCOs.Ship>(sortAndPage.GetExtender<POCOs.Ship>(dbType.psql));
                }
                return shipList;
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:GetCompanyShipsTypes");
                return null;
            }
        }
        /// <summary>
        /// Saves a ship unless another ship in the logged-in user's company already uses its code.
        /// Returns the upserted ship, or null when the code is taken or anything throws.
        /// </summary>
        public Ship AddUpdateShip(Ship ShipEntry)
        {
            try
            {
                // A create_user of zero or less marks the entry as not yet created, so the
                // creation date, time and user are stamped only here. Entries that already carry a
                // creator keep their original stamps.
                if (ShipEntry.create_user <= 0)
                {
                    ShipEntry.create_date = DateTime.Now;
                    ShipEntry.create_time = DateTime.Now.TimeOfDay;
                    ShipEntry.create_user = CurrentProfile.LoginUser.person_id;
                }

                // Uniqueness is scoped by the logged-in user's company, not by any company value
                // on ShipEntry, and the code is lowercased before it goes into the filter. A null
                // ship_code throws while this is built and ends in the catch, returning null.
                PagingExtender GetsortAndPage = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() },
                            new FilterNode() { key = "ship_code", mark = "equals", value = ShipEntry.ship_code.ToLower().ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // A null result from Select would throw on exists.Count below and also end in
                    // the catch, returning null.
                    List<SELMELIN.POCOs.Ship> exists = sq.Select<POCOs.Ship>(GetsortAndPage.GetExtender<POCOs.Ship>(dbType.psql));

                    // Worked example: saving ship_id 5 with code ABC passes when no row matches,
                    // or when the only match has ship_id 5. If the match is ship_id 7, or two rows
                    // match, the code counts as taken and null is returned without writing.
                    if (exists.Count == 0 || (exists.Count == 1 && ShipEntry.ship_id == exists[0].ship_id))
                    {
                        // Last-update stamps are set only after the duplicate check passes, so a
                        // rejected entry has had only its creation stamps changed.
                        ShipEntry.last_time = DateTime.Now.TimeOfDay;
                        ShipEntry.last_update = DateTime.Now;
                        ShipEntry.last_user = CurrentProfile.LoginUser.person_id;

                        // Whatever UpSert returns is passed straight back to the caller.
                        return sq.UpSert<Ship>(ShipEntry);
                    }
                    else
                        return null;
                }
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdateShip");
                return null;
            }
        }
        /// <summary>
        /// Saves each ship through AddUpdateShip, which opens its own connection per entry, and
        /// keeps only the non-null results in input order. Duplicates and failures are therefore
        /// left out, and the result can be shorter than the input. An empty list gives an empty
        /// result; a null list throws in the loop and returns null.
        /// </summary>
        public List<SELMELIN.POCOs.Ship> AddUpdateShips(List<Ship> ShipEntries)
        {
            try
            {
                List<SELMELIN.POCOs.Ship> retVal = new List<Ship>();

                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var ent in ShipEntries)
                    {
                        var tmp = AddUpdateShip(ent);
                        if (tmp != null)
                            retVal.Add(tmp);
                    }
                }

                return retVal;
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdateShips");
                return null;
            }
        }
        /// <summary>
        /// Deletes a ship only when the archive lookup for its ship_id returns null. Returns false
        /// when that lookup returns anything else or when anything throws.
        /// </summary>
        public bool DeleteShip(Ship ShipEntry)
        {
            try
            {
                PagingExtender getsortAndPage = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode() { key = "ship_id", mark = "equals", value = ShipEntry.ship_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Archived rules are searched by ship_id, with the extra true argument passed
                    // to Select. Only a null result lets the delete run. Any non-null result,
                    // which may include an empty list, makes the method fall through to false.
                    var hsor = sq.Select<POCOs.RalreTroRuleArchive>(getsortAndPage.GetExtender<POCOs.RalreTroRuleArchive>(dbType.psql), true);

                    if (hsor == null)
                        return sq.Delete<Ship>(ShipEntry);
                }

                // Reached only when the archive lookup returned something non-null.
                return false;
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:DeleteShip");
                return false;
            }
        }
        #endregion
        #region Port
        /// <summary>
        /// Same flow as AddUpdateShip, applied to ports. It stamps creation when create_user is
        /// zero or less, rejects a port_code already used by another port in the logged-in user's
        /// company, stamps the last-update fields and then upserts.
        /// </summary>
        public Port AddUpdatePort(Port PortEntry)
        {
            try
            {
                if (PortEntry.create_user <= 0)
                {
                    PortEntry.create_date = DateTime.Now;
                    PortEntry.create_time = DateTime.Now.TimeOfDay;
                    PortEntry.create_user = CurrentProfile.LoginUser.person_id;
                }

                PagingExtender GetsortAndPage = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() },
                            new FilterNode() { key = "port_code", mark = "equals", value = PortEntry.port_code.ToLower().ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<SELMELIN.POCOs.Port> exists = sq.Select<POCOs.Port>(GetsortAndPage.GetExtender<POCOs.Port>(dbType.psql));

                    // Passes when nothing matches or the single match has this same port_id. Two
                    // or more matches always reject, even if one of them is this port.
                    if (exists.Count == 0 || (exists.Count == 1 && PortEntry.port_id == exists[0].port_id))
                    {
                        PortEntry.last_time = DateTime.Now.TimeOfDay;
                        PortEntry.last_update = DateTime.Now;
                        PortEntry.last_user = CurrentProfile.LoginUser.person_id;

                        return sq.UpSert<Port>(PortEntry);
                    }
                    else
                        return null;
                }
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdatePort");
                return null;
            }
        }
        /// <summary>
        /// Applies the same company filter and optional enabled = "True" filter as
        /// GetCompanyShipsTypes, against ports, and returns null if the query throws.
        /// </summary>
        public List<SELMELIN.POCOs.Port> GetCompanyPorts(int company_id, bool OnlyEnabled = false)
        {
            try
            {
                List<SELMELIN.POCOs.Port> portList = new List<Port>();
                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    PagingExtender sortAndPage = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>()
                        {
                            new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() },
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };

                    if (OnlyEnabled)
                    {
                        sortAndPage.filter.Add(new FilterNode() { key = "enabled", mark = "equals", value = true.ToString() });
                    }

                    portList = sq.Select<SELMELIN.POCOs.Port>(sortAndPage.GetExtender<POCOs.Port>(dbType.psql));
                }

                return portList;
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:GetCompanyPorts");
                return null;
            }
        }
        /// <summary>
        /// Calls AddUpdatePort for each entry and keeps the non-null results. The list is returned
        /// from inside the using block, which has the same effect as returning after it. Duplicate
        /// or failed entries are left out.
        /// </summary>
        public List<SELMELIN.POCOs.Port> AddUpdatePorts(List<Port> PortEntries)
        {
            try
            {
                List<SELMELIN.POCOs.Port> retVal = new List<Port>();

                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var ent in PortEntries)
                    {
                        var tmp = AddUpdatePort(ent);
                        if (tmp != null)
                            retVal.Add(tmp);
                    }

                    return retVal;
                }
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdatePorts");
                return null;
            }
        }
        /// <summary>
        /// Same guard as DeleteShip, except that the archive lookup is filtered by port_id; the
        /// port is deleted only when that lookup returns null.
        /// </summary>
        public bool DeletePort(Port PortEntry)
        {
            try
            {
                PagingExtender getsortAndPage = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode() { key = "port_id", mark = "equals", value = PortEntry.port_id.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var hsor = sq.Select<POCOs.RalreTroRuleArchive>(getsortAndPage.GetExtender<POCOs.RalreTroRuleArchive>(dbType.psql), true);

                    if (hsor == null)
                        return sq.Delete<Port>(PortEntry);
                }

                return false;
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:DeletePort");
                return false;
            }
        }
        #endregion
        #region FuelType
        /// <summary>
        /// Reads the fuel types for the given company. Unlike ships, ports and oilers, there is no
        /// enabled filter here.
        /// </summary>
        public List<SELMELIN.POCOs.FuelType> GetCompanyFuelTypes(int company_id)
        {
            try
            {
                List<SELMELIN.POCOs.FuelType> FuelTypeList = new List<FuelType>();
                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    PagingExtender sortAndPage = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>()
                        {
                            new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() },
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };

                    FuelTypeList = sq.Select<FuelType>(sortAndPage.GetExtender<POCOs.FuelType>(dbType.psql));
                }

                return FuelTypeList;
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:GetCompanyFuelTypes");
                return null;
            }
        }
        /// <summary>
        /// Runs the same duplicate check as for ships, keyed on the lowercased fuel_code and the
        /// logged-in user's company. No creation or last-update stamps are set; the entry is
        /// upserted as passed in.
        /// </summary>
        public SELMELIN.POCOs.FuelType AddUpdateFuelType(FuelType FuelTypeEntry)
        {
            try
            {
                PagingExtender GetsortAndPage = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode() { key = "fuel_code", mark = "equals", value = FuelTypeEntry.fuel_code.ToLower().ToString() },
                            new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<SELMELIN.POCOs.FuelType> exists = sq.Select<POCOs.FuelType>(GetsortAndPage.GetExtender<POCOs.FuelType>(dbType.psql));

                    // For example, with fuel_id 3 and code X, a single match whose fuel_id is 3 is
                    // upserted, while a single match with any other fuel_id returns null.
                    if (exists.Count == 0 || (exists.Count == 1 && FuelTypeEntry.fuel_id == exists[0].fuel_id))
                        return sq.UpSert<FuelType>(FuelTypeEntry);
                    else
                        return null;
                }
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdateFuelType");
                return null;
            }
        }
        /// <summary>
        /// Same per-entry loop as AddUpdateShips, using AddUpdateFuelType; only non-null results
        /// are kept, in input order.
        /// </summary>
        public List<SELMELIN.POCOs.FuelType> AddUpdateFuelTypes(List<FuelType> FuelTypeEntries)
        {
            try
            {
                List<SELMELIN.POCOs.FuelType> retVal = new List<FuelType>();

                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var ent in FuelTypeEntries)
                    {
                        var tmp = AddUpdateFuelType(ent);
                        if (tmp != null)
                            retVal.Add(tmp);
                    }
                }

                return retVal;
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:AddUpdateFuelTypes");
                return null;
            }
        }
        /// <summary>
        /// Deletes the fuel type directly, with no archive lookup first. Returns whatever Delete
        /// reports, or false if it throws.
        /// </summary>
        public bool DeleteFuelType(FuelType FuelTypeEntry)
        {
            try
            {
                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sq.Delete<FuelType>(FuelTypeEntry);
                }
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:DeleteFuelType");
                return false;
            }
        }
        #endregion
        #region Oiler
        /// <summary>
        /// Same query as GetCompanyShipsTypes, for oilers, including the optional enabled = "True"
        /// filter; returns null on failure.
        /// </summary>
        public List<SELMELIN.POCOs.Oiler> GetCompanyOilerTypes(int company_id, bool OnlyEnabled = false)
        {
            try
            {
                List<SELMELIN.POCOs.Oiler> OilerList = new List<Oiler>();
                using (var sq = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    PagingExtender sortAndPage = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>()
                        {
                            new FilterNode() { key = "company_id", mark = "equals", value = company_id.ToString() },
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };

                    if (OnlyEnabled)
                    {
                        sortAndPage.filter.Add(new FilterNode() { key = "enabled", mark = "equals", value = true.ToString() });
                    }

                    OilerList = sq.Select<Oiler>(sortAndPage.GetExtender<POCOs.Oiler>(dbType.psql));
                }

                return OilerList;
            }
            catch (Exception e)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(e.Message, "Data:RalreTroManager:GetCompanyOilerTypes");
                return null;
            }
        }
        #endregion
    }
}
