namespace SELMELIN.POCOs
{
    /// <summary>
    /// Supported widget types
    /// </summary>
    public enum WidgetType
    {
        /// <summary>
        /// Small square widget
        /// </summary>
        SmallWidget = 10,

        /// <summary>
        /// Resizeable quick link widget
        /// </summary>
        QuickLink = 20,

        /// <summary>
        /// Grid widget
        /// </summary>
        Grid = 30,

        /// <summary>
        /// Resizeable card with customized content
        /// </summary>
        Card = 40
    }
}
