/*
 * Carries stores as id and description pairs, wrapped in UserStoresListWithTodayStore together
 * with a today store id and an error message.
 */
using Binarytree.Data.Mapping;
using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    public class UserStoresListWithTodayStore
    {
        public List<UserStoresList> Stores { get; set; }
        public int TodayStoreID { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Stores starts as an empty list so it can be filled without a null check. TodayStoreID
        /// stays 0 and ErrorMessage stays null until set.
        /// </summary>
        public UserStoresListWithTodayStore()
        {
            Stores = new List<UserStoresList>();
        }
    }

    public class UserStoresList
    {
        public int id { get; set; }
        public string description { get; set; }

    }

    /// <summary>
    /// Both properties are mapped explicitly to columns of the same name before AutoMap runs.
    /// </summary>
    public class UserStoresListMap : EntityMap<UserStoresList>
    {
        public UserStoresListMap()
        {
            EntityName = ""; // stored procedure name
            Map(f => f.id).Column("id"); // don't remove
            Map(f => f.description).Column("description"); // don't remove
            AutoMap();
        }
    }
}
