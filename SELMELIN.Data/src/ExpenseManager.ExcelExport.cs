/*
 * Builds a single-sheet Excel (OpenXml) report of one expense claim and returns the file as a byte
 * array, or null when anything fails. The sheet's top five rows hold the header fields. Below
 * them, each date of the claim period gets one row, plus any detail date outside the period. A
 * final Total row follows. Columns run left to right in the order they are written: Day, Date,
 * five mileage columns, one column per used expense type (fuel types split by payment type), a
 * per-day Total, and an empty Comments column. `row_index` and `col_index` are shared cursors
 * throughout. Every later column finds its row's date by parsing the Date cell, so the Day/Date
 * section must be written before any other column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System.Data;
using Microsoft.Win32.TaskScheduler;
using SELMELIN.Utilities.Translation;
using System.Web;
using System.IO;
using System.Globalization;
using System.Drawing;
using C1.C1Excel;
using SELMELIN.Data;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        /// <summary>
        /// Loads the expense identified by `expense_id` for the current login user and lays out the
        /// sheet cell by cell. Labels are translated through `translator`. Returns the saved
        /// workbook bytes, or null after logging through `ErrorHandler` if any step throws.
        /// </summary>
        public byte[] CreateExcelFile(int expense_id, ITranslator translator, string path)
        {
            // Any exception in data loading or layout, including null dereferences from failed
            // lookups, ends up in the catch at the bottom. That catch logs it and returns null.
            try
            {
                // Uses the same `db` context as this manager, for the person and vehicle lookups
                // in the header rows.
                PersonManager p_mgr = new PersonManager(db);
                // hakee laskun tiedot
                ExpenseInfo expense = getExpenseInfo(expense_id, CurrentProfile.LoginUser);

                // The workbook is created empty; its first sheet is filled below. Each `XLStyle`
                // is constructed with this book, so the styles belong to it.
                C1XLBook b = new C1XLBook();

                // Base header style: bold, centred, thin right and bottom borders. Every other
                // bold style copies its font family and size, so changing this font changes them
                // all.
                XLStyle bold_header_default = new XLStyle(b);
                bold_header_default.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_default.AlignVert = XLAlignVertEnum.Center;
                // Replaces the style's default font with a bold font of the same family and size.
                // `XLStyle` offers no bold flag, so a new `Font` object is built.
                bold_header_default.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_default.BorderRight = XLLineStyleEnum.Thin;
                bold_header_default.BorderBottom = XLLineStyleEnum.Thin;

                // Used for the weekday cells in column 0. The double left border forms the left
                // edge of the table.
                XLStyle bold_header_category = new XLStyle(b);
                bold_header_category.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_category.AlignVert = XLAlignVertEnum.Center;
                bold_header_category.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_category.BorderLeft = XLLineStyleEnum.Double;
                bold_header_category.BorderRight = XLLineStyleEnum.Thin;
                bold_header_category.BorderBottom = XLLineStyleEnum.Thin;

                // Header style for the Date column, every expense-type column and the per-day
                // Total column. The double top and bottom borders frame the two merged header
                // rows.
                XLStyle bold_header_date = new XLStyle(b);
                bold_header_date.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_date.AlignVert = XLAlignVertEnum.Center;
                bold_header_date.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_date.BorderTop = XLLineStyleEnum.Double;
                bold_header_date.BorderRight = XLLineStyleEnum.Thin;
                bold_header_date.BorderBottom = XLLineStyleEnum.Double;

                // Applied to all five cells of the merged "Mileage" header, so the border is drawn
                // across the whole merged span.
                XLStyle bold_header_mileage_left_top = new XLStyle(b);
                bold_header_mileage_left_top.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_mileage_left_top.AlignVert = XLAlignVertEnum.Center;
                bold_header_mileage_left_top.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_mileage_left_top.BorderTop = XLLineStyleEnum.Double;
                bold_header_mileage_left_top.BorderLeft = XLLineStyleEnum.Double;
                bold_header_mileage_left_top.BorderRight = XLLineStyleEnum.Double;
                bold_header_mileage_left_top.BorderBottom = XLLineStyleEnum.Thin;

                // Used for the End, Kilometers and Work sub-headers in the second mileage header
                // row.
                XLStyle bold_header_mileage_left_bottom = new XLStyle(b);
                bold_header_mileage_left_bottom.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_mileage_left_bottom.AlignVert = XLAlignVertEnum.Center;
                bold_header_mileage_left_bottom.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_mileage_left_bottom.BorderRight = XLLineStyleEnum.Thin;
                bold_header_mileage_left_bottom.BorderBottom = XLLineStyleEnum.Double;

                // Used for the Start sub-header. The double left border separates the mileage
                // block from the Date column.
                XLStyle bold_header_mileage_middle_bottom = new XLStyle(b);
                bold_header_mileage_middle_bottom.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_mileage_middle_bottom.AlignVert = XLAlignVertEnum.Center;
                bold_header_mileage_middle_bottom.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_mileage_middle_bottom.BorderLeft = XLLineStyleEnum.Double;
                bold_header_mileage_middle_bottom.BorderRight = XLLineStyleEnum.Thin;
                bold_header_mileage_middle_bottom.BorderBottom = XLLineStyleEnum.Double;

                // Used for the Personal sub-header. The double right border closes the mileage
                // block.
                XLStyle bold_header_mileage_right_bottom = new XLStyle(b);
                bold_header_mileage_right_bottom.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_mileage_right_bottom.AlignVert = XLAlignVertEnum.Center;
                bold_header_mileage_right_bottom.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_mileage_right_bottom.BorderRight = XLLineStyleEnum.Double;
                bold_header_mileage_right_bottom.BorderBottom = XLLineStyleEnum.Double;

                // Used for the Comments header, the rightmost column. It is closed by a double
                // right border.
                XLStyle bold_header_mileage_right_top = new XLStyle(b);
                bold_header_mileage_right_top.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_mileage_right_top.AlignVert = XLAlignVertEnum.Center;
                bold_header_mileage_right_top.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_mileage_right_top.BorderTop = XLLineStyleEnum.Double;
                bold_header_mileage_right_top.BorderRight = XLLineStyleEnum.Double;
                bold_header_mileage_right_top.BorderBottom = XLLineStyleEnum.Double;

                // Used for both cells of the merged "Day" header at the top-left of the table.
                XLStyle bold_header_mileage_middle_top = new XLStyle(b);
                bold_header_mileage_middle_top.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_mileage_middle_top.AlignVert = XLAlignVertEnum.Center;
                bold_header_mileage_middle_top.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_mileage_middle_top.BorderTop = XLLineStyleEnum.Double;
                bold_header_mileage_middle_top.BorderLeft = XLLineStyleEnum.Double;
                bold_header_mileage_middle_top.BorderRight = XLLineStyleEnum.Thin;
                bold_header_mileage_middle_top.BorderBottom = XLLineStyleEnum.Double;

                // Style for the five header rows (title, category, name, vehicle, blank). Only a
                // thin bottom border separates them.
                XLStyle normal_header_title = new XLStyle(b);
                normal_header_title.AlignVert = XLAlignVertEnum.Center;
                normal_header_title.BorderBottom = XLLineStyleEnum.Thin;

                // Style for most cells of the Total row: the Date cell, the work and kilometre
                // totals, the untotalled End cell and each expense-type total.
                XLStyle normal_header_title_left = new XLStyle(b);
                normal_header_title_left.AlignVert = XLAlignVertEnum.Center;
                normal_header_title_left.BorderTop = XLLineStyleEnum.Double;
                normal_header_title_left.BorderRight = XLLineStyleEnum.Thin;
                normal_header_title_left.BorderBottom = XLLineStyleEnum.Double;

                // Used for the Start cell of the Total row, which gets a double left border but no
                // value.
                XLStyle normal_header_title_middle = new XLStyle(b);
                normal_header_title_middle.AlignVert = XLAlignVertEnum.Center;
                normal_header_title_middle.BorderTop = XLLineStyleEnum.Double;
                normal_header_title_middle.BorderLeft = XLLineStyleEnum.Double;
                normal_header_title_middle.BorderRight = XLLineStyleEnum.Thin;
                normal_header_title_middle.BorderBottom = XLLineStyleEnum.Double;

                // Used for the personal-distance total, the right edge of the mileage block in the
                // Total row.
                XLStyle normal_header_title_right = new XLStyle(b);
                normal_header_title_right.AlignVert = XLAlignVertEnum.Center;
                normal_header_title_right.BorderTop = XLLineStyleEnum.Double;
                normal_header_title_right.BorderRight = XLLineStyleEnum.Double;
                normal_header_title_right.BorderBottom = XLLineStyleEnum.Double;

                // Style for the translated "Total" label in column 0 of the last row.
                XLStyle bold_header_total_footer_left = new XLStyle(b);
                bold_header_total_footer_left.AlignHorz = XLAlignHorzEnum.Center;
                bold_header_total_footer_left.AlignVert = XLAlignVertEnum.Center;
                bold_header_total_footer_left.Font = new System.Drawing.Font(bold_header_default.Font.FontFamily, bold_header_default.Font.Size, FontStyle.Bold);
                bold_header_total_footer_left.BorderTop = XLLineStyleEnum.Double;
                bold_header_total_footer_left.BorderLeft = XLLineStyleEnum.Double;
                bold_header_total_footer_left.BorderRight = XLLineStyleEnum.Thin;
                bold_header_total_footer_left.BorderBottom = XLLineStyleEnum.Double;

                // Style for the Comments cell of the Total row, which closes the bottom-right
                // corner of the table.
                XLStyle normal_total_footer_right = new XLStyle(b);
                normal_total_footer_right.AlignVert = XLAlignVertEnum.Center;
                normal_total_footer_right.BorderTop = XLLineStyleEnum.Double;
                normal_total_footer_right.BorderRight = XLLineStyleEnum.Double;
                normal_total_footer_right.BorderBottom = XLLineStyleEnum.Double;

                // Style for ordinary daily cells: End, Kilometers, Work, expense-type amounts and
                // the per-day Total.
                XLStyle normal_amount_cell = new XLStyle(b);
                normal_amount_cell.AlignVert = XLAlignVertEnum.Center;
                normal_amount_cell.BorderRight = XLLineStyleEnum.Thin;
                normal_amount_cell.BorderBottom = XLLineStyleEnum.Thin;

                // Style for daily Start mileage cells, giving the mileage block its double left
                // border.
                XLStyle normal_amount_cell_left = new XLStyle(b);
                normal_amount_cell_left.AlignVert = XLAlignVertEnum.Center;
                normal_amount_cell_left.BorderLeft = XLLineStyleEnum.Double;
                normal_amount_cell_left.BorderRight = XLLineStyleEnum.Thin;
                normal_amount_cell_left.BorderBottom = XLLineStyleEnum.Thin;

                // Style for daily Personal mileage cells and for every empty Comments cell on the
                // day rows.
                XLStyle normal_comment_cell_left_top = new XLStyle(b);
                normal_comment_cell_left_top.AlignVert = XLAlignVertEnum.Center;
                normal_comment_cell_left_top.BorderBottom = XLLineStyleEnum.Thin;
                normal_comment_cell_left_top.BorderRight = XLLineStyleEnum.Double;

                // Style for the grand total, the Total-row cell of the Total column, boxed with
                // double borders on all sides.
                XLStyle normal_grand_total_cell = new XLStyle(b);
                normal_grand_total_cell.AlignVert = XLAlignVertEnum.Center;
                normal_grand_total_cell.BorderTop = XLLineStyleEnum.Double;
                normal_grand_total_cell.BorderLeft = XLLineStyleEnum.Double;
                normal_grand_total_cell.BorderRight = XLLineStyleEnum.Double;
                normal_grand_total_cell.BorderBottom = XLLineStyleEnum.Double;

                // Style for the centred date cells in column 1 of each day row.
                XLStyle normal_day_date_cell_center = new XLStyle(b);
                normal_day_date_cell_center.AlignHorz = XLAlignHorzEnum.Center;
                normal_day_date_cell_center.AlignVert = XLAlignVertEnum.Center;
                normal_day_date_cell_center.BorderRight = XLLineStyleEnum.Thin;
                normal_day_date_cell_center.BorderBottom = XLLineStyleEnum.Thin;

                // A new `C1XLBook` starts with one sheet, and the whole report is written to it.
                XLSheet sheet = b.Sheets[0];

                // Zero-based cursors for the cell being written. `col_index` only moves right;
                // `row_index` is moved explicitly between the header rows, the day rows and the
                // column headers.
                int row_index = 0;
                int col_index = 0;

                // A single date format is used to parse header dates and detail dates, to write
                // the Date cells and to parse those cells back. The read-back lookups depend on
                // all of these agreeing.
                string compDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");

                // If either header date does not match `compDateFormat`, the outcome depends on
                // `parseDate`; any exception it throws reaches the outer catch.
                DateTime end_date = languagefunctions.parseDate((expense.Header.enddate), compDateFormat);
                DateTime start_date = languagefunctions.parseDate((expense.Header.startdate), compDateFormat);

                // generate all dates of the period
                List<DateTime> dates = new List<DateTime>();
                // Subtracting the `.Date` parts ignores any time of day. Example: start 1.9 and
                // end 3.9 give a difference of 2 days.
                TimeSpan diff = end_date.Date - start_date.Date;
                int days = (int)diff.TotalDays;
                // The loop runs `days + 1` times, so both ends are included; the example above
                // yields 1.9, 2.9 and 3.9. If the end date precedes the start date, `days` is
                // negative and no period dates are added.
                for (int i = 0; i < days + 1; i++)
                {
                    dates.Add(start_date.Date.AddDays(i));
                }

                // generate dates that the worker worked the day, currently does not include days of the period
                // 15.9.2015 updated so it checks if someone is charging freetime or some other time at some other allowed time of month
                foreach (string expense_date in expense.Details.Select(o => o.expense_date))
                {
                    // Each detail date is parsed with the same format as the header dates, so the
                    // comparisons below are between like values.
                    DateTime day = languagefunctions.parseDate(expense_date, compDateFormat);
                    // Only dates outside the period are added, since dates inside it already have
                    // a row. The `Contains` check keeps several details on the same outside date
                    // from creating duplicate rows.
                    if (((day < start_date) || (day > end_date)) && !dates.Contains(day))
                    {
                        dates.Add(languagefunctions.parseDate(expense_date, compDateFormat));
                    }
                }

                // Sorting puts extra dates before or after the period in calendar order. In the
                // example, a detail dated 5.9 becomes the fourth of four rows.
                dates = dates.OrderBy(o => o).ToList();

                #region Header

                // excel sheet width of columns
                int header_column_width = 4;

                // Title
                sheet[row_index, col_index].Value = translator.Translate("Title");
                // Every header row has its label in column 0 and its value in column 1. Columns 1
                // to 4 are merged so the value spans the table's left part.
                sheet[row_index, col_index].Style = normal_header_title;
                // `XLCellRange` takes first row, last row, first column and last column. This one
                // merges row 0, columns 1 to `header_column_width`.
                sheet.MergedCells.Add(new XLCellRange(0, 0, 1, header_column_width));
                sheet[row_index, col_index + 1].Value = expense.Header.title;

                // The style is set on every cell of the merged range, from column 1 to 4
                // inclusive, so the bottom border runs under the whole value.
                for (int i = 1; i <= header_column_width; i++)
                {
                    sheet[row_index, col_index + i].Style = normal_header_title;
                }

                row_index++;

                // Category
                sheet[row_index, col_index].Value = translator.Translate("Category");
                sheet[row_index, col_index].Style = normal_header_title;
                // The merge ranges here use fixed row numbers, not `row_index`. This one covers
                // row 1, which is the current row.
                sheet.MergedCells.Add(new XLCellRange(1, 1, 1, header_column_width));
                sheet[row_index, col_index + 1].Value = this.GetExpenseCategoryName(expense.Header.category_id);

                for (int i = 1; i <= header_column_width; i++)
                {
                    sheet[row_index, col_index + i].Style = normal_header_title;
                }

                row_index++;

                // Name
                sheet[row_index, col_index].Value = translator.Translate("Name");
                sheet[row_index, col_index].Style = normal_header_title;
                // Across the five header blocks the fixed merges cover rows 0, 1, 3, 4 and 2. So
                // each of rows 0 to 4 ends up merged over columns 1 to 4, though each merge is
                // declared in a different block.
                sheet.MergedCells.Add(new XLCellRange(3, 3, 1, header_column_width));
                // The person is looked up by the header's `person_id`. If the lookup gives null,
                // the name formatting throws and the method returns null through the outer catch.
                person person = p_mgr.getPersonByUserID(expense.Header.person_id);
                sheet[row_index, col_index + 1].Value = string.Format("{0} {1}", person.first_name, person.last_name);

                for (int i = 1; i <= header_column_width; i++)
                {
                    sheet[row_index, col_index + i].Style = normal_header_title;
                }

                row_index++;

                // Vehicle
                sheet[row_index, col_index].Value = translator.Translate("Vehicle");
                sheet[row_index, col_index].Style = normal_header_title;
                sheet.MergedCells.Add(new XLCellRange(4, 4, 1, header_column_width));
                // With no vehicle found for the person and company, the cell gets an empty string
                // instead of a registration number.
                company_vehicle vehicle = p_mgr.GetPersonsVehicle(expense.Header.person_id, expense.Header.company_id);
                sheet[row_index, col_index + 1].Value = vehicle != null ? vehicle.registration_number : String.Empty;

                for (int i = 1; i <= header_column_width; i++)
                {
                    sheet[row_index, col_index + i].Style = normal_header_title;
                }

                row_index++;

                // Empty line
                sheet[row_index, col_index].Value = "";
                // A blank, styled spacer row separates the header fields from the table.
                sheet[row_index, col_index].Style = normal_header_title;
                sheet.MergedCells.Add(new XLCellRange(2, 2, 1, header_column_width));
                sheet[row_index, col_index + 1].Value = "";

                for (int i = 1; i <= header_column_width; i++)
                {
                    sheet[row_index, col_index + i].Style = normal_header_title;
                }

                row_index++;
                #endregion Header

                // the first row that contains data
                int first_data_row = row_index;

                // Moves past the two column-header rows, so day rows start at row 7. Date `i` sits
                // at row 7 + i, and the Total row at 7 + `dates.Count`.
                row_index += 2;

                #region Day
                // Writes the Day and Date cells of every day row first. Every later column reads
                // its row's date back from column 1.
                for (int i = 0; i < dates.Count; i++)
                {
                    // The weekday is rendered with en-US culture, so the translator always
                    // receives an English day name such as "Monday" as its key.
                    sheet[row_index + i, 0].Value = translator.Translate(dates[i].ToString("dddd", new CultureInfo("en-US")));
                    sheet[row_index + i, 0].Style = bold_header_category;

                    // Written with the same format used for parsing, so `parseDate` on this cell's
                    // text later recovers the same day.
                    sheet[row_index + i, 1].Value = languagefunctions.formatDate(dates[i], compDateFormat);
                    sheet[row_index + i, 1].Style = normal_day_date_cell_center;
                }

                // Total
                sheet[row_index + dates.Count, 0].Value = translator.Translate("Total");
                sheet[row_index + dates.Count, 0].Style = bold_header_total_footer_left;
                sheet[row_index + dates.Count, 1].Style = normal_header_title_left;
                // Goes back to row 5 to write the two-row column headers above the data just
                // written.
                row_index -= 2;

                // Merges rows 5 and 6 in column 0 for the "Day" header. Both cells are styled so
                // the borders show on the merged block.
                sheet.MergedCells.Add(new XLCellRange(row_index, row_index + 1, col_index, col_index));
                sheet[row_index, 0].Value = translator.Translate("Day");
                for (int i = 0; i < 2; i++)
                {
                    sheet[row_index + i, 0].Style = bold_header_mileage_middle_top;
                }
                // `col_index` becomes 1; each section below writes at the current column and then
                // advances.
                col_index++;
                #endregion Day

                #region Date
                // The Date header is merged over rows 5 and 6 in column 1.
                sheet.MergedCells.Add(new XLCellRange(row_index, row_index + 1, col_index, col_index));
                sheet[row_index, 1].Value = translator.Translate("Date");
                for (int i = 0; i < 2; i++)
                {
                    sheet[row_index + i, 1].Style = bold_header_date;
                }
                col_index++;
                #endregion Date

                #region Expense Item Types
                // All types of the current team
                List<sys_expense_item_base_type> sys_all_types = this.getExpenseItemBaseTypes();
                // Expense item types available to the current login user; their `type_id` values
                // are matched against the expense details.
                List<expense_item_type> all_types = this.getExpenseItemTypes(CurrentProfile.LoginUser);

                // All types of the current expense
                // distinct to avoid duplicates
                IEnumerable<int> current_expense_item_types = expense.Details.Select(d => d.type_id).Distinct();

                // 4 is the amount of extra cells that is added to the horizontal merge below
                int mileage_extra_cells = 4;

                // Mileage
                sheet.MergedCells.Add(new XLCellRange(row_index, row_index, col_index, col_index + mileage_extra_cells));
                // Written at row 5, column 2. The merge above makes it span columns 2 to 6.
                sheet[row_index, col_index].Value = translator.Translate("Mileage");
                for (int i = 0; i <= mileage_extra_cells; i++)
                {
                    sheet[row_index, col_index + i].Style = bold_header_mileage_left_top;
                }
                // Mileage throughout the period
                sheet[row_index + 1, col_index].Value = translator.Translate("Start");
                sheet[row_index + 1, col_index].Style = bold_header_mileage_middle_bottom;
                col_index++;
                sheet[row_index + 1, col_index].Value = translator.Translate("End");
                sheet[row_index + 1, col_index].Style = bold_header_mileage_left_bottom;
                col_index++;
                sheet[row_index + 1, col_index].Value = translator.Translate("Kilometers");
                sheet[row_index + 1, col_index].Style = bold_header_mileage_left_bottom;
                col_index++;
                sheet[row_index + 1, col_index].Value = translator.Translate("Work");
                sheet[row_index + 1, col_index].Style = bold_header_mileage_left_bottom;
                col_index++;
                sheet[row_index + 1, col_index].Value = translator.Translate("Personal");
                sheet[row_index + 1, col_index].Style = bold_header_mileage_right_bottom;
                // `col_index` is now 7. The mileage loop below addresses the five mileage columns
                // backwards, from `col_index - 1` (Personal) to `col_index - 5` (Start).
                col_index++;

                // All mileage records of this expense for the current login user. They are matched
                // to rows by date below.
                List<expense_mileage> mileages = GetExpenseMileage(CurrentProfile.LoginUser, expense_id);

                // Runs one step beyond the last date; the extra step (`i == dates.Count`) fills
                // the Total row.
                for (int i = 0; i <= dates.Count; i++)
                {
                    if (i == dates.Count) // total
                    {
                        // The totals count only records dated within the header period. Rows added
                        // for detail dates outside the period can show daily mileage that is left
                        // out of these sums.
                        IEnumerable<expense_mileage> period_mileages = mileages.Where(m => m.mileage_date.Date >= start_date.Date && m.mileage_date.Date <= end_date.Date);
                        // Kilometres driven are end reading minus start reading, per record.
                        // Example: readings 12 000 and 12 150 add 150.
                        decimal total_mileage = period_mileages.Sum(m => m.end_mileage - m.start_mileage);
                        decimal total_work_mileage = period_mileages.Sum(m => m.work_distance);
                        decimal total_personal_mileage = period_mileages.Sum(m => m.personal_distance);

                        #region Total Mileage
                        // The Start and End columns of the Total row get styles only; summing
                        // odometer readings has no meaning, so no value is written.
                        sheet[row_index + 2 + i, col_index - 1].Value = total_personal_mileage;
                        sheet[row_index + 2 + i, col_index - 1].Style = normal_header_title_right;

                        sheet[row_index + 2 + i, col_index - 2].Value = total_work_mileage;
                        sheet[row_index + 2 + i, col_index - 2].Style = normal_header_title_left;

                        sheet[row_index + 2 + i, col_index - 3].Value = total_mileage;
                        sheet[row_index + 2 + i, col_index - 3].Style = normal_header_title_left;

                        sheet[row_index + 2 + i, col_index - 4].Style = normal_header_title_left;

                        sheet[row_index + 2 + i, col_index - 5].Style = normal_header_title_middle;
                        #endregion Total Mileage
                    }
                    else
                    {
                        // The row's date is recovered by parsing the Date cell written earlier.
                        // This depends on that cell's value and format.
                        DateTime row_date = (languagefunctions.parseDate(sheet[row_index + 2 + i, 1].Value.ToString(), compDateFormat));
                        // Only the first mileage record of a given day is shown. Any further
                        // record on the same day is left out of the daily row but still counted in
                        // the period totals.
                        expense_mileage row_mileage = mileages.FirstOrDefault(m => m.mileage_date.Date == row_date.Date);

                        // Days without a mileage record get no values, but the styles below are
                        // still applied so the grid borders stay continuous.
                        if (row_mileage != null)
                        {
                            sheet[row_index + 2 + i, col_index - 1].Value = row_mileage.personal_distance;
                            sheet[row_index + 2 + i, col_index - 2].Value = row_mileage.work_distance;
                            sheet[row_index + 2 + i, col_index - 3].Value = row_mileage.end_mileage - row_mileage.start_mileage;
                            sheet[row_index + 2 + i, col_index - 4].Value = row_mileage.end_mileage;
                            sheet[row_index + 2 + i, col_index - 5].Value = row_mileage.start_mileage;
                        }

                        sheet[row_index + 2 + i, col_index - 1].Style = normal_comment_cell_left_top;
                        sheet[row_index + 2 + i, col_index - 2].Style = normal_amount_cell;
                        sheet[row_index + 2 + i, col_index - 3].Style = normal_amount_cell;
                        sheet[row_index + 2 + i, col_index - 4].Style = normal_amount_cell;
                        sheet[row_index + 2 + i, col_index - 5].Style = normal_amount_cell_left;
                    }
                }

                // This holds every type used by the expense, not just fuel types; it is narrowed
                // to fuel by base type below.
                IEnumerable<expense_item_type> fuel_types = all_types
                    .Where(t => current_expense_item_types.Contains(t.type_id));

                // this should work if only one type of fuel base type exists
                // if all users create their own version of types...
                // ... then it wont work well
                sys_expense_item_base_type base_type_fuel = sys_all_types.FirstOrDefault(base_type => base_type.code == "fuel");

                // Fuel-based types are placed first, then all other used types, each group keeping
                // the order of `all_types`. So fuel columns always come right after the mileage
                // block.
                List<expense_item_type> sorted_categories = new List<expense_item_type>();
                sorted_categories.AddRange(fuel_types.Where(t => base_type_fuel.type_id == t.base_type_id).ToList());
                sorted_categories.AddRange(fuel_types.Where(t => !(base_type_fuel.type_id == t.base_type_id)).ToList());

                // first the fueltypes
                foreach (expense_item_type category in sorted_categories)
                {
                    // this checks if it is a fuel expense (currently only one fuel base is allowed)
                    if (fuel_types.Where(t => base_type_fuel.type_id == t.base_type_id).ToList().Contains(category))
                    {
                        // get the payment types that are already used
                        List<int> usedFuelPaymentTypesIDs = expense.Details.Where(d => d.type_id == category.type_id).Select(d => d.payment_type).Distinct().ToList();
                        // iterate through all paytypes specific for this type
                        foreach (expense_payment_type usedPayType in
                            db.expense_payment_type.Where(pt => usedFuelPaymentTypesIDs.Contains(pt.type_id)).ToList())
                        {
                            // Each type column's header is merged over the two header rows, 5 and
                            // 6, like Day and Date.
                            sheet.MergedCells.Add(new XLCellRange(row_index, row_index + 1, col_index, col_index));
                            sheet[row_index, col_index].Value = category.description + " - " + usedPayType.description;
                            for (int i = 0; i < 2; i++)
                            {
                                sheet[row_index + i, col_index].Style = bold_header_date;
                            }

                            // As in the mileage loop, indices 0 to `dates.Count - 1` are day rows
                            // and the last step writes the Total row.
                            for (int i = 0; i <= dates.Count; i++)
                            {
                                if (i == dates.Count) // total
                                {
                                    decimal total = 0;
                                    // An Incomplete expense shows the claimed `expense_amount`;
                                    // any other status shows `expense_amount_approved`. The same
                                    // rule is used in every amount cell below.
                                    if (expense.Header.status == (int)expenseStatus.Incomplete)
                                    { // Check if expense is submitted. If it is, pick submitted amount.
                                        // item has specific type and payment type

                                        // this part just searches the required data, similiar code used in every amount getter part
                                        total = expense.Details.Where(item => item.type_id == category.type_id && item.payment_type == usedPayType.type_id
                                                ).Select(item => item.expense_amount).Sum();
                                    }else
                                    { 
                                        // The column total sums all details of this type and
                                        // payment type, whatever their date. So it also includes
                                        // details on dates outside the header period.
                                        total = expense.Details.Where(item => item.type_id == category.type_id && item.payment_type == usedPayType.type_id
                                                ).Select(item => item.expense_amount_approved).Sum();
                                    }

                                    // Row `row_index + 2 + i` is the Total row here, because
                                    // `row_index` is still 5.
                                    sheet[row_index + 2 + i, col_index].Value = total;
                                    sheet[row_index + 2 + i, col_index].Style = normal_header_title_left;
                                }
                                else // amounts at ...
                                {
                                    // The row's date comes from the Date cell, as in the mileage
                                    // loop.
                                    DateTime row_date = (languagefunctions.parseDate(sheet[row_index + 2 + i, 1].Value.ToString(), compDateFormat));

                                    decimal amount_for_day = 0;
                                    // Sums rather than picks one item, so several entries of the
                                    // same type, payment type and day add up in one cell.
                                    if (expense.Header.status == (int)expenseStatus.Incomplete)
                                    {
                                        amount_for_day = expense.Details.Select(item =>
                                                    new
                                                    {
                                                        item, // so select all the expense items
                                                        item_date = languagefunctions.parseDate(item.expense_date, compDateFormat) // and parse their dates
                                                    })
                                                // then where the item has the type, the date of the row
                                                // and the single payment type, so that it is not summed multiple times
                                            .Where(a => a.item.type_id == category.type_id && a.item_date.Date == row_date.Date
                                            && a.item.payment_type == usedPayType.type_id
                                                ).Select(a => a.item.expense_amount // then just select all the item amounts
                                                ).Sum(); // and sum them, as there maybe multiple entriees of driving at same day for example
                                    }
                                    else
                                    {
                                        amount_for_day = expense.Details.Select(item =>
                                                    new
                                                    {
                                                        item,
                                                        item_date = languagefunctions.parseDate(item.expense_date, compDateFormat)
                                                    })
                                            .Where(a => a.item.type_id == category.type_id && a.item_date.Date == row_date.Date
                                            && a.item.payment_type == usedPayType.type_id
                                                ).Select(a => a.item.expense_amount_approved
                                                ).Sum();
                                    }

                                    // Days with no matching items get 0, not an empty cell.
                                    sheet[row_index + 2 + i, col_index].Value = amount_for_day;
                                    sheet[row_index + 2 + i, col_index].Style = normal_amount_cell;
                                }
                            }
                            // Moves to the next column once this payment type's column is
                            // finished; a fuel category can advance `col_index` several times.
                            col_index++;
                        }
                    }else
                    {
                        // A type that is not fuel gets a single column, whatever payment types its
                        // items use.
                        sheet.MergedCells.Add(new XLCellRange(row_index, row_index + 1, col_index, col_index));
                        sheet[row_index, col_index].Value = category.description;
                        for (int i = 0; i < 2; i++)
                        {
                            sheet[row_index + i, col_index].Style = bold_header_date;
                        }

                        // Same row layout as the fuel columns: day rows first, then the Total row
                        // on the last step.
                        for (int i = 0; i <= dates.Count; i++)
                        {
                            if (i == dates.Count) // total
                            {
                                decimal total = 0;
                                // The total covers all details of this type across all payment
                                // types and dates.
                                if (expense.Header.status == (int)expenseStatus.Incomplete)
                                { // Check if expense is submitted. If it is, pick submitted amount.
                                // item has specific type
                                    total = expense.Details.Where(item => item.type_id == category.type_id
                                            ).Select(item => item.expense_amount).Sum();
                                }else 
                                { total = expense.Details.Where(item => item.type_id == category.type_id
                                            ).Select(item => item.expense_amount_approved).Sum();
                                }

                                // The column total uses the Total-row style shared with the fuel
                                // and mileage totals.
                                sheet[row_index + 2 + i, col_index].Value = total;
                                sheet[row_index + 2 + i, col_index].Style = normal_header_title_left;
                            }
                            else// amounts at ...
                            {
                                // The row's date is again parsed back from column 1.
                                DateTime row_date = (languagefunctions.parseDate(sheet[row_index + 2 + i, 1].Value.ToString(), compDateFormat));

                                decimal amount_for_day = 0;
                                if (expense.Header.status == (int)expenseStatus.Incomplete)
                                { // Check if expense is submitted. If it is, pick submitted amount.
                                    // Filters on type and day only, so items of every payment type
                                    // are summed into this one cell.
                                    amount_for_day = expense.Details.Select(item =>
                                            new
                                            {
                                                item,
                                                item_date = languagefunctions.parseDate(item.expense_date, compDateFormat)
                                            })
                                        .Where(a => a.item.type_id == category.type_id && a.item_date.Date == row_date.Date
                                            ).Select(a => a.item.expense_amount
                                            ).Sum();
                                }else
                                {
                                    amount_for_day = expense.Details.Select(item =>
                                            new
                                            {
                                                item,
                                                item_date = languagefunctions.parseDate(item.expense_date, compDateFormat)
                                            })
                                        .Where(a => a.item.type_id == category.type_id && a.item_date.Date == row_date.Date
                                            ).Select(a => a.item.expense_amount_approved
                                            ).Sum();
                                }

                                // Zero is written for days with no items of this type.
                                sheet[row_index + 2 + i, col_index].Value = amount_for_day;
                                sheet[row_index + 2 + i, col_index].Style = normal_amount_cell;
                            }
                        }
                        // Exactly one column is used per type that is not fuel.
                        col_index++;
                    }
                }

                // Payable
                sheet.MergedCells.Add(new XLCellRange(row_index, row_index + 1, col_index, col_index));
                // This Total column sums every detail per day, whatever its type or payment type,
                // so it should equal the sum of the type columns on each row.
                sheet[row_index, col_index].Value = translator.Translate("Total");
                for (int i = 0; i < 2; i++)
                {
                    sheet[row_index + i, col_index].Style = bold_header_date;
                }

                // As above, the last step (`i == dates.Count`) writes the grand total into the
                // Total row.
                for (int i = 0; i <= dates.Count; i++)
                {
                    if (i == dates.Count) // total
                    {
                        decimal total = 0;
                        if (expense.Header.status == (int)expenseStatus.Incomplete)
                        { // Check if expense is submitted. If it is, pick submitted amount.
                            // The grand total sums all details with the same status-dependent
                            // amount field as the type columns.
                            total = expense.Details.Select(s => s.expense_amount).Sum();
                        }else
                        {
                            total = expense.Details.Select(s => s.expense_amount_approved).Sum();
                        }
                        sheet[row_index + 2 + i, col_index].Value = total;
                        // Only this cell gets the grand-total style, boxed with double borders to
                        // stand out in the Total row.
                        sheet[row_index + 2 + i, col_index].Style = normal_grand_total_cell;
                    }
                    else // amounts at ...
                    {
                        // The date is read back from the Date cell, the same as for the type
                        // columns.
                        DateTime row_date = (languagefunctions.parseDate(sheet[row_index + 2 + i, 1].Value.ToString(), compDateFormat));

                        decimal amount_for_day = 0;
                        if (expense.Header.status == (int)expenseStatus.Incomplete)
                        { // Check if expense is submitted. If it is, pick submitted amount.
                            // Items are matched only by day, so every type and payment type on
                            // that date is summed.
                            amount_for_day = expense.Details.Select(item =>
                                    new
                                    {
                                        item,
                                        item_date = languagefunctions.parseDate(item.expense_date, compDateFormat)
                                    })
                                .Where(a => a.item_date.Date == row_date.Date
                                    ).Select(a => a.item.expense_amount
                                    ).Sum();
                        }else
                        {
                            amount_for_day = expense.Details.Select(item =>
                                    new
                                    {
                                        item,
                                        item_date = languagefunctions.parseDate(item.expense_date, compDateFormat)
                                    })
                                .Where(a => a.item_date.Date == row_date.Date
                                    ).Select(a => a.item.expense_amount_approved
                                    ).Sum();
                        }
                        sheet[row_index + 2 + i, col_index].Value = amount_for_day;
                        sheet[row_index + 2 + i, col_index].Style = normal_amount_cell;
                    }
                }
                // Moves to the column after Total, which holds the Comments column.
                col_index++;
                #endregion Expense Item Types

                #region Comments
                // The Comments header is merged over rows 5 and 6, like the other column headers.
                sheet.MergedCells.Add(new XLCellRange(row_index, row_index + 1, col_index, col_index));
                sheet[row_index, col_index].Value = translator.Translate("Comments");
                for (int i = 0; i < 2; i++)
                {
                    sheet[row_index + i, col_index].Style = bold_header_mileage_right_top;
                }
                // comments only empty cells
                for (int i = 2; i <= dates.Count + 1; i++)
                {
                    // Rows 7 to `6 + dates.Count` are the day rows. Their Comments cells are
                    // styled but left empty for the reader to fill in.
                    sheet[row_index + i, col_index].Style = normal_comment_cell_left_top;
                }

                // `row_index + dates.Count + 2` is the Total row; its Comments cell gets the
                // bottom-right footer style.
                sheet[row_index + dates.Count + 2, col_index].Style = normal_total_footer_right;
                col_index++;
                #endregion Comments

                #region Save to file
                // `row_index` becomes `8 + dates.Count`, one past the Total row. This gives the
                // exclusive end of the height loop below.
                row_index += dates.Count + 3;
                // Column widths are fitted from `first_data_row` downward, so the long header
                // values in rows 0 to 4 are kept out of the fit.
                AutoSizeColumns(sheet, first_data_row);
                
                // set rows width that may contain headers and the "total" row with check marks
                for (int i = 0; i < first_data_row; i++)
                {
                    // Header rows 0 to 4 are set to 1.5 times the default row height.
                    sheet.Rows[i].Height = (int)(sheet.DefaultRowHeight * 1.5);
                }
                // set rows width that may contai only totals
                for (int i = first_data_row; i < row_index; i++)
                {
                    // Rows from the column headers through the Total row are set to twice the
                    // default height. Example: with four dates these are rows 5 to 11.
                    sheet.Rows[i].Height = sheet.DefaultRowHeight * 2;
                }
                
                // The workbook is written to memory, not to disk, and the `using` releases the
                // stream once the bytes are copied.
                using (MemoryStream excelFile = new MemoryStream())
                {
                    byte[] excelFileAndImageCopy = null;
                    try
                    {
                        // `FileFormat.OpenXml` writes the xlsx format.
                        b.Save(excelFile, FileFormat.OpenXml);
                        // `ToArray` copies the stream's contents into a new array, so the result
                        // stays valid after the stream is disposed.
                        excelFileAndImageCopy = excelFile.ToArray();
                    } catch (Exception ex)
                    {
                        // A save failure is logged under its own location tag, separate from
                        // layout failures. It returns null, like the outer catch.
                        ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:CreateExcelFile(ExcelFileStreamCopy)", expense_id.ToString());
                        return null;
                    }
                    // On success the caller receives the complete xlsx file as bytes.
                    return excelFileAndImageCopy;
                }
                #endregion Save to file
            }
            catch(Exception ex)
            {
                // Any failure before saving is logged with the expense id and returns null.
                // Callers must therefore check for null rather than expect an exception.
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:CreateExcelFile", expense_id.ToString());
                return null;
            }
        }

    }
}
