/*
 * Holds one tab entry as a flat record keyed by id, shaped like mainMenu but with internal_link,
 * color and menu_title, plus the State that IObjectWithState requires.
 */
using System;
using Binarytree.Data.Mapping;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Menu
{
    public class tabsMenu : IObjectWithState
    {
        /// <summary>
        /// Key marks id as the primary key; the int reads 0 until a value is set.
        /// </summary>
        [Key]
        public int id { get; set; }
        public int parent_id { get; set; }
        public String submenu_code { get; set; }
        public String name { get; set; }
        public String internal_link { get; set; }

        public String external_url { get; set; }
       
        public String access_permission { get; set;}       
        public String color { get; set; }
        public String  icon { get; set; }
        public int menu_order { get; set; }
        public bool active { get; set; }
        public String menu_title { get; set; }
        [Ignore]
        public State State { get; set; }
    }
}
