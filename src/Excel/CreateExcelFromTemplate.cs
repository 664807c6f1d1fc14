/*
 * Builds Excel report workbooks through Office COM automation. A public method per report layout
 * opens a template from the configured input directory, copies DataTable rows into worksheet 1 and
 * saves the result to the output directory. The five report methods share one sequence: look up
 * server settings, set the thread culture to en-US, delete any same-named output, start a hidden
 * Excel instance, write and shade the rows, style the row after the data as a total row, then
 * SaveAs, Close and Quit. GetXLColName turns a column number into letters for range addresses.
 * Each method also removes columns from the DataTable it is given.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using DataTable = System.Data.DataTable;

namespace DravoLia.Excel
{
    /// <summary>
    /// Each public method fills worksheet 1 of a configured template and saves it under the output
    /// directory as "&lt;outputfilename&gt;_&lt;department&gt;_&lt;MonthDay&gt;.xlsx". Data rows
    /// start at row 4, and rows 1 to 3 hold the template's headings plus the date and header text
    /// written here.
    /// </summary>
    public class CreateExcelFromTemplate
    {
        public static string BUH_FRI_ONLY_WIP_CreateExcel(DataTable dtInfo, string Department, int b, Models.Settings settings = null, string ReportName = "")
        {
            // The lookup gives the template file name, output directory and output file name. When
            // it returns null the method returns string.Empty without starting Excel.
            var serverSettings = Utility.Common.GetServerSettings(settings, ReportName);
            if (serverSettings != null)
            {
                //get excel template path 
                string templateFilePath = Path.Combine(ConfigurationManager.AppSettings["InputDirectory"].ToString(), serverSettings.templatefilename);
                // Setting en-US makes "MMMMdd" give an English month name, makes "MM/dd/yyyy" use
                // slashes, and fixes how int.Parse reads the cell text. The change stays on the
                // calling thread after this method returns.
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                // Commas in the department name become underscores. The name has only a month
                // and day, so a second run on the same day maps to the same file.
                string outputpath = Path.Combine(serverSettings.outputdirectory, serverSettings.outputfilename + "_" + Department.Replace(",", "_") + "_" + DateTime.Now.ToString("MMMMdd") + ".xlsx");
                // Declared outside the try so the catch can still reach the instance and call Quit
                // when a later step throws.
                Microsoft.Office.Interop.Excel.Application excel = null;
                try
                {
                    // Deleting first means a second run on the same day replaces the earlier file.
                    // SaveAs then writes to a path that holds no file.
                    if (File.Exists(outputpath)) { File.Delete(outputpath); }
                    excel = new Microsoft.Office.Interop.Excel.Application();
                    excel.Visible = false;
                    // Opening the template keeps its headings and formats. The template file
                    // itself stays unchanged because the result is saved under outputpath.
                    Microsoft.Office.Interop.Excel.Workbook excelBook = excel.Workbooks.Open(templateFilePath);
                    // Interop worksheet indexes start at 1, so this is the first sheet in the
                    // template.
                    Microsoft.Office.Interop.Excel.Worksheet excelSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelBook.Worksheets[1];
                    excelSheet.Name = "PHR WITH WIP & AR";
                    // The columns are removed from the caller's DataTable, not from a copy. The
                    // column count used for c and for the shaded range is read after the removal.
                    if (dtInfo.Columns.Contains("email")) dtInfo.Columns.Remove("email");
                    if (dtInfo.Columns.Contains("WIP Days Unbilled60")) dtInfo.Columns.Remove("WIP Days Unbilled60");

                    // Gives the letter of the last written column. For example, with 12 columns
                    // left after removal, 'A' + 11 is 'L', and the total row spans A to L.
                    char c = (char)(('A') + (dtInfo.Columns.Count - 1));
                    var rows = dtInfo.Select();
                    // rowCount is the sheet row, starting under the three heading rows. j starts
                    // at 2, so the first data row is shaded blue. RowsCount is the 1-based running
                    // number written into RowId.
                    int rowCount = 4, j = 2, totalwip = 0, totalwip60 = 0, ninetyto120 = 0, over120 = 0, RowsCount = 0;
                    string sHeader = "";
                    foreach (DataRow row in rows)
                    {
                        RowsCount++;
                        // Covers column A through the column numbered Count - 2. For example, with
                        // 12 columns GetXLColName(10) returns "J", so the range is A:J on the
                        // current row.
                        var Rng =excelSheet.Range["A" + rowCount.ToString(), GetXLColName(dtInfo.Columns.Count - 2) + rowCount.ToString()];
                        Rng.Cells.Borders.Color = XlRgbColor.rgbDarkViolet;
                        Rng.Cells.Interior.Color = Color.White;
                        // The range is painted white first and then blue on even j, so rows
                        // alternate blue, white, blue and so on from row 4.
                        if (j % 2 == 0)
                        {
                            Rng.Cells.Interior.Color = XlRgbColor.rgbLightBlue;
                        }
                        // for header row details
                        for (int col = 0; col < dtInfo.Columns.Count; col++)
                        {
                            if (dtInfo.Columns[col].ColumnName != "WIP Days Unbilled60")
                            {
                                // Every value is written as text from ToString. A DBNull value
                                // becomes an empty string, so the cell is cleared.
                                excelSheet.Cells[rowCount, col + 1] = row[col].ToString();
                            }

                            if (dtInfo.Columns[col].ColumnName == "RowId")
                            {
                                // Replaces the text just written for RowId with the running count.
                                // For example, the third data row gets 3 whatever RowId held in
                                // the table.
                                excelSheet.Cells[rowCount, col + 1] = RowsCount;
                            }

                            if (dtInfo.Columns[col].ColumnName == "WIP Amount")
                            {
                                // Thousands separators are removed before parsing, so "1,250" adds
                                // 1250. A value with a decimal point or a currency sign makes
                                // int.Parse throw. The catch then takes over and the method
                                // returns "".
                                if (!string.IsNullOrEmpty(row[col].ToString())) totalwip += int.Parse(row[col].ToString().Replace(",", ""));
                            }
                            if (dtInfo.Columns[col].ColumnName == "WIP Amount60")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString())) totalwip60 += int.Parse(row[col].ToString().Replace(",", ""));
                            }
                            if (dtInfo.Columns[col].ColumnName == "91-120")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString())) ninetyto120 += int.Parse(row[col].ToString().Replace(",", ""));

                            }
                            if (dtInfo.Columns[col].ColumnName == "Over 120")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString())) over120 += int.Parse(row[col].ToString().Replace(",", ""));
                            }
                            // This parses the same text a second time, for colouring. Any positive
                            // value turns that one cell pink over the row shading; zero and
                            // negative values keep the row colour.
                            if (dtInfo.Columns[col].ColumnName == "91-120")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString()))
                                {
                                    if (int.Parse(row[col].ToString().Replace(",", "")) > 0)
                                    {
                                        excelSheet.Cells[rowCount, col + 1].Interior.Color = System.Drawing.Color.Pink;
                                    }
                                }

                            }
                            if (dtInfo.Columns[col].ColumnName == "Over 120")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString()))
                                {
                                    if (int.Parse(row[col].ToString().Replace(",", "")) > 0)
                                    {
                                        excelSheet.Cells[rowCount, col + 1].Interior.Color = System.Drawing.Color.Pink;
                                    }
                                }

                            }
                            if (dtInfo.Columns[col].ColumnName == "WIP Amount60")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString()))
                                {
                                    if (int.Parse(row[col].ToString().Replace(",", "")) > 0)
                                    {
                                        excelSheet.Cells[rowCount, col + 1].Interior.Color = System.Drawing.Color.Pink;
                                    }
                                }

                            }
                            if (dtInfo.Columns[col].ColumnName == "Department")
                            {
                                // The header is taken only from the first row that reaches this
                                // check while sHeader is empty. Later rows from other departments
                                // do not change it.
                                if (b == 1 && sHeader == "") sHeader = row[col].ToString() + " : WIP and AR Tracking";
                            }
                        }
                        // These widths, the row-3 captions and the row-1 date are set inside the
                        // row loop. With an empty table none of them is written, and only the
                        // total row is styled.
                        excelSheet.Range["I4", Type.Missing].ColumnWidth = 50;
                        excelSheet.Range["C4", Type.Missing].ColumnWidth = 25;
                        excelSheet.Range["E4", Type.Missing].ColumnWidth = 40;
                        // The captions show the date three days before the current date. Column 6
                        // (F) and column 7 (G) line up with the totals written into those columns
                        // below.
                        excelSheet.Cells[3, 6] = "Total WIP as of " + System.DateTime.Now.AddDays(-3).ToString("MM/dd/yyyy");
                        excelSheet.Cells[3, 7] = "WIP > 60 as of " + System.DateTime.Now.AddDays(-3).ToString("MM/dd/yyyy");
                        excelSheet.Cells[1, 11] = System.DateTime.Now.ToString("MM/dd/yyyy");
                        // Only when b is 1 does the department header go to H1. It is rewritten on
                        // every row with the same value.
                        if (b == 1) excelSheet.Cells[1, 8] = sHeader;
                        rowCount++;
                        j++;
                    }
                    // Add total at end of report and change font bold and color. The total row
                    // sits directly under the last data row, and on row 4 when there are none.
                    excelSheet.Range["A" + rowCount.ToString(), c.ToString() + rowCount.ToString()].Font.Bold = true;
                    excelSheet.Range["A" + rowCount.ToString(), c.ToString() + rowCount.ToString()].Font.Color = Color.White;
                    excelSheet.Range["A" + rowCount.ToString(), c.ToString() + rowCount.ToString()].Interior.Color = Color.DarkBlue;
                    // The leading space is part of the format text. A format built only from #
                    // shows no digits for zero, so a zero total looks blank.
                    excelSheet.Range["A" + rowCount.ToString(), c.ToString() + rowCount.ToString()].NumberFormat = " #,###,###";
                    // After the loop rowCount is 4 plus the number of data rows. The totals go
                    // into fixed columns F, G, J and K whatever the column order in the table.
                    excelSheet.Cells[rowCount, 1] = "Total";
                    excelSheet.Cells[rowCount, 6] = totalwip;
                    excelSheet.Cells[rowCount, 7] = totalwip60;
                    excelSheet.Cells[rowCount, 10] = ninetyto120;
                    excelSheet.Cells[rowCount, 11] = over120;
                    excel.UserControl = true;
                    // The workbook is saved under the output path. Its access mode stays as it
                    // was, and every other SaveAs argument is left at its default.
                    excelBook.SaveAs(outputpath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                                         Type.Missing, Type.Missing, Type.Missing);
                    // Passing true saves again on close. The workbook already points at outputpath
                    // after SaveAs, so the template is not written.
                    excelBook.Close(true, Type.Missing, Type.Missing);
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    return outputpath;
                }
                catch (Exception ex)
                {
                    // Quitting here closes the hidden Excel instance the try block started,
                    // including when the failure came from int.Parse partway through the rows.
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    // The full exception text is mailed to the configured default address and also
                    // written to the console. The caller only sees "".
                    Mail.GetEmail.SendEmail("", 1, ex.ToString(), settings.GlobalSettings.DefaultEmail);
                    Console.WriteLine(ex.ToString() + "Error Creating Excel " );
                    return "";
                }
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Writes an EPR sheet. Row 1 holds the header and date, rows 4 and down hold the data, and
        /// the total row below them holds AVERAGE and SUM formulas over A:AI. It returns the saved
        /// path, "" on a caught failure, or string.Empty when no settings are found.
        /// </summary>
        public static string EPR_HR_CreateExcel(DataTable dtInfo, string department, int b, Models.Settings settings = null, string ReportName = "")
        {
            var serverSettings = Utility.Common.GetServerSettings(settings, ReportName);
            if (serverSettings != null)
            {
                string templateFilePath = Path.Combine(ConfigurationManager.AppSettings["InputDirectory"].ToString(), serverSettings.templatefilename);
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                string outputpath = Path.Combine(serverSettings.outputdirectory, serverSettings.outputfilename + "_" + department.Replace(",", "_") + "_" + DateTime.Now.ToString("MMMMdd") + ".xlsx");

                // The file is deleted and Excel is started before the try block. Exceptions from
                // these steps or from opening the template reach the caller instead of the catch
                // below.
                if (File.Exists(outputpath)) { File.Delete(outputpath); }
                Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
                excel.Visible = false;
                Microsoft.Office.Interop.Excel.Workbook excelBook = excel.Workbooks.Open(templateFilePath);
                Microsoft.Office.Interop.Excel.Worksheet excelSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelBook.Worksheets[1];
                excelSheet.Name = "EPR Report";
                // Level is removed from the caller's table before any row is read, so every later
                // column index refers to the reduced table.
                if (dtInfo.Columns.Contains("Level")) dtInfo.Columns.Remove("Level");

                var rows = dtInfo.Select();
                int rowCount = 4, j = 2, RowsCount = 0;
                string sHeader = "";
                try
                {
                    //loop through data rows
                    foreach (DataRow row in rows)
                    {
                        RowsCount++;
                        // Unlike the other reports, the shaded range is fixed at A:AI (35 columns)
                        // whatever the table's column count.
                        var Rng = excelSheet.Range["A" + rowCount.ToString(), "AI" + rowCount.ToString()];
                        Rng.Cells.Borders.Color = XlRgbColor.rgbDarkViolet;
                        Rng.Cells.Interior.Color = Color.White;
                        if (j % 2 == 0)
                        {
                            Rng.Cells.Interior.Color = XlRgbColor.rgbLightBlue;
                        }
                        // for header row details
                        for (int col = 0; col < dtInfo.Columns.Count; col++)
                        {
                            // This runs on every column pass. For col 0, the running number is
                            // written and then overwritten by row[0]. For col 1, it writes the
                            // number again, so with two or more columns column A ends with the
                            // number.
                            excelSheet.Cells[rowCount, 1] = RowsCount;

                            excelSheet.Cells[rowCount, col + 1] = row[col].ToString();
                            if (dtInfo.Columns[col].ColumnName == "Department")
                            {
                                // The header comes from the first row's Department value and is
                                // written into G1 on each row while b is 1.
                                if (b == 1 && sHeader == "") sHeader = "EPR Summary Report for Dep: " + row[col].ToString();
                            }
                        }
                        if (b == 1) excelSheet.Cells[1, 7] = sHeader;

                        rowCount++;
                        j++;
                    }

                    // The data ends at row rowCount - 1. For example, three data rows leave
                    // rowCount at 7, so the formulas cover rows 4 to 6, as in =Average(G4:G6).
                    excelSheet.Cells[rowCount, 1] = "Total";
                    // Columns G to K get averages, while L to AI get sums. Excel recalculates them
                    // when the file is opened, so the values follow any later edits to the data
                    // cells.
                    excelSheet.Cells[rowCount, 7] = "=Average(G4:G" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 8] = "=Average(H4:H" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 9] = "=Average(I4:I" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 10] = "=Average(J4:J" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 11] = "=Average(K4:K" + (rowCount - 1) + ")";
                    // With an empty table rowCount stays 4, and the range text becomes L4:L3,
                    // which Excel reads as rows 3 and 4.
                    excelSheet.Cells[rowCount, 12] = "=SUM(L4:L" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 13] = "=SUM(M4:M" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 14] = "=SUM(N4:N" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 15] = "=SUM(O4:O" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 16] = "=SUM(P4:P" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 17] = "=SUM(Q4:Q" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 18] = "=SUM(R4:R" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 19] = "=SUM(S4:S" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 20] = "=SUM(T4:T" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 21] = "=SUM(U4:U" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 22] = "=SUM(V4:V" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 23] = "=SUM(W4:W" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 24] = "=SUM(X4:X" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 25] = "=SUM(Y4:Y" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 26] = "=SUM(Z4:Z" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 27] = "=SUM(AA4:AA" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 28] = "=SUM(AB4:AB" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 29] = "=SUM(AC4:AC" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 30] = "=SUM(AD4:AD" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 31] = "=SUM(AE4:AE" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 32] = "=SUM(AF4:AF" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 33] = "=SUM(AG4:AG" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 34] = "=SUM(AH4:AH" + (rowCount - 1) + ")";
                    excelSheet.Cells[rowCount, 35] = "=SUM(AI4:AI" + (rowCount - 1) + ")";
                    // The styling uses the same fixed A:AI span as the data rows, so it matches
                    // the formula columns exactly.
                    excelSheet.Range["A" + rowCount.ToString(), "AI" + rowCount.ToString()].Font.Bold = true;
                    excelSheet.Range["A" + rowCount.ToString(), "AI" + rowCount.ToString()].Font.Color = Color.White;
                    excelSheet.Range["A" + rowCount.ToString(), "AI" + rowCount.ToString()].Interior.Color = Color.DarkBlue;
                    // The run date goes into Q1. It is written once, after the loop, so it appears
                    // even when the table is empty.
                    excelSheet.Cells[1, 17] = System.DateTime.Now.ToString("MM/dd/yyyy");
                    excel.UserControl = true;
                    excelBook.SaveAs(outputpath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                                         Type.Missing, Type.Missing, Type.Missing);
                    excelBook.Close(true, Type.Missing, Type.Missing);
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    return outputpath;
                }
                catch (Exception ex)
                {
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    // The exception is mailed and printed, Excel has already been told to quit,
                    // and the caller gets "".
                    Mail.GetEmail.SendEmail("", 1, ex.ToString(), settings.GlobalSettings.DefaultEmail);
                    Console.WriteLine(ex.ToString() + "Error Creating Excel " );
                    return "";
                }
            }
            else
                return string.Empty;
        }
        /// <summary>
        /// Fills the full WIP layout. It follows the same steps as BUH_FRI_ONLY_WIP_CreateExcel,
        /// but the sheet has more columns and two more totals (Contract Amount and
        /// CyritoBilledFee), and the fixed cell positions are shifted.
        /// </summary>
        public static string FULL_WIP_REPORT_CreateExcel(DataTable dtInfo, string Department, int b, Models.Settings settings = null, string ReportName = "")
        {
            var serverSettings = Utility.Common.GetServerSettings(settings, ReportName);
            if (serverSettings != null)
            {
                //get excel template path 
                string templateFilePath = Path.Combine(ConfigurationManager.AppSettings["InputDirectory"].ToString(), serverSettings.templatefilename);
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                string outputpath = Path.Combine(serverSettings.outputdirectory, serverSettings.outputfilename + "_" + Department.Replace(",", "_") + "_" + DateTime.Now.ToString("MMMMdd") + ".xlsx");
                // The delete, the Excel start and the template open happen before the try block,
                // so a failure in them propagates to the caller rather than returning "".
                if (File.Exists(outputpath)) { File.Delete(outputpath); }

                Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
                excel.Visible = false;
                Microsoft.Office.Interop.Excel.Workbook excelBook = excel.Workbooks.Open(templateFilePath);
                Microsoft.Office.Interop.Excel.Worksheet excelSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelBook.Worksheets[1];
                excelSheet.Name = "PHR WITH WIP & AR";
                if (dtInfo.Columns.Contains("email")) dtInfo.Columns.Remove("email");
                // After these removals the column count drives both c (total row end) and the
                // GetXLColName range used for row shading.
                if (dtInfo.Columns.Contains("WIP Days Unbilled60")) dtInfo.Columns.Remove("WIP Days Unbilled60");

                // The letter comes from adding to 'A' directly. For example, 20 remaining columns
                // give 'A' + 19, which is 'T'.
                char c = (char)(('A') + (dtInfo.Columns.Count - 1));
                var rows = dtInfo.Select();
                // Six integer accumulators are summed from text across the rows and written once
                // into the total row after the loop.
                int rowCount = 4, j = 2, totalwip = 0, totalwip60 = 0, ninetyto120 = 0, over120 = 0, totalContractValue = 0, CyritoBilledFee = 0, RowsCount = 0;
                string sHeader = "";
                try
                {
                    foreach (DataRow row in rows)
                    {
                        RowsCount++;
                        // Shading runs from A to the column numbered Count - 2. For example, 20
                        // columns give GetXLColName(18), which is "R".
                        var Rng = excelSheet.Range["A" + rowCount.ToString(), GetXLColName(dtInfo.Columns.Count - 2) + rowCount.ToString()];
                        Rng.Cells.Borders.Color = XlRgbColor.rgbDarkViolet;
                        Rng.Cells.Interior.Color = Color.White;
                        if (j % 2 == 0)
                        {
                            Rng.Cells.Interior.Color = XlRgbColor.rgbLightBlue;
                        }
                        // for header row details
                        for (int col = 0; col < dtInfo.Columns.Count; col++)
                        {
                            if (dtInfo.Columns[col].ColumnName != "WIP Days Unbilled60")
                            {
                                excelSheet.Cells[rowCount, col + 1] = row[col].ToString();
                            }

                            if (dtInfo.Columns[col].ColumnName == "RowId")
                            {
                                excelSheet.Cells[rowCount, col + 1] = RowsCount;
                            }

                            if (dtInfo.Columns[col].ColumnName == "WIP Amount")
                            {
                                // Only this column also skips a value that is a single space. In
                                // the other summed columns a lone space reaches int.Parse, which
                                // throws FormatException, and the method returns "" from the
                                // catch.
                                if (!string.IsNullOrEmpty(row[col].ToString()) && row[col].ToString() != " ") totalwip += int.Parse(row[col].ToString().Replace(",", ""));
                            }
                            if (dtInfo.Columns[col].ColumnName == "WIP Amount60")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString())) totalwip60 += int.Parse(row[col].ToString().Replace(",", ""));
                            }
                            if (dtInfo.Columns[col].ColumnName == "91-120")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString())) ninetyto120 += int.Parse(row[col].ToString().Replace(",", ""));

                            }
                            if (dtInfo.Columns[col].ColumnName == "Over 120")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString())) over120 += int.Parse(row[col].ToString().Replace(",", ""));
                            }
                            if (dtInfo.Columns[col].ColumnName == "Contract Amount")
                            {
                                // Contract Amount must hold whole numbers, with or without
                                // thousands separators. For example, "2,500,000" adds 2500000,
                                // while "2500.75" throws.
                                if (!string.IsNullOrEmpty(row[col].ToString())) totalContractValue += int.Parse(row[col].ToString().Replace(",", ""));
                            }
                            if (dtInfo.Columns[col].ColumnName == "CyritoBilledFee")
                            {
                                // Summed the same way as the other totals and written into column
                                // H of the total row.
                                if (!string.IsNullOrEmpty(row[col].ToString())) CyritoBilledFee += int.Parse(row[col].ToString().Replace(",", ""));
                            }
                            if (dtInfo.Columns[col].ColumnName == "91-120")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString()))
                                {
                                    if (int.Parse(row[col].ToString().Replace(",", "")) > 0)
                                    {
                                        excelSheet.Cells[rowCount, col + 1].Interior.Color = System.Drawing.Color.Pink;
                                    }
                                }

                            }
                            if (dtInfo.Columns[col].ColumnName == "Over 120")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString()))
                                {
                                    if (int.Parse(row[col].ToString().Replace(",", "")) > 0)
                                    {
                                        excelSheet.Cells[rowCount, col + 1].Interior.Color = System.Drawing.Color.Pink;
                                    }
                                }

                            }
                            // Any positive WIP Amount60 marks that cell pink, as with 91-120 and
                            // Over 120 above.
                            if (dtInfo.Columns[col].ColumnName == "WIP Amount60")
                            {
                                if (!string.IsNullOrEmpty(row[col].ToString()))
                                {
                                    if (int.Parse(row[col].ToString().Replace(",", "")) > 0)
                                    {
                                        excelSheet.Cells[rowCount, col + 1].Interior.Color = System.Drawing.Color.Pink;
                                    }
                                }

                            }
                            if (dtInfo.Columns[col].ColumnName == "Department")
                            {
                                if (b == 1 && sHeader == "") sHeader = row[col].ToString() + " : WIP and AR Tracking";
                            }
                        }
                        // The widths apply to whole columns L, C, F and V. They are reapplied on
                        // every row, and with no rows they are not set at all.
                        excelSheet.Range["L4", Type.Missing].ColumnWidth = 50;
                        excelSheet.Range["C4", Type.Missing].ColumnWidth = 25;
                        excelSheet.Range["F4", Type.Missing].ColumnWidth = 40;
                        excelSheet.Range["V4", Type.Missing].ColumnWidth = 40;
                        excelSheet.Cells[3, 9] = "Total WIP as of " + System.DateTime.Now.AddDays(-3).ToString("MM/dd/yyyy");
                        excelSheet.Cells[3, 10] = "WIP > 60 as of " + System.DateTime.Now.AddDays(-3).ToString("MM/dd/yyyy");
                        excelSheet.Cells[1, 12] = System.DateTime.Now.ToString("MM/dd/yyyy");
                        if (b == 1) excelSheet.Cells[1, 8] = sHeader;
                        rowCount++;
                        j++;
                    }
                    // Add total at end of report and change font bold and color
                    excelSheet.Range["A" + rowCount.ToString(), c.ToString() + rowCount.ToString()].Font.Bold = true;
                    excelSheet.Range["A" + rowCount.ToString(), c.ToString() + rowCount.ToString()].Font.Color = Color.White;
                    excelSheet.Range["A" + rowCount.ToString(), c.ToString() + rowCount.ToString()].Interior.Color = Color.DarkBlue;
                    // The total row runs from A to c, the letter of the last column in the reduced
                    // table, so it can be wider than the shaded data rows.
                    excelSheet.Range["A" + rowCount.ToString(), c.ToString() + rowCount.ToString()].NumberFormat = " #,###,###";
                    excelSheet.Cells[rowCount, 1] = "Total";
                    excelSheet.Cells[rowCount, 9] = totalwip;
                    excelSheet.Cells[rowCount, 10] = totalwip60;
                    excelSheet.Cells[rowCount, 17] = ninetyto120;
                    excelSheet.Cells[rowCount, 18] = over120;
                    excelSheet.Cells[rowCount, 7] = totalContractValue;
                    excelSheet.Cells[rowCount, 8] = CyritoBilledFee;
                    excel.UserControl = true;
                    excelBook.SaveAs(outputpath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                                         Type.Missing, Type.Missing, Type.Missing);
                    excelBook.Close(true, Type.Missing, Type.Missing);
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    return outputpath;
                }
                catch (Exception ex)
                {
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    // The exception is reported by email and console, then "" is returned. The
                    // template stays unchanged, and any partly written workbook was not saved.
                    Mail.GetEmail.SendEmail("", 1, ex.ToString(), settings.GlobalSettings.DefaultEmail);
                    Console.WriteLine(ex.ToString() + "Error Creating Excel ");
                    return "";
                }
            }
            else
                return string.Empty;
        }
        /// <summary>
        /// Writes one row per DataTable row from row 4 down, with the same layout and shading as
        /// FULL_WIP_REPORT_CreateExcel but no totals, and formats the row below them as the total
        /// row. Returns the saved path, or an empty string on any failure or when no server
        /// settings are found for ReportName.
        /// </summary>
        public static string WIP_AR_REPORT_AHOC_CreateExcel(DataTable dtInfo, string Department, int b = 0, Models.Settings settings = null, string ReportName = "")
        {
            var serverSettings = Utility.Common.GetServerSettings(settings, ReportName);
            if (serverSettings != null)
            {
                //get excel template path 
                string templateFilePath = Path.Combine(ConfigurationManager.AppSettings["InputDirectory"].ToString(), serverSettings.templatefilename);
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                string outputpath = Path.Combine(serverSettings.outputdirectory, serverSettings.outputfilename + "_" + Department.Replace(",", "_") + "_" + DateTime.Now.ToString("MMMMdd") + ".xlsx");
                if (File.Exists(outputpath)) { File.Delete(outputpath); }

                Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
                excel.Visible = false;
                Microsoft.Office.Interop.Excel.Workbook excelBook = excel.Workbooks.Open(templateFilePath);
                Microsoft.Office.Interop.Excel.Worksheet excelSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelBook.Worksheets[1];
                excelSheet.Name = "PHR WITH WIP & AR";
                if (dtInfo.Columns.Contains("email")) dtInfo.Columns.Remove("email");
                if (dtInfo.Columns.Contains("WIP Days Unbilled60")) dtInfo.Columns.Remove("WIP Days Unbilled60");
                // c is the letter of column Count - 2. For example, a table with 15 columns left
                // gives GetXLColName(13), which is "M", and that same span is used for the row
                // shading and the total row.
                string c = GetXLColName(dtInfo.Columns.Count - 2);
                var data = dtInfo.Select();
                int rowCount = 4, j = 2, RowsCount = 0;
                string sHeader = "";
                try
                {
                    //loop through data rows
                    foreach (DataRow row in data)
                    {
                        RowsCount++;
                        var Rng = excelSheet.Range["A" + rowCount.ToString(), GetXLColName(dtInfo.Columns.Count - 2) + rowCount.ToString()];
                        Rng.Cells.Borders.Color = XlRgbColor.rgbDarkViolet;
                        Rng.Cells.Interior.Color = Color.White;
                        if (j % 2 == 0)
                        {
                            Rng.Cells.Interior.Color = XlRgbColor.rgbLightBlue;
                        }
                        for (int col = 0; col < dtInfo.Columns.Count; col++)
                        {
                            // Every column is copied as text, with no parsing. Unlike the other
                            // WIP methods, number formats in the data cannot cause an exception
                            // here.
                            excelSheet.Cells[rowCount, col + 1] = row[col].ToString();
                            if (dtInfo.Columns[col].ColumnName == "RowId")
                            {
                                excelSheet.Cells[rowCount, col + 1] = RowsCount;
                            }
                            if (dtInfo.Columns[col].ColumnName == "Department")
                            {
                                if (b == 1 && sHeader == "") sHeader = row[col].ToString() + " : WIP and AR Tracking";
                            }
                        }
                        // The date in L1 is written inside the loop, so an empty table leaves it
                        // as the template has it.
                        excelSheet.Cells[1, 12] = System.DateTime.Now.ToString("MM/dd/yyyy");
                        if (b == 1) excelSheet.Cells[1, 8] = sHeader;
                        rowCount++;
                        j++;
                    }
                    // The row under the data gets the total-row style, but no values or formulas
                    // are written into it.
                    excelSheet.Range["A" + rowCount.ToString(), c + rowCount.ToString()].Font.Bold = true;
                    excelSheet.Range["A" + rowCount.ToString(), c + rowCount.ToString()].Font.Color = Color.White;
                    excelSheet.Range["A" + rowCount.ToString(), c + rowCount.ToString()].Interior.Color = Color.DarkBlue;
                    excelSheet.Range["A" + rowCount.ToString(), c + rowCount.ToString()].NumberFormat = " #,###,###";

                    excel.UserControl = true;
                    excelBook.SaveAs(outputpath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                                         Type.Missing, Type.Missing, Type.Missing);
                    excelBook.Close(true, Type.Missing, Type.Missing);
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    return outputpath;
                }
                catch (Exception ex)
                {
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    // This method also writes the exception to the log before the console and
                    // email. It does not return inside the catch.
                    Utility.Common.LogEntry.Error(ex.ToString());
                    Console.WriteLine(ex.ToString() + "Error Creating Excel ");
                    Mail.GetEmail.SendEmail("", 1, ex.ToString(), settings.GlobalSettings.DefaultEmail);
                }
            }
            // Reached both when no server settings are found and after a caught exception, so the
            // caller gets an empty string in either case.
            return string.Empty;
        }

        /// <summary>
        /// Writes an FT extract. Each data row maps 24 named DataTable columns to fixed sheet
        /// columns A to X, shades planning and cost columns, and colours the variance cell by sign.
        /// It returns the saved path, or "" on failure or missing settings.
        /// </summary>
        public static string FT_BUH_EXTRACT_CreateExcel(DataTable dtInfo, string Department, int b, Models.Settings settings = null, string ReportName = "")
        {
            var serverSettings = Utility.Common.GetServerSettings(settings, ReportName);
            if (serverSettings != null)
            {
                //get excel template path 
                string templateFilePath = Path.Combine(ConfigurationManager.AppSettings["InputDirectory"].ToString(), serverSettings.templatefilename);
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                string outputpath = Path.Combine(serverSettings.outputdirectory, serverSettings.outputfilename + "_" + Department.Replace(",", "_") + "_" + DateTime.Now.ToString("MMMMdd") + ".xlsx");
                if (File.Exists(outputpath)) { File.Delete(outputpath); }

                Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
                excel.Visible = false;
                Microsoft.Office.Interop.Excel.Workbook excelBook = excel.Workbooks.Open(templateFilePath);
                Microsoft.Office.Interop.Excel.Worksheet excelSheet = (Microsoft.Office.Interop.Excel.Worksheet)excelBook.Worksheets[1];
                excelSheet.Name = "PHR WITH WIP & AR";
                if (dtInfo.Columns.Contains("email")) dtInfo.Columns.Remove("email");
                if (dtInfo.Columns.Contains("WIP Days Unbilled60")) dtInfo.Columns.Remove("WIP Days Unbilled60");
                // The span depends on the table's total column count, not on the 24 columns
                // written. For example, a 26-column table gives GetXLColName(24), which is "X".
                string c = GetXLColName(dtInfo.Columns.Count - 2);
                var data = dtInfo.Select();
                int rowCount = 4, j = 2, RowsCount = 0;
                try
                {
                    //loop through data rows
                    foreach (DataRow row in data)
                    {
                        RowsCount++;
                        // Row shading is applied before the named values are written, so the
                        // per-cell colours set below show over the row colour.
                        var Rng = excelSheet.Range["A" + rowCount.ToString(), GetXLColName(dtInfo.Columns.Count - 2) + rowCount.ToString()];
                        Rng.Cells.Borders.Color = XlRgbColor.rgbDarkViolet;
                        Rng.Cells.Interior.Color = Color.White;
                        if (j % 2 == 0)
                        {
                            Rng.Cells.Interior.Color = XlRgbColor.rgbLightBlue;
                        }

                        // I1 is overwritten on each row, so it ends with the last row's
                        // Department. V1 gets the run date. With no rows both keep the template's
                        // contents.
                        excelSheet.Cells[1, 9] = row["Department"].ToString();
                        excelSheet.Cells[1, 22] = System.DateTime.Now.ToString("MM/dd/yyyy");
                        // Each value is read by column name. If the table lacks one of these
                        // names, the DataRow indexer throws, and the method ends in the catch and
                        // returns "".
                        excelSheet.Cells[rowCount, 1] = row["Project"].ToString();
                        excelSheet.Cells[rowCount, 2] = row["Name"].ToString();
                        excelSheet.Cells[rowCount, 3] = row["PM_Name"].ToString();
                        excelSheet.Cells[rowCount, 4] = row["CustBUMinMultiplier"].ToString();
                        excelSheet.Cells[rowCount, 5] = row["CustFTProjectMultiplier"].ToString();
                        excelSheet.Cells[rowCount, 6] = row["CustContractValue"].ToString();
                        excelSheet.Cells[rowCount, 7] = row["CustFTDirectLabor"].ToString();
                        excelSheet.Cells[rowCount, 8] = row["CustPlanningRate"].ToString();
                        excelSheet.Cells[rowCount, 9] = row["CustFTPlannedHoursHrs"].ToString();
                        excelSheet.Cells[rowCount, 10] = row["CustPreviousTaskLevelEstimatedCompletionDate"].ToString();
                        excelSheet.Cells[rowCount, 11] = row["CustPreviousEstimatedHourstoComplete"].ToString();
                        excelSheet.Cells[rowCount, 12] = row["CustFTPreviousEstimatedHoursRequired"].ToString();
                        excelSheet.Cells[rowCount, 13] = row["CustTotalHoursExpendedToDate"].ToString();
                        excelSheet.Cells[rowCount, 14] = row["CustCurrentTotalCosttoDate"].ToString();
                        excelSheet.Cells[rowCount, 15] = row["CustCurrentAvgRate"].ToString();
                        excelSheet.Cells[rowCount, 16] = row["CustCurrentEstimatedHourstoComplete"].ToString();
                        excelSheet.Cells[rowCount, 17] = row["CustEstimatedCosttoCompleteinDollars"].ToString();
                        excelSheet.Cells[rowCount, 18] = row["CustCurrentTaskLevelEstimatedCompletionDate"].ToString();
                        excelSheet.Cells[rowCount, 19] = row["CustTotalProjectedHours"].ToString();
                        excelSheet.Cells[rowCount, 20] = row["CustPercentageCompletedHours"].ToString();
                        excelSheet.Cells[rowCount, 21] = row["CustTotalDirectLabortoComplete"].ToString();
                        excelSheet.Cells[rowCount, 22] = row["CustFTProjectedMultiplier"].ToString();
                        excelSheet.Cells[rowCount, 23] = row["CustDirectLaborVariance"].ToString();
                        excelSheet.Cells[rowCount, 24] = row["CustFTPreviousTimesheetHoursBook"].ToString();
                        // format columns colors
                        excelSheet.Cells[rowCount, 10].Interior.Color = System.Drawing.Color.LightYellow;
                        // Columns J to M (10 to 13) get light yellow and columns N to S (14 to 19)
                        // a fixed RGB shade, marking those two groups of values apart from the
                        // rest of the row.
                        excelSheet.Cells[rowCount, 11].Interior.Color = System.Drawing.Color.LightYellow;
                        excelSheet.Cells[rowCount, 12].Interior.Color = System.Drawing.Color.LightYellow;
                        excelSheet.Cells[rowCount, 13].Interior.Color = System.Drawing.Color.LightYellow;
                        excelSheet.Cells[rowCount, 14].Interior.Color = System.Drawing.Color.FromArgb(255, 255, 153);
                        excelSheet.Cells[rowCount, 15].Interior.Color = System.Drawing.Color.FromArgb(255, 255, 153);
                        excelSheet.Cells[rowCount, 16].Interior.Color = System.Drawing.Color.FromArgb(255, 255, 153);
                        excelSheet.Cells[rowCount, 17].Interior.Color = System.Drawing.Color.FromArgb(255, 255, 153);
                        excelSheet.Cells[rowCount, 18].Interior.Color = System.Drawing.Color.FromArgb(255, 255, 153);
                        excelSheet.Cells[rowCount, 19].Interior.Color = System.Drawing.Color.FromArgb(255, 255, 153);
                        // set color for % variance [minus or pos]
                        if (!string.IsNullOrEmpty(row["CustDirectLaborVariance"].ToString()))
                        {
                            // The variance is parsed as double after commas are removed, so
                            // decimals are accepted. For example, "-3.5" turns W pink, while "0"
                            // or "12.25" turns it light green. An empty value leaves the row
                            // shading.
                            if (double.Parse(row["CustDirectLaborVariance"].ToString().Replace(",", "")) < 0)
                            {
                                excelSheet.Cells[rowCount, 23].Interior.Color = System.Drawing.Color.Pink;
                            }
                            else
                            {
                                excelSheet.Cells[rowCount, 23].Interior.Color = System.Drawing.Color.LightGreen;
                            }
                        }


                        // rowCount moves one sheet row per data row, so the styled total row below
                        // lands directly under the last extract row.
                        rowCount++;
                        j++;
                    }
                    // formart last to bold and color filled
                    excelSheet.Range["A" + rowCount.ToString(), c + rowCount.ToString()].Font.Bold = true;
                    // As in the AHOC report, only styling is applied to this row, and no totals
                    // are written into it.
                    excelSheet.Range["A" + rowCount.ToString(), c + rowCount.ToString()].Font.Color = Color.White;
                    excelSheet.Range["A" + rowCount.ToString(), c + rowCount.ToString()].Interior.Color = Color.DarkBlue;
                    excelSheet.Range["A" + rowCount.ToString(), c + rowCount.ToString()].NumberFormat = " #,###,###";

                    excel.UserControl = true;
                    excelBook.SaveAs(outputpath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing,
                                         Type.Missing, Type.Missing, Type.Missing);
                    excelBook.Close(true, Type.Missing, Type.Missing);
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    return outputpath;
                }
                catch (Exception ex)
                {
                    if (excel != null)
                    {
                        excel.Quit();
                    }
                    Utility.Common.LogEntry.Error(ex.ToString());
                    Console.WriteLine(ex.ToString() + "Error Creating Excel ");
                    Mail.GetEmail.SendEmail("", 1, ex.ToString(), settings.GlobalSettings.DefaultEmail);
                    // The exception is logged, printed and mailed, and Excel was quit first. The
                    // caller gets "" and no output file is written.
                    return "";
                }
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Determines the XL Column name for a given column number, like 'AA' for column 27
        /// </summary>
        /// <param name="columnNumber">The index of the column</param>
        /// <returns>A string containing the XL column designation</returns>
        private static string GetXLColName(int columnNumber)
        {
            // Works like counting in base 26 with digits A to Z and no zero digit. A value of 0 or
            // less skips the loop and returns "". Callers pass Count - 2, so a table with two or
            // fewer columns gives an address that is just the row number.
            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                // Subtracting 1 first maps 1 to 26 onto 0 to 25, so 26 gives 'Z' instead of
                // carrying into a second letter. For example, 52 gives modulo 25, which is 'Z'.
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                // Removes the digit just produced. For 52, (52 - 25) / 26 is 1, which then gives
                // 'A' with modulo 0, and 1 / 26 is 0, so the result is "AZ".
                dividend = (dividend - modulo) / 26;
            }

            // Letters are prepended, so the most significant letter comes first, as Excel
            // addresses expect.
            return columnName;
        }
    }
}
