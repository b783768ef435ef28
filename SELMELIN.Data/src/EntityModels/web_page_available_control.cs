using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one control kind; the nullable parent_id lets top-level kinds have no parent.
    /// </summary>
    public class web_page_available_control
    {
        public int id { get; set; }
        public string description { get; set; }
        public Nullable<int> parent_id { get; set; }
    }
}
