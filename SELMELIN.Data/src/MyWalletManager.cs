/*
 * Reads wallet data: one wallet instance matched on thisUniqueID, plus lists of spifs and of
 * competitions or activities matched on their own id columns. Each method puts a single "equals"
 * filter in a PagingExtender and turns it into a query with GetExtender. It then runs the query
 * through SQLExecute on a connection from ConnectionHelpers. On any exception it logs the id and
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.Data;
using SELMELIN.Utilities;
using SELMELIN.Data.Data_Helpers;
using log4net;
using Dapper;

namespace SELMELIN.Data
{
    /// <summary>
    /// Has no fields, so the methods are independent and can be called in any order.
    /// </summary>
    public class MyWalletManager
    {

        /// <summary>
        /// The id is matched against thisUniqueID. The true flag asks Select for one record instead
        /// of a list.
        /// </summary>
        public MyWallet_WalletInstance GetMyWallet(int id)
        {
            try
            {
                PagingExtender pagingExt = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                        new FilterNode {
                            key = "thisUniqueID",
                            mark = "equals",
                            value = id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // Declared outside the using block so the result outlives the connection, which is
                // disposed before the return.
                MyWallet_WalletInstance wallet = null;
                using (var dbx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    wallet = dbx.Select<MyWallet_WalletInstance>(pagingExt.GetExtender<MyWallet_WalletInstance>(), true);
                }
                return wallet;
            }
            catch (Exception ex)
            {
                // The id is passed to the log as extra context.
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletManager:GetMyWallet", id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Filters on spifs_id. The false flag makes Select return a list, so every row with that
        /// id comes back.
        /// </summary>
        public List<MyWallet_Spifs> GetMyWalletSpifs(int id)
        {
            try
            {
                PagingExtender pagingExt = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                        new FilterNode {
                            key = "spifs_id",
                            mark = "equals",
                            value = id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                List<MyWallet_Spifs> spifs = null;
                using (var dbx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    spifs = dbx.Select<MyWallet_Spifs>(pagingExt.GetExtender<MyWallet_Spifs>(), false);
                }
                return spifs;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletManager:GetMyWallet", id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same shape as GetMyWalletSpifs, but it filters on competitions_or_activities_id and
        /// returns every matching row as a list.
        /// </summary>
        public List<MyWallet_CompetitionsOrActivities> GetMyWalletCompetitionsOrActivities(int id)
        {
            try
            {
                PagingExtender pagingExt = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                        new FilterNode {
                            key = "competitions_or_activities_id",
                            mark = "equals",
                            value = id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                List<MyWallet_CompetitionsOrActivities> compOrAct = null;
                using (var dbx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    compOrAct = dbx.Select<MyWallet_CompetitionsOrActivities>(pagingExt.GetExtender<MyWallet_CompetitionsOrActivities>(), false);
                }
                return compOrAct;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletManager:GetMyWallet", id.ToString());
                return null;
            }
        }
    }
}
