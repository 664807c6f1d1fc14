/*
 * Fills an Excel template with report rows from a DataTable and saves a copy named with the
 * current date. Callers set ExcelFilePath, then call openExcel, then addDataToExcel one or more
 * times, then closeExcel. The Excel application, workbook and worksheet fields carry state between
 * these calls, and rowNumber tracks the next row to write.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using DravoLia.Models;
using DravoLia.Utility;
using System.IO;
using System.Linq;

namespace DravoLia.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    public class ExcelFile
    {
        private Excel.Application myExcelApplication;
        private Excel.Workbook myExcelWorkbook;
        private Excel.Worksheet myExcelWorkSheet;
        string excelFilePath = string.Empty;
        /// <summary>
        /// Writing starts at row 9. Each written row advances this by one and nothing resets it, so
        /// repeated addDataToExcel calls append below earlier ones.
        /// </summary>
        int rowNumber = 9; 

        public string ExcelFilePath
        {
            get { return excelFilePath; }
            set { excelFilePath = value; }
        }

        public int Rownumber
        {
            get { return rowNumber; }
            set { rowNumber = value; }
        }
        
        public void openExcel()
        {
            myExcelApplication = new Excel.Application();
            // With alerts off, Excel does not stop to show dialogs during the later open and save
            // calls.
            myExcelApplication.DisplayAlerts = false;
            myExcelWorkbook = myExcelApplication.Workbooks._Open(excelFilePath);
            // Interop collections are 1-based, so index 1 is the first sheet, which is then
            // renamed.
            myExcelWorkSheet = (Excel.Worksheet)myExcelWorkbook.Worksheets[1];
            myExcelWorkSheet.Name = "EXCEPTION REPORT";
        }

        public void addDataToExcel(DataTable dtInfo)
        {
            // Select with no filter returns every row. An empty table writes nothing and leaves
            // rowNumber unchanged.
            DataRow[] rows = dtInfo.Select();
            foreach (DataRow row in rows)
            {
                myExcelWorkSheet.Cells[rowNumber, "A"] = row["BusinessUnit"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "B"] = row["ProjectNumber"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "C"] = row["ProjName"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "D"] = row["Task_BU"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "E"] = row["Phase"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "F"] = row["CurrentContractAmount"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "G"] = row["DirLaborCost"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "H"] = row["DTLForecast"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "I"] = row["EffectiveMultiplier"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "J"] = row["PIFMultiplier"].ToString();
                myExcelWorkSheet.Cells[rowNumber, "K"] = row["flag"].ToString();
                // Only rows whose Phase text is exactly "Task Total" are shaded. For example, at
                // rowNumber 12 the range A12 to K12 turns light blue.
                if (row["Phase"].ToString() == "Task Total")
                {
                    myExcelWorkSheet.Range["A" + rowNumber.ToString(), "K" + rowNumber.ToString()].Interior.Color = Color.LightBlue;
                }
                rowNumber++;
            }
        }

        public void closeExcel(Settings settings,string ReportName)
        {
            try
            {
                ServerSettings serverSettings = Common.GetServerSettings(settings, ReportName);
                // If no settings are found, the workbook is neither saved nor closed, but the
                // finally block still quits Excel.
                if (serverSettings != null)
                {
                    string directory = serverSettings.outputdirectory;
                    string file = serverSettings.outputfilename;
                    // The output name is the configured file name followed directly by the date as
                    // month_day_year, with the .xlsx extension.
                    string filename = Path.Combine(directory, file + DateTime.Now.Date.ToString("MM_dd_yyyy") + ".xlsx");
                    myExcelWorkbook.SaveAs(filename, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, Excel.XlSaveAsAccessMode.xlShared, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                    myExcelWorkbook.Close(true, excelFilePath, Missing.Value);
                }
            }
            finally
            {
                // The null check covers a closeExcel call made before openExcel ever ran.
                if (myExcelApplication != null)
                {
                    myExcelApplication.Quit();
                }
            }
        }
    }
}
