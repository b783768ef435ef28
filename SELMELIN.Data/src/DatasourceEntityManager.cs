/*
 * Stores, loads and deletes DatasourceEntity records through SQLExecute, with each call opening
 * its own connection from ConnectionHelpers. Each public method catches any exception, logs it
 * with ErrorHandler and returns 0 or null instead of throwing. AddUpdateSaveDatasourceEntity
 * builds on the other two methods: for each incoming item it loads the stored row by entity_id,
 * then saves the merged result through SaveDatasourceEntity.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using Binarytree.Data.Configuration;
using BTInfra.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dapper;
using System.Data;
using System.Dynamic;
using Npgsql;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RestSharp;

namespace SELMELIN.Data
{
    public class DatasourceEntityManager

    {
        /// <summary>
        /// Returns 1 once Delete finishes without throwing, and 0 after a failure has been logged;
        /// it does not report how many rows were removed.
        /// </summary>
        public int DeleteDatasourceEntity(DatasourceEntity obj)
        {
            try
            {
                using (SQLExecute sql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    sql.Delete<DatasourceEntity>(obj);
                }
                return 1;
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:DatasourceEntityManager:DeleteDatasourceEntity", "");
                return 0;
            }

        }
        public DatasourceEntity GetDatasourceEntity(int DatasourceEntityID, LoginInfo loginUser)

        {
            try
            {
              
                // Filters on entity_id equal to the given id with a page size of 10. loginUser is
                // not used, so the lookup is not limited to the caller's company.
                PagingExtender express = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                    new FilterNode("", "", "", "") {key = "entity_id",mark = "equals",value = DatasourceEntityID.ToString()
                    }
                },
                    sort = new List<SortNode> { },
                    quickFilter = new List<FilterNode> { }
                };

                object opack = new System.Dynamic.ExpandoObject();
                using (SQLExecute sql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    opack = sql.Select<DatasourceEntity>(express.GetExtender<DatasourceEntity>(dbType.generic), false);
                }
                // FirstOrDefault gives null when no row matches. If Select returns something other
                // than a List<DatasourceEntity>, the as-cast gives null and the call throws, which
                // the catch turns into a null return.
                return (opack as List<DatasourceEntity>).FirstOrDefault();




            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:DatasourceEntityManager:GetDatasourceEntity", DatasourceEntityID.ToString());
                return null;
            }

        }
        public DatasourceEntity SaveDatasourceEntity(DatasourceEntity DatasourceEntity, LoginInfo LoginUser)
        {
            try
            {
                using (SQLExecute sql = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // A company_id of 0 counts as unset and is filled from the caller's company
                    // before the upsert.
                    if (DatasourceEntity.company_id == 0)
                        DatasourceEntity.company_id = LoginUser.company;
                    // The entity that UpSert returns replaces the argument, so the caller receives
                    // that object rather than the one passed in.
                    DatasourceEntity = sql.UpSert<DatasourceEntity>(DatasourceEntity);
                }
                    return DatasourceEntity;
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:DatasourceEntityManager:SaveDatasourceEntity", "");
                return null;
            }

        }

        public List<DatasourceEntity> AddUpdateSaveDatasourceEntity(List<DatasourceEntity> items, LoginInfo LoginUser)
        {

            try
            {
                List<DatasourceEntity> updatedItems = new List<DatasourceEntity>();
                foreach (DatasourceEntity temp in items)
                {
                    DatasourceEntity dbItem = GetDatasourceEntity(temp.entity_id, LoginUser);
                    // A stored row owned by another company is handled like a missing one. A fresh
                    // entity with entity_id 0 and the caller's company is built instead.
                    if (dbItem != null && dbItem.company_id != LoginUser.company)
                        dbItem = null;
                    if (dbItem == null)
                    {
                        dbItem = new DatasourceEntity();
                        dbItem.entity_id = 0;
                        dbItem.company_id = LoginUser.company;
                        dbItem.category_id = 0;
                        dbItem.recurrence = 0;
                        dbItem.sqlconstruct = "";
                        dbItem.formula = "";


                    }


                    // Only title and comments come from the input. Other fields keep their stored
                    // values, or the defaults set above for a new entity.
                    dbItem.title = temp.title;
                    dbItem.comments = temp.comments;
                   



                    // A failed save yields null, which is still added to the list, and the loop
                    // goes on. An exception thrown directly in this loop, such as a null item,
                    // makes the whole batch return null.
                    dbItem = SaveDatasourceEntity(dbItem, LoginUser);
                    updatedItems.Add(dbItem);

                }
                return updatedItems;
              
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:DatasourceEntityManager:AddUpdateSaveDatasourceEntity", "items");
                return null;
            }
        }
    }
}
