namespace SELMELIN.POCOs
{
    /// <summary>
    /// Trigger type for schedules
    /// </summary>
    public enum ScheduleType
    {
        /// <summary>
        /// Run at SQL Server start
        /// </summary>
        StartWhenSqlServerStarts = 0,

        /// <summary>
        /// Triggered when CPU has been idle
        /// </summary>
        StartWhenCPUBecomesIdle = 1,

        /// <summary>
        /// Set single or multiple elapse timestamps
        /// </summary>
        Recurring = 2,

        /// <summary>
        /// Run once
        /// </summary>
        OneTime = 3
    }
}
