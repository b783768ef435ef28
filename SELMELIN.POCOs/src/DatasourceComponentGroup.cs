using System;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// A titled group of data-source components, owned by one company, with audit fields.
    /// </summary>
    public class DatasourceComponentGroup
    {
        #region Properties
        /// <summary>
        /// component_group_id
        /// </summary>
        public int component_group_id { get; set; }

        /// <summary>
        /// company_id
        /// </summary>
        public int company_id { get; set; }

        /// <summary>
        /// title
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// comments
        /// </summary>
        public string comments { get; set; }

        /// <summary>
        /// create_user
        /// </summary>
        public int create_user { get; set; }

        /// <summary>
        /// create_date
        /// </summary>
        public System.DateTime create_date { get; set; }

        /// <summary>
        /// last_user
        /// </summary>
        public int last_user { get; set; }

        /// <summary>
        /// last_update
        /// </summary>
        public System.DateTime last_update { get; set; }

        #endregion Properties
    }
}
