/*
 * Carries the options for importing products from a spreadsheet: the file code, the first data
 * row, the column index of each product field, a target row count, how conflicts and category or
 * unit matches are settled, and selected category and unit ids.
 */
using System;

namespace SELMELIN.Data
{
    public class ProductExcelImportSettings
    {
        public string filecode { get; set; }
        public int firstRowIndex { get; set; }
        public int codeIndex { get; set; }
        public int nameIndex { get; set; }
        public int priceIndex { get; set; }
        public int categoryIndex { get; set; }
        public int uomIndex { get; set; }
        public int rowsTargetNumber { get; set; }
        /// <summary>
        /// The conflict and match methods are free strings; nothing here checks them, so any
        /// spelling a caller passes is kept as given.
        /// </summary>
        public String conflictResolveMethod { get; set; }
        public String categoryMatchMethod { get; set; }
        public String uomMatchMethod { get; set; }
        public int selectedCategory { get; set; }
        public int selectedUOM { get; set; }
        public Boolean autoDetectRowNumber { get; set; }
    }
}
