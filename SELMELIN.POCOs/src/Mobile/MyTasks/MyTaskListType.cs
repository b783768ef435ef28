using System;

namespace SELMELIN.POCOs.Mobile.MyTasks
{
    /// <summary>
    /// The different types of task lists.
    /// </summary>
    [Flags]
    public enum MyTaskListType
    {
        /// <summary>
        /// New (unattended).
        /// </summary>
        New = 1,
        /// <summary>
        /// In Progress (accepted and started or continued).
        /// </summary>
        InProgress = 2,
        /// <summary>
        /// To Do (new or in progress).
        /// </summary>
        ToDo = 4,
        /// <summary>
        /// Completed with or without successes.
        /// </summary>
        Completed = 8
    }
}
