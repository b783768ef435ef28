/*
 * Builds lookup lists from DataManager searches filtered by the session language, mapping each row
 * to a Generic_ListItem with only id, code and description. Any exception is logged and turns into
 * a null return, so callers must handle null as well as an empty list.
 */
using SELMELIN.POCOs;
using Binarytree.Data.Extenders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public static class ListsRepo
    {
        public static List<Generic_ListItem> RequestFolders()
        {
            try
            {
                // Rows for the session language, sorted descending by the orderby column, so the
                // highest orderby value comes first.
                List<RequestFolders> list = DataManager.Search<RequestFolders>(
                  new SelectQuery()
                  {
                      Where =
                    {
                          new FilterNode(SessionInfo.language,"languagecode","equals",""),
                    },
                      Sort =
                    {
                        new SortNode("orderby", Binarytree.Data.Enums.dbSortDirection.Descending)
                    }
                  });
                return list.Select((x) => new Generic_ListItem() { id = x.id, code = x.code, description = x.description }
                ).ToList().ToList();
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex, "");
                return null;
            }
        }
        public static List<Generic_ListItem> UnitOfMeasures()
        {
            try
            {
                // Keeps only rows with active equal to 1 in the session language; no sort is
                // given.
                List<UnitOfMeasure> list = DataManager.Search<UnitOfMeasure>(
               new SelectQuery()
               {
                   Where =
                    {
                        new FilterNode("1","active","equals",""),
                        new FilterNode(SessionInfo.language,"languagecode","equals",""),
                    }
               });
                // The id is always 0 here, so units are told apart only by code.
                return list.Select((x) => new Generic_ListItem() { id = 0, code = x.code, description = x.description }
             ).ToList().ToList();
            }
            catch (Exception ex)
            {
                ErrorLogger.ErrorLog(ex, "");
                return null;
            }
        }
    }
}
