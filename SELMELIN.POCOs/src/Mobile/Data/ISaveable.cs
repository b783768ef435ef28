using System;
using System.Collections.Generic;
using Binarytree.Data;

namespace SELMELIN.POCOs.Mobile.Data
{
    /// <summary>
    /// Item that can be saved within a transaction.
    /// </summary>
    public interface ISaveable
    {
        /// <summary>
        /// Identity used to order and resolve items saved in one transaction.
        /// </summary>
        Guid id { get; }
        int priority { get; }
        /// <summary>
        /// Saves within the shared transaction, returning a number and a message.
        /// </summary>
        Tuple<int, string> save(SQLExecuteTrans execute);
        Tuple<bool, string> fix(List<ISaveable> parent_collection);
    }
}
