using System;
using Binarytree.Data.Configuration;

namespace Binarytree.Data
{
    /// <summary>
    /// A SQLExecute whose commands all run in one transaction, begun here; what is not committed
    /// is rolled back on Dispose. The transaction steps report failure by returning false and
    /// leaving the exception in last_error.
    /// </summary>
    public class SQLExecuteTrans : SQLExecute
    {
        public SQLExecuteTrans(IConnectionInfo connectionInfo) : base(connectionInfo)
        {
            transaction = info.Connection.BeginTransaction();
        }

        /// <summary>
        /// Begins a new transaction unless one is running.
        /// </summary>
        public bool BeginTransaction()
        {
            try
            {
                if (transaction == null)
                    transaction = info.Connection.BeginTransaction();
                return true;
            }
            catch (Exception ex)
            {
                last_error = ex;
                return false;
            }
        }

        public bool CommitTransaction()
        {
            try
            {
                transaction.Commit();
                transaction = null;
                return true;
            }
            catch (Exception ex)
            {
                last_error = ex;
                return false;
            }
        }

        public bool RollbackTransaction()
        {
            try
            {
                if (transaction != null)
                    transaction.Rollback();
                transaction = null;
                return true;
            }
            catch (Exception ex)
            {
                last_error = ex;
                return false;
            }
        }

        public override void Dispose()
        {
            RollbackTransaction();
            base.Dispose();
        }
    }
}
