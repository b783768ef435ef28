using System.Collections.Generic;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Representa o cabe√ßalho e detalhes de um datasource
    /// </summary>
    public class DatasourceInfo
    {
        /// <summary>
        /// Header and its detail rows travel together so one request can save both.
        /// </summary>
        public Datasource Header { get; set; }
        public List<DatasourceDetails> Details { get; set; }
        public List<int> DetailIdsToDelete { get; set; }
        public bool success { get; set; }
        public bool ChangesConfirmed { get; set; }
    }
}
