/*
 * Runs the built program end to end through the shared ReportFixture and checks its exit code, its
 * console text, the workbooks it leaves in the run folder and the mail the local SMTP receiver
 * got. RunReport loads the example settings, lets a test change them, and passes -N with the
 * report name and -C Settings.xml. The fixture writes those settings into a fresh folder before
 * starting the program. Mails() shows only the latest run, because Run clears the receiver first,
 * so each check reads mail right after its run. Mails are sorted by To or Subject before indexing,
 * since their arrival order is not checked.
 */
using System.Data;
using System.Text;
using ClosedXML.Excel;
using DravoLia.ReportGenerators;
using Xunit;

namespace DravoLia.Tests
{
    public class ProgramTests : IClassFixture<ReportFixture>
    {
        /// <summary>
        /// The usage banner is expected after every bad argument list as well as after -H, not only
        /// on its own.
        /// </summary>
        private const string Usage = "Please use the follow command options:";
        private readonly ReportFixture fixture;

        public ProgramTests(ReportFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The change is applied to a fresh copy of the settings before Run serializes it, so one
        /// test's edits never reach another.
        /// </summary>
        private (int Code, string Output, string Dir) RunReport(string report, Action<Models.Settings> change = null)
        {
            var settings = fixture.Settings();
            change?.Invoke(settings);
            return fixture.Run(settings, "-N", report, "-C", "Settings.xml");
        }

        /// <summary>
        /// Opens the first sheet of report_department_date.xlsx, where the date is the full month
        /// name and two-digit day in the current culture.
        /// </summary>
        private static IXLWorksheet Sheet(string dir, string report, string department)
        {
            return new XLWorkbook(Path.Combine(dir, "output", report + "_" + department + "_" + DateTime.Now.ToString("MMMMdd") + ".xlsx")).Worksheet(1);
        }

        [Fact]
        public void CommandLineUsageAndErrors()
        {
            // Each pair is an argument list and a message it must print. Every case, including an
            // empty list and an empty report name, must exit with code 1 and also print the usage
            // text.
            foreach (var (args, message) in new[] { (new[] { "-H" }, Usage), (new string[0], Usage), (new[] { "-X" }, "Invalid argument found: -X"), (new[] { "-N", "" }, "Name of Report cannot be empty"),
                (new[] { "-N", "NO_SUCH_REPORT" }, "Invalid argument found: NO_SUCH_REPORT") })
            {
                var run = fixture.Run(fixture.Settings(), args);
                Assert.Equal(1, run.Code);
                Assert.Contains(message, run.Output);
                Assert.Contains(Usage, run.Output);
            }
        }

        [Fact]
        public void GetTableDataReturnsTypedRowsAndAnSqlErrorGivesAnEmptyTable()
        {
            var settings = fixture.Settings();
            var log = new StringBuilder();
            var table = GetData.GetTableData(log, "EPR_HR", settings);
            Assert.Equal(4, table.Rows.Count);
            Assert.Equal(2, table.Rows[0].Field<int>("Level"));
            Assert.Equal(4.5, table.Rows[0].Field<double>("Rating"));
            Assert.Equal("Ives, Sam", table.Rows[0].Field<string>("Name"));
            // A successful query leaves the log empty, so the later Contains check can only match
            // the error.
            Assert.Equal("", log.ToString());

            settings.Servers.First(s => s.reportname == "EPR_HR").storeproc = "SELECT * FROM NoSuchTable";
            table = GetData.GetTableData(log, "EPR_HR", settings);
            Assert.Equal(0, table.Rows.Count);
            Assert.Contains("no such table: NoSuchTable", log.ToString());
        }

        [Fact]
        public void FtBuhExtractMailsEveryDepartmentItsWorkbookToTheRowsEmail()
        {
            var run = RunReport("FT_BUH_EXTRACT");
            Assert.Equal(0, run.Code);
            // One workbook per department, MEP and Env, in the run's own output folder.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(run.Dir, "output")).Length);
            Assert.Equal("Harbor Pump Station", Sheet(run.Dir, "FT_BUH_EXTRACT", "MEP").Cell("B4").GetString());
            // Once sorted by To, mails[0] is Env's and mails[1] is MEP's.
            var mails = fixture.Mails().OrderBy(m => m.To).ToArray();
            Assert.Equal(new[] { "env.head@company.example", "mep.head@company.example" }, mails.Select(m => m.To));
            Assert.Equal("Env Finance Tracker Report", mails[0].Subject);
            var date = DateTime.Now.ToString("MMMMdd");
            // The department workbook comes first, then the two fixed instruction documents.
            Assert.Equal(new[] { "FT_BUH_EXTRACT_Env_" + date + ".xlsx", "Instructions_to_download_the_CyriTo_Standard_Invices_WIP_and_AR.docx",
                "How_to_enter_WIP_and_AR_comments_in_Vision.docx" }, mails[0].Attachments);
            Assert.Equal(3, mails[1].Attachments.Length);
        }

        [Fact]
        public void FullWipReportMailsTheDepartmentListAndTotalsTheColumns()
        {
            var run = RunReport("FULL_WIP_REPORT");
            var mails = fixture.Mails().OrderBy(m => m.Subject).ToArray();
            Assert.Equal(0, run.Code);
            // Sorted by Subject, the order is Env, MEP, Water. Each To joins the department's
            // recipients and then the finance address, so for Water that address appears twice.
            Assert.Equal(new[] { "env.head@company.example,finance@company.example", "mep.head@company.example,mep.deputy@company.example,finance@company.example",
                "finance@company.example,finance@company.example" }, mails.Select(m => m.To));
            Assert.Equal(new[] { "Env WIP and AR Tracking", "MEP WIP and AR Tracking", "Water WIP and AR Tracking" }, mails.Select(m => m.Subject));
            var sheet = Sheet(run.Dir, "FULL_WIP_REPORT", "MEP");
            Assert.Equal("MEP : WIP and AR Tracking", sheet.Cell("H1").GetString());
            Assert.Equal("Total", sheet.Cell("A6").GetString());
            // Row 6 is the total row, and each listed column holds a total of the data rows above
            // it.
            Assert.Equal(new double[] { 370000, 135000, 20000, 8000, 5000, 4000 }, new[] { "G6", "H6", "I6", "J6", "Q6", "R6" }.Select(c => sheet.Cell(c).GetDouble()));
        }

        [Fact]
        public void EprHrTotalRowAveragesAndSumsAndMailsOneAttachment()
        {
            var run = RunReport("EPR_HR");
            var mails = fixture.Mails().OrderBy(m => m.To).ToArray();
            // Only CM and Survey get mail in this report, each with the finance address added.
            Assert.Equal(new[] { "cm.head@company.example,finance@company.example", "survey.head@company.example,finance@company.example" }, mails.Select(m => m.To));
            Assert.All(mails, m => Assert.Equal("EPR Summary Report", m.Subject));
            Assert.All(mails, m => Assert.Single(m.Attachments));
            var sheet = Sheet(run.Dir, "EPR_HR", "CM");
            Assert.Equal("Jones, Lee", sheet.Cell("C4").GetString());
            Assert.Equal("EPR Summary Report for Dep: CM", sheet.Cell("G1").GetString());
            // Total row 6 for CM, which the test name says mixes averages and sums.
            Assert.Equal(new double[] { 4, 7, 96, 3700, 180, 64 }, new[] { "G6", "H6", "I6", "L6", "M6", "N6" }.Select(c => sheet.Cell(c).GetDouble()));
        }

        [Fact]
        public void BuhFriOnlyWipMailsTheDepartmentsThenTheJobUpdate()
        {
            var run = RunReport("BUH_FRI_ONLY_WIP");
            Assert.Equal(0, run.Code);
            var mails = fixture.Mails().OrderBy(m => m.To).ToArray();
            // Sorted by To, the middle mail is the job update sent to the admin address alongside
            // the department mails.
            Assert.Equal(new[] { "cm.head@company.example,finance@company.example", "report.admin@company.example", "survey.head@company.example,finance@company.example" },
                mails.Select(m => m.To));
            // The subject is trimmed so spaces around it do not fail the check.
            Assert.Equal(("finance@company.example", "Job Update: WIP AND AR Tracking"), (mails[1].From, mails[1].Subject.Trim()));
            Assert.Equal(new double[] { 10000, 2000, 1500, 700 }, new[] { "F6", "G6", "J6", "K6" }.Select(c => Sheet(run.Dir, "BUH_FRI_ONLY_WIP", "Survey").Cell(c).GetDouble()));
        }

        [Fact]
        public void WipArReportAhocWritesAndMailsAWorkbookPerDepartment()
        {
            var run = RunReport("WIP_AR_REPORT_AHOC");
            Assert.Equal(3, fixture.Mails().Length);
            var sheet = Sheet(run.Dir, "WIP_AR_REPORT_AHOC", "Env");
            Assert.Equal("Env : WIP and AR Tracking", sheet.Cell("H1").GetString());
            Assert.Equal(new[] { "1", "Env", "Casey, Riley", "County Parks" }, new[] { "A4", "B4", "C4", "E4" }.Select(c => sheet.Cell(c).GetString()));
            // Data rows 4 and 5 are numbered from 1, and A6 starts the total row, which is empty
            // in column A but bold.
            Assert.Equal(new[] { "2", "Drew, Taylor", "" }, new[] { "A5", "C5", "A6" }.Select(c => sheet.Cell(c).GetString()));
            Assert.True(sheet.Cell("A6").Style.Font.Bold);
        }

        [Fact]
        public void AFailedReportEndsWithExitCodeOne()
        {
            // Pointing every server at a template that the run folder lacks must make each of
            // these reports exit with code 1 before any mail is sent.
            foreach (var report in new[] { "FT_BUH_EXTRACT", "FULL_WIP_REPORT", "EPR_HR", "WIP_AR_REPORT_AHOC" })
            {
                var run = RunReport(report, settings => settings.Servers.ToList().ForEach(s => s.templatefilename = "missing.xlsx"));
                Assert.Equal(1, run.Code);
                Assert.Empty(fixture.Mails());
            }
        }

        [Fact]
        public void TestingModeSendsTheReportsToToEmail()
        {
            // Turns on testing mode for every server entry.
            Action<Models.Settings> testing = settings => settings.Servers.ToList().ForEach(s => s.testing = "Yes");
            RunReport("EPR_HR", testing);
            var mails = fixture.Mails();
            Assert.Equal(2, mails.Length);
            // In testing mode every mail goes to the admin address, and the subject has the real
            // recipients appended with no space.
            Assert.All(mails, m => Assert.Equal("report.admin@company.example", m.To));
            Assert.Contains(mails, m => m.Subject == "EPR Summary Reportcm.head@company.example,finance@company.example");
            // The second run clears the receiver, so only its two mails are compared.
            RunReport("FT_BUH_EXTRACT", testing);
            Assert.Equal(new[] { "report.admin@company.example", "report.admin@company.example" }, fixture.Mails().Select(m => m.To));
        }

        [Fact]
        public void MissingSettingsFileEndsWithAMessage()
        {
            // Run always writes Settings.xml, so naming missing.xml points at a file that does not
            // exist. The program must say so without printing an exception.
            var run = fixture.Run(fixture.Settings(), "-N", "FULL_WIP_REPORT", "-C", "missing.xml");
            Assert.Equal(1, run.Code);
            Assert.Contains("configuration file does not exist", run.Output);
            Assert.DoesNotContain("Exception", run.Output);
            Assert.Empty(fixture.Mails());
        }
    }
}
