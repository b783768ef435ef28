using BTInfra.Data;
using System;
using System.Linq;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Pending operation for a task.
    /// Pending Operations add/change/remove items inside a computed list, that has not yet computed for a specific date and time
    /// </summary>
    public class QuartzTaskOperation
    {
        /// <summary>
        /// Record ID
        /// </summary>
        public int record_id { get; set; }
        /// <summary>
        /// Quartz trigger ID to create the operation for.
        /// </summary>
        public int trigger_id { get; set; }
        /// <summary>
        /// Job ID of the task to create the operation for
        /// </summary>
        public int job_id { get; set; }
        /// <summary>
        /// Comma or space separated operations  (SKIP, SKIPNEXT, EXECUTE)
        /// The wildcard * operator can also be used but can only be executed and only execute on behalf of a logged in user
        /// </summary>
        public string operation { get; set; }
        /// <summary>
        /// Date time to execute the operation on
        /// </summary>
        public string execute_on { get; set; }
        /// <summary>
        /// The user id of the system requesting the operation.
        /// User ID 0 is reserved for all synchronization operations that are calculated and inserted automatically by the system.
        /// </summary>
        public int requesting_user { get; set; }
        /// <summary>
        /// The date the operation was inserted
        /// </summary>
        public DateTime insert_date { get; set; }
        /// <summary>
        /// Flag indicating that a system job has actually taken care of the operation.
        /// Used only for scheduling pending operations.
        /// </summary>
        public bool operation_executed { get; set; }
        /// <summary>
        /// The result of the operation.
        /// SUCCESS: The operation has been carried out succesfully.
        /// Anything else is an error returned from the QuartzScheduleOperator.  Can use that to debug the problem
        /// </summary>
        public string operation_result { get; set; }
        /// <summary>
        /// Company ID
        /// </summary>
        public int company_id { get; set; }
        /// <summary>
        /// Optional comments that explains what the operation is for
        /// </summary>
        public string comments { get; set; }
        /// <summary>
        /// Leaves every field at its default: ids 0, so requesting_user is 0, strings null,
        /// operation_executed false.
        /// </summary>
        public QuartzTaskOperation()
        { }

        /// <summary>
        /// Initializes a new Operation with the passed operation, jobID, triggerID, requesting user, execution date, company and comments
        /// </summary>
        public QuartzTaskOperation(string op, int jobID, int triggerID, int reqUser, string executeOn, int companyID, string comments)
        {
            // record_id, insert_date, operation_executed and operation_result are not set here. A
            // new operation therefore starts unexecuted, with no result and a zero record_id.
            operation = op;
            job_id = jobID;
            trigger_id = triggerID;
            requesting_user = reqUser;
            execute_on = executeOn;
            company_id = companyID;
            // this. is required because the parameter named comments hides the property of the
            // same name.
            this.comments = comments;
        }
    }
}
