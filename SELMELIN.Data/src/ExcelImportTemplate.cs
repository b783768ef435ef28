/*
 * Describes one Excel import for ExcelImport. ExcelImportTemplate maps Excel column numbers to
 * target table columns and holds the sheet, row and post-import settings.
 * ExcelImportColumnSettings, keyed by the same column numbers, gives each column's target type,
 * null rule and default.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class ExcelImportTemplate
    {
        /// <summary>
        /// Excel Column No to target table column name
        /// </summary>
        public Dictionary<int, string> columnsMapper;
        /// <summary>
        /// Needs an entry for every key of columnsMapper, since the import looks up settings by
        /// Excel column number.
        /// </summary>
        public Dictionary<int, ExcelImportColumnSettings> ColumnSettings;
        public string targetTableName ;
        public string sheetColName;
        public string importSheets;
        public string excludedSheets;
        /// <summary>
        /// Format string run after the inserts; the constructor leaves it null, which skips that
        /// step.
        /// </summary>
        public string postImportProcedure;
        public int excelBatchCode;

        public string excelKeyColumn = "";
        public int startingRow = 0;

        /// <summary>
        /// A value of -1 imports every row up to the sheet end.
        /// </summary>
        public int stopIfNullColumn = -1;

        public string createUserColName = "bt_import_create_user";
        public string batchIDColName = "bt_import_batch_id";


        /// <summary>
        /// importSheets and excludeSheets are comma lists of sheet names or zero-based indexes, and
        /// an empty importSheets means all sheets.
        /// </summary>
        public ExcelImportTemplate(string TargetTable, Dictionary<int, string> columnsMap, Dictionary<int, ExcelImportColumnSettings> colSetts, int startRowIndex, string importSheets, int excelBatchCodeIndex = -1, string ExcelKeyColumn = "", string sheetColName = "", int stopIfNullColumn = -1, string excludeSheets = "")
        {
            columnsMapper = columnsMap;
            targetTableName = TargetTable;
            excelKeyColumn = ExcelKeyColumn;
            startingRow = startRowIndex;
            this.ColumnSettings = colSetts;
            this.sheetColName = sheetColName;
            this.stopIfNullColumn = stopIfNullColumn;
            this.importSheets = importSheets;
            excelBatchCode = excelBatchCodeIndex;
            this.excludedSheets = excludeSheets;
        }

    }

    public class ExcelImportColumnSettings
    {
        public Type sourceType;
        public Type TargetType;
        public bool allowNulls;
        /// <summary>
        /// Used for empty cells: converted to TargetType when building inserts, with DBNull used
        /// when this is null.
        /// </summary>
        public object defaultValue;

        public ExcelImportColumnSettings(Type sourceType, Type targetType, bool allowNulls, object defaultVal)
        {
            this.sourceType = sourceType;
            this.TargetType = targetType;
            this.allowNulls = allowNulls;
            this.defaultValue = defaultVal;
        }

    }
}
