/*
 * Builds an .xlsx workbook in memory with EPPlus 4 and writes it to the path given at
 * construction. Callers number sheets from 0 in the order they were added, while rows and columns
 * are 1-based as in Excel. Save creates the target folder when it is missing and overwrites any
 * file already at the path.
 */
using System.Drawing;
using System.IO;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace WelsaTro
{
    public class TGMTexcel
    {
        private readonly string m_path;
        private readonly ExcelPackage m_package;

        public TGMTexcel(string path)
        {
            m_path = path;
            m_package = new ExcelPackage();
        }

        /// <summary>
        /// EPPlus 4 đánh số sheet từ 1, người gọi đánh số từ 0
        /// </summary>
        private ExcelWorksheet GetSheet(int sheet)
        {
            return m_package.Workbook.Worksheets[sheet + 1];
        }

        public void AddSheet(string name)
        {
            m_package.Workbook.Worksheets.Add(name);
        }

        /// <param name="sheet">Sheet, bắt đầu từ 0</param>
        /// <param name="row">Dòng Excel, bắt đầu từ 1</param>
        /// <param name="values">Giá trị cho cột 1..n</param>
        public void AddRow(int sheet, int row, string[] values)
        {
            ExcelWorksheet worksheet = GetSheet(sheet);
            for (int i = 0; i < values.Length; i++)
            {
                worksheet.Cells[row, i + 1].Value = values[i];
            }
        }

        /// <param name="col">Cột, bắt đầu từ 1</param>
        public void SetAutoFitContent(int sheet, int col)
        {
            GetSheet(sheet).Column(col).AutoFit();
        }

        public void SetStyle(int sheet, int row, int col, Color back, Color fore, bool bold)
        {
            ExcelStyle style = GetSheet(sheet).Cells[row, col].Style;
            style.Fill.PatternType = ExcelFillStyle.Solid;
            style.Fill.BackgroundColor.SetColor(back);
            style.Font.Color.SetColor(fore);
            style.Font.Bold = bold;
        }

        /// <summary>
        /// Kẻ viền mảnh cho mọi ô trong vùng
        /// </summary>
        public void DrawTable(int sheet, int fromRow, int fromCol, int toRow, int toCol)
        {
            // A style set on a range applies to each cell, so inner lines are drawn as well.
            Border border = GetSheet(sheet).Cells[fromRow, fromCol, toRow, toCol].Style.Border;
            border.Top.Style = ExcelBorderStyle.Thin;
            border.Bottom.Style = ExcelBorderStyle.Thin;
            border.Left.Style = ExcelBorderStyle.Thin;
            border.Right.Style = ExcelBorderStyle.Thin;
        }

        public void Save()
        {
            string folder = Path.GetDirectoryName(m_path);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            m_package.SaveAs(new FileInfo(m_path));
        }
    }
}
