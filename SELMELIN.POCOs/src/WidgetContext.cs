namespace SELMELIN.POCOs
{
    /// <summary>
    /// Supported widget types
    /// </summary>
    public enum WidgetContext
    {
        /// <summary>
        /// Onboarding widgets
        /// </summary>
        Onboarding = 10,

        /// <summary>
        /// Notification widgets
        /// </summary>
        Notification = 20,

        /// <summary>
        /// System widgets
        /// </summary>
        System = 30,

        /// <summary>
        /// User widgets
        /// </summary>
        User = 40
    }
}
