/*
 * Bundles a request header with its line items. Header and Items wrap the public fields
 * _editorQuoteRequest and _editorQuoteRequestItems, so both routes reach the same objects, and
 * both read null until set.
 */
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class QuoteRequestInfo
    {
        public QuoteRequest _editorQuoteRequest;
        public List<QuoteRequestItem> _editorQuoteRequestItems;

        public QuoteRequest Header
        {
            get { return _editorQuoteRequest; }
            set { _editorQuoteRequest = value; }
        }
        public List<QuoteRequestItem> Items
        {
            get { return _editorQuoteRequestItems; }
            set { _editorQuoteRequestItems = value; }
        }
    }
}
