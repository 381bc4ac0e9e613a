/*
 * Writes a list of objects to an .xls workbook. Reflection collects the properties that carry
 * ExcelColumn, and a sorted dictionary orders them by Index. The first row gets the column names,
 * and each later row holds one item's values written as text. The sheet name comes from
 * ExcelSheetAttribute on the type, and the file at strFilePath is created or overwritten.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace BELLETO.Model.Common
{
    public class NPOICom
    {
        public static void ExportDataToExcelFile<T>(string strFilePath, List<T> data) where T : class
        {
            Type type = typeof(T);
            string sheetName = "sheet1";
            #region 获取sheetName
            if (type.IsDefined(typeof(ExcelSheetAttribute), false))
            {
                var sheetAttr = (ExcelSheetAttribute)type.GetCustomAttributes(typeof(ExcelSheetAttribute), false)[0];
                sheetName = sheetAttr.SheetName;
            }
            #endregion
            PropertyInfo[] propertyInfos = type.GetProperties();
            //相当于数据库中的列
            CompareExcelProperty comparer = new CompareExcelProperty();
            SortedDictionary<ExcelColumn, PropertyInfo> dictionary = new SortedDictionary<ExcelColumn, PropertyInfo>(comparer);
            #region 获取需要导出的列
            foreach (var propertyInfo in propertyInfos)
            {
                //获取到属性中所有的自定义属性
                var customeAttributes = propertyInfo.GetCustomAttributes(false);
                foreach (var customeAttribute in customeAttributes)
                {
                    //强制转换成需要的类型
                    var excelColumn = customeAttribute as ExcelColumn;
                    if (excelColumn != null)
                    {
                        // Only the first ExcelColumn found on a property is used, and properties
                        // without one are left out of the export.
                        dictionary.Add(excelColumn, propertyInfo);
                        break;
                    }
                }
            }
            #endregion
            // Keys and Values come out in the same sorted order, so position j in both lists
            // refers to the same column.
            var excelColumns = dictionary.Keys.ToList();
            var propertyInfoList = dictionary.Values.ToList();
            #region 开始向Excel中写数据
            IWorkbook workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(sheetName);
            {
                IRow firstRow = sheet.CreateRow(0);
                //创建第一行列名行
                for (int i = 0; i < dictionary.Count; i++)
                {
                    firstRow.CreateCell(i).SetCellValue(excelColumns[i].ColumnName);
                }
                //创建第二行之后的数据行
                //填充数据，从第二行开始
                for (int i = 1; i <= data.Count; i++)
                {
                    // Row i holds data[i - 1] because row 0 is the header row.
                    IRow row = sheet.CreateRow(i);
                    //进行每一列的遍历
                    for (int j = 0; j < dictionary.Count; j++)
                    {
                        var cell = row.CreateCell(j);//创建单元格
                        cell.SetCellType(excelColumns[j].ColumnType);
                        var value = propertyInfoList[j].GetValue(data[i - 1], null);
                        // A null property value leaves the cell empty, though its cell type has
                        // already been set.
                        if (value == null)
                            continue;
                        else
                            cell.SetCellValue(value.ToString());
                    }
                }
                //自动调整单元格大小
                for (int i = 0; i < dictionary.Count; i++)
                {
                    sheet.AutoSizeColumn(i, true);
                }
                using (FileStream fileStream = File.Create(strFilePath))
                {
                    workbook.Write(fileStream);
                    fileStream.Close();
                }
            }
            #endregion
        }
    }

    #region  关于比较的类

    public class CompareExcelProperty : IComparer<ExcelColumn>
    {
        /// <summary>
        /// Returns 1 when x has the higher Index and -1 otherwise, and never returns 0. The
        /// dictionary therefore treats no two columns as equal, and Add does not throw when
        /// properties share an Index.
        /// </summary>
        public int Compare(ExcelColumn x, ExcelColumn y)
        {
            if (x.Index > y.Index)
                return 1;
            else
            {
                return -1;
            }
        }
    }
    #endregion
}
