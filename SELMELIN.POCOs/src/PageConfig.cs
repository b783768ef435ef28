/*
 * Holds identifiers for a rendered page. The constructor lower-cases the language and window id,
 * then builds pageid from the page code and the lower-cased window id. BasePageConfig wraps one
 * instance.
 */
namespace SELMELIN.POCOs
{
    public class BasePageConfig
    {
        public PageConfig pageConfig { get; set; }
    }
    public class PageConfig
    {
        public string pageid { get; set; }
        public string language { get; set; }
        public string pagecode { get; set; }
        public string winid { get; set; }
        public string keyid { get; set; }

        public PageConfig(string language, string id, string keyid, string pagecode)
        {
            // language must be non-null, because ToLower is called on it directly; id may be null.
            this.language = language.ToLower();
            this.winid = id?.ToLower();
            this.pagecode = pagecode;
            this.keyid = keyid;
            // Uses the lower-cased winid. For example, pagecode "INV" with id "Main" gives
            // "INV_main", and a null id gives "INV_".
            this.pageid = pagecode + "_" + winid;
        }
    }
}
