/*
 * Defines attributes that mark which properties of a class become Excel columns and what the
 * worksheet is called; NPOICom reads them through reflection during export.
 */
using NPOI.SS.UserModel;
using System;
using NPOI.HSSF.UserModel;

namespace BELLETO.Model.Common
{
    /// <summary>
    /// 自定义Excel列名
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExcelColumn : Attribute
    {
        /// <summary>
        /// The cell type defaults to String. Index sets the column's left-to-right position, and
        /// ColumnName becomes the header text in the first row.
        /// </summary>
        public ExcelColumn(CellType type = CellType.String)
        {
            this.ColumnType = type;
        }
        private CellType _ColumnType;
        private string _ColumnName;
        private int _Index;
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
        public CellType ColumnType
        {
            get { return _ColumnType; }
            set { _ColumnType = value; }
        }

        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExcelSheetAttribute : Attribute
    {
        private string _SheetName;
        /// <summary>
        /// Names the exported worksheet; a type without this attribute is written to a sheet called
        /// "sheet1".
        /// </summary>
        public ExcelSheetAttribute(string sheetName)
        {
            this.SheetName = sheetName;
        }
        public string SheetName
        {
            get { return _SheetName; }
            set { _SheetName = value; }
        }
    }
}
