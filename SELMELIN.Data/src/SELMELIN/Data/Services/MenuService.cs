/*
 * Reads navigation menus from two tables: sys_menu_items for the main menu and sys_submenu_items
 * for tabs. Each table is fetched either as top-level rows (parent_id = 0) or as child rows
 * (parent_id > 0), keeping only active rows sorted by menu_order ascending. Each call opens its
 * own SQLExecute from ConnectionHelpers.GetConnectionInfo(), disposes it on return and shares no
 * state with other calls. On any exception the message is logged and null is returned, so callers
 * must tell null (failure) apart from an empty list (no rows).
 */
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Menu;
using System.Linq;
using Binarytree.Data;
using System;
using BTInfra.Data.Dapper;
using System.Collections.Generic;
using SELMELIN.Data.Data_Helpers;

namespace SELMELIN.Data.Services
{
    public class MenuService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        SELMELIN.Data.Repositories.MenuRepository menuRepo { get; set; }

        public MenuService(string dbConnString, string DbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
        }

        public List<mainMenu> getHeaders()
        {
            try
            {
                string query = String.Format(@"select * from public.sys_menu_items where parent_id = 0 and active is true order by menu_order asc");

                List<mainMenu> list = new List<mainMenu>();
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // ToList runs inside the using block so all rows are read while the connection
                    // is still open.
                    list = db.Query<mainMenu>(query).ToList();
                }

                return list;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:SPIFService:getMenu", "CompanyID: " + "");
                return null;
            }
        }

        public List<mainMenu> getSubMenus()
        {
            try
            {
                // parent_id > 0 selects every child row across all headers at once, not the
                // children of one header.
                string query = String.Format(@"select * from public.sys_menu_items where parent_id > 0 and active is true order by menu_order asc");

                List<mainMenu> list = new List<mainMenu>();
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = db.Query<mainMenu>(query).ToList();
                }

                return list;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:SPIFService:getMenu", "CompanyID: " + "");
                return null;
            }
        }

        /// <summary>
        /// Tab rows are filtered by submenu_code equal to menu_id, and a null menu_id is turned
        /// into an empty string rather than throwing.
        /// </summary>
        public List<tabsMenu> getTabHeaders(string menu_id)
        {
            try
            {
                // Single quotes are doubled to keep the value inside the SQL literal, so a menu_id
                // of ab'c is written into the query as 'ab''c'.
                string query = String.Format(@"select * from public.sys_submenu_items where parent_id = 0 and submenu_code = '{0}' and active is true order by menu_order asc", (menu_id ?? "").Replace("'", "''"));

                List<tabsMenu> list = new List<tabsMenu>();
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = db.Query<tabsMenu>(query).ToList();
                }

                return list;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:SPIFService:getMenu", "CompanyID: " + "");
                return null;
            }
        }

        /// <summary>
        /// Same filtering as getTabHeaders, but for child tab rows with parent_id &gt; 0.
        /// </summary>
        public List<tabsMenu> getTabSubMenus(string menu_id)
        {
            try
            {
                // The quote-doubled menu_id fills the {0} placeholder, so braces in the value are
                // not read as format items.
                string query = String.Format(@"select * from public.sys_submenu_items where parent_id > 0 and active is true and submenu_code = '{0}' order by menu_order asc", (menu_id ?? "").Replace("'", "''"));

                List<tabsMenu> list = new List<tabsMenu>();
                using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = db.Query<tabsMenu>(query).ToList();
                }

                return list;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:SPIFService:getMenu", "CompanyID: " + "");
                return null;
            }
        }

    }
}
