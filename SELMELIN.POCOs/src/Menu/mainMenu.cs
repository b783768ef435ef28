/*
 * Holds one menu entry as a flat record keyed by id, with text, ordering and flag values, plus the
 * State that IObjectWithState requires.
 */
using System;
using Binarytree.Data.Mapping;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Menu
{
    public class mainMenu: IObjectWithState
    {
        /// <summary>
        /// Key from DataAnnotations marks id as the primary key.
        /// </summary>
        [Key]
        public int id { get; set; }
        public int parent_id { get; set; }
        public String name { get; set; }
        public String submenu_code { get; set; }
        public String external_url { get; set; }
        public String access_permission { get; set; }
        public String icon { get; set; }
        public int menu_order { get; set; }
       
        public bool active { get; set; }
        public bool tabs { get; set; }

        [Ignore]
        public State State { get; set; }
    }
}
