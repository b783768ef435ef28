using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Places one control kind on a page; the nullable parent_id nests controls, with null at the
    /// top level.
    /// </summary>
    public class web_page_control
    {
        public int id { get; set; }
        public int web_page_available_control_id { get; set; }
        public int page_id { get; set; }
        public Nullable<int> parent_id { get; set; }
        public string description { get; set; }
    }
}
