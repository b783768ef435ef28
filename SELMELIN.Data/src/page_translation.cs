/*
 * Holds one translated text entry: the key it is found by, its display text and its tooltip, all
 * strings that read null until set.
 */
using System.Web;
using System.Data.Entity.Core.Objects;

namespace SELMELIN.Data
{
    public class page_translation
    {
        private string _key;
        private string _Text;
        private string _Tooltip;

        public string key
        {
            get { return _key; }
            set { _key = value; }
        }
        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }
        public string Tooltip
        {
            get { return _Tooltip; }
            set { _Tooltip = value; }
        }
    }

}
