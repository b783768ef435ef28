/*
 * Reads a store's weekly operating hours by building a paging extender with two equality filters,
 * company_id and store. It then selects DbStoreOperationHours rows through SQLExecute in MySQL
 * form. Any exception is logged and turned into a null result.
 */
using BTInfra.Data;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public class StoreManager
    {
        /// <summary>
        /// Get weekly operating hours for a given store. 
        /// </summary>
        /// <param name="company_id">Company of the store</param>
        /// <param name="store">Store name</param>
        /// <returns>Operating hours of the store</returns>
        public System.Collections.Generic.List<DbStoreOperationHours> GetStoreWeeklyOperatingHours(int company_id, string store)
        {

            try
            {
                // The extender is set to the first page (pageIndex 0) with pageSize 10, no sort
                // and an empty quick filter; the two filters select the store.
                var pagingExtender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                    {
                        new FilterNode("", "", "", "")
                        {
                            // The company ID is turned into text to match the store name, which is
                            // also given as a string.
                            key = "company_id",
                            mark = "equals",
                            value = company_id.ToString()
                        },
                        new FilterNode("", "", "", "")
                        {
                            key = "store",
                            mark = "equals",
                            value = store
                        }
                    },
                    sort = new List<SortNode> {  },
                    quickFilter = new List<FilterNode>()
                };

                List<DbStoreOperationHours> operatingHours = null;

                // The using block disposes the SQLExecute once the select returns.
                using (SQLExecute exec = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // GetExtender turns the paging settings and filters into a MySQL query for
                    // DbStoreOperationHours.
                    operatingHours = exec.Select<DbStoreOperationHours>(pagingExtender.GetExtender<DbStoreOperationHours>(dbType.MySQL), false);

                }


                return operatingHours;

            }
            catch (Exception e)
            {
                // Company ID and store name are logged together as context, and null tells the
                // caller the read failed.
                ErrorHandler.ErrorLog(e.Message, "Data:StoreManager:GetStoreWeeklyOperatingHours", company_id + " " + store);
                return null;
            }

        }

    }
}
