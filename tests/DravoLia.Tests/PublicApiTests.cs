using System.Data;
using System.Drawing;
using ClosedXML.Excel;
using DravoLia.Excel;
using DravoLia.Models;
using DravoLia.Reporting;
using DravoLia.Utility;
using Xunit;

namespace DravoLia.Tests
{
    public class PublicApiTests
    {
        /// <summary>
        /// Columns are added without a type, so every cell in the DataTable is a string.
        /// </summary>
        private static DataTable Table(string[] columns, params string[][] rows)
        {
            var table = new DataTable();
            columns.ToList().ForEach(c => table.Columns.Add(c));
            rows.ToList().ForEach(r => table.Rows.Add(r));
            return table;
        }

        [Fact]
        public void ExcelFileWritesRowsFromRowNineAndFillsTaskTotals()
        {
            // A fresh temp folder as the output directory keeps runs apart.
            var dir = Directory.CreateTempSubdirectory("dravolia").FullName;
            var settings = new Settings { Servers = new[] { new ServerSettings { reportname = "EXCEPTIONS", outputdirectory = dir, outputfilename = "Exceptions" } } };
            var file = new ExcelFile { ExcelFilePath = Path.Combine(ReportFixture.Root, "input", "Template.xlsx") };
            file.openExcel();
            file.addDataToExcel(Table(new[] { "BusinessUnit", "ProjectNumber", "ProjName", "Task_BU", "Phase", "CurrentContractAmount", "DirLaborCost", "DTLForecast", "EffectiveMultiplier", "PIFMultiplier", "flag" },
                new[] { "MEP", "1001", "Pump Station", "T1", "Design", "1000", "200", "300", "2.5", "3", "Y" },
                new[] { "MEP", "1001", "Pump Station", "T1", "Task Total", "1000", "200", "300", "2.5", "3", "" }));
            // closeExcel is expected to save into the EXCEPTIONS entry's output directory, naming
            // the file with the given name followed by the date as MM_dd_yyyy.
            file.closeExcel(settings, "Exceptions");

            var sheet = new XLWorkbook(Path.Combine(dir, "Exceptions" + DateTime.Now.ToString("MM_dd_yyyy") + ".xlsx")).Worksheet("EXCEPTION REPORT");
            // The first data row lands at row 9 of the template, and the second, a Task Total row,
            // lands at row 10.
            Assert.Equal(new[] { "MEP", "Pump Station", "Design", "Y", "Task Total" }, new[] { "A9", "C9", "E9", "K9", "E10" }.Select(c => sheet.Cell(c).GetString()));
            // Read back as a number even though the table gave it as the text 2.5.
            Assert.Equal(2.5, sheet.Cell("I9").GetDouble());
            Assert.NotEqual(Color.LightBlue.ToArgb(), sheet.Cell("A9").Style.Fill.BackgroundColor.Color.ToArgb());
            // The Task Total row is filled light blue from A to K, while the ordinary row is not.
            Assert.All(new[] { "A10", "K10" }, c => Assert.Equal(Color.LightBlue.ToArgb(), sheet.Cell(c).Style.Fill.BackgroundColor.Color.ToArgb()));
        }

        [Fact]
        public void PmReportPrintsOnlyManagersOffTheFixedList()
        {
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is captured because the PM report prints to it. The finally block
            // restores the console even when the call throws.
            Console.SetOut(output);
            try
            {
                // The first row's manager is expected to be on the fixed list and left out, while
                // the second row's manager is printed.
                CallReports.WIP_Report_PMReport("", Table(new[] { "email", "ProjectMgr", "Department", "Project" },
                    new[] { "pm01@company.example", "Avery, Jordan", "MEP", "1001" },
                    new[] { "pm.blake@company.example", "Blake, Morgan", "MEP", "1002" }), new Settings(), "FULL_WIP_REPORT");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Blake, Morgan", output.ToString());
            Assert.DoesNotContain("Avery", output.ToString());
        }

        [Fact]
        public void SettingsRoundTripThroughXmlAndRecipientsMatchAnyCase()
        {
            var text = File.ReadAllText(Path.Combine(ReportFixture.Root, "input", "Settings.xml"));
            var settings = (Settings)Common.CreateObject(text, new Settings());
            // Serializing and reading back must keep each server's name, query and recipient
            // count, and the connection string.
            var again = (Settings)Common.CreateObject(Common.ConvertToXML(settings), new Settings());
            Assert.Equal(settings.Servers.Select(s => (s.reportname, s.storeproc, s.emaillist.Length)), again.Servers.Select(s => (s.reportname, s.storeproc, s.emaillist.Length)));
            Assert.Equal(settings.GlobalSettings.connectionHealthManagementString, again.GlobalSettings.connectionHealthManagementString);

            // Lookup by report name ignores case. A department with no recipients gives an empty
            // string, and empty Settings give null.
            var fullWip = Common.GetServerSettings(again, "full_wip_report");
            Assert.Equal("env.head@company.example", Common.FindEmailRecipients(fullWip, "Env"));
            Assert.Equal("", Common.FindEmailRecipients(fullWip, "GIS"));
            Assert.Null(Common.GetServerSettings(new Settings(), "FULL_WIP_REPORT"));
        }
    }
}
