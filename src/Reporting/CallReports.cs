/*
 * Splits a query result into Excel workbooks and mails them out, one per department or per project
 * manager. Each int method first looks up the ServerSettings entry for the report name and takes
 * the distinct department values from the table. For each department it selects and orders that
 * department's rows, builds a workbook through CreateExcelFromTemplate, and sends it with GetEmail
 * when a filename comes back. These methods return 0 once every department has been handled, and 1
 * when the settings entry is missing or any exception is caught. A caught exception also ends the
 * loop, so later departments are not sent. WIP_Report_PMReport returns nothing and reports
 * failures only through the log.
 */
using System;
using System.Data;
using System.Linq;
using DravoLia.Excel;
using DravoLia.Mail;
using DravoLia.Models;
using DravoLia.Utility;

namespace DravoLia.Reporting
{
    public class CallReports
    {
        /// <summary>
        /// Walks the distinct email and ProjectMgr pairs in ProjectMgr order and selects each
        /// manager's rows, ordered by Department then Project. Unless the email is one of thirteen
        /// fixed addresses, it prints the manager name and clears filename. It builds no workbook
        /// and sends no mail. A missing email, ProjectMgr, Department or Project column throws into
        /// the catch, which only logs.
        /// </summary>
        public static void WIP_Report_PMReport(string filename, DataTable dtInfo, Settings settings, string ReportName)
        {

            try
            {
                // Distinct on both columns, so a manager who appears with two different emails
                // yields two rows here.
                DataTable dtDistinct = new DataView(dtInfo).ToTable(true, "email", "ProjectMgr");
                // Setting Sort orders only the view. ToTable on the next line copies the rows out
                // in that order, so the loop visits managers alphabetically.
                dtDistinct.DefaultView.Sort = "ProjectMgr";
                dtDistinct = dtDistinct.DefaultView.ToTable();

                // Starts with no rows, so the count test below fails until a manager's rows have
                // been selected.
                DataTable dt2 = new DataTable();

                foreach (DataRow row in dtDistinct.Rows)
                {

                    foreach (var item in row.ItemArray)
                    {
                        // DBNull.ToString() is empty, so managers with no name are skipped.
                        // Doubling each apostrophe keeps a name containing one inside the quoted
                        // literal of the Select filter.
                        if (!string.IsNullOrEmpty(row["ProjectMgr"].ToString()))
                            dt2 = dtInfo.Select("ProjectMgr = '" + row["ProjectMgr"]?.ToString().Replace("'", "''") + "'").OrderBy(r => r.Field<string>("Department")).ThenBy(r => r.Field<string>("Project")).CopyToDataTable();
                    }
                    if (dt2 != null && dt2.Rows.Count != 0)
                    {
                        // Ordinal, case-sensitive string equality against each fixed address. A
                        // match leaves filename unchanged and prints nothing.
                        if (row["email"].ToString() != "pm01@company.example" && row["email"].ToString() != "pm02@company.example" 
                            && row["email"].ToString() != "pm03@company.example" && row["email"].ToString() != "pm04@company.example"
                            && row["email"].ToString() != "pm05@company.example" && row["email"].ToString() != "pm06@company.example"
                            && row["email"].ToString() != "pm07@company.example"
                            && row["email"].ToString() != "pm08@company.example" && row["email"].ToString() != "pm09@company.example"
                            && row["email"].ToString() != "pm10@company.example"
                            && row["email"].ToString() != "pm11@company.example" && row["email"].ToString() != "pm12@company.example"
                            && row["email"].ToString() != "pm13@company.example")
                        {
                            System.Console.WriteLine(row["ProjectMgr"]);
                            filename = string.Empty;
                        }
                    }

                }
                // Logged only if the whole loop finishes; any exception jumps past it to the
                // catch.
                Common.LogEntry.Info("Successful: Create Excel and Sent PM Emails");
            }
            catch (System.Exception ex)
            {
                // The exception text comes first, and the fixed message is appended with no
                // separator.
                Common.LogEntry.Error(ex.ToString() + "Error Create Excel and PM Emails");
            }

        }


        /// <summary>
        /// Builds one FT_BUH_EXTRACT workbook per distinct Department and email pair and mails it
        /// to that row's email, passing the department name to SendEmail. Recipients come from the
        /// data rather than from the settings email list. Returns 1 when ReportName has no settings
        /// entry or an exception occurs, otherwise 0.
        /// </summary>
        public static int FULL_BUHReport(DataTable dtInfo, Settings settings, string ReportName)
        {
            ServerSettings serverSettings;
            string RecipSettings = string.Empty;
            DataTable dtDistinct;
            DataTable dt2;
            string filename;
            try
            {
                serverSettings = Common.GetServerSettings(settings, ReportName);
                if (serverSettings != null)
                {
                    RecipSettings = string.Empty;

                    // Distinct on both columns. For rows (A, x), (A, y), (B, x) the loop runs
                    // three times: department A gets two workbooks, each holding all of A's rows,
                    // one mailed to x and one to y.
                    dtDistinct = new DataView(dtInfo).ToTable(true, "Department", "email");
                    dt2 = new DataTable();

                    foreach (DataRow row in dtDistinct.Rows)
                    {

                        // CopyToDataTable throws on an empty sequence, but a nonempty department
                        // always matches at least its own source row. A row with no department
                        // gets no workbook.
                        if (!string.IsNullOrEmpty(row["Department"].ToString()))
                            dt2 = dtInfo.Select("Department = '" + row["Department"]?.ToString().Replace("'", "''") + "'").OrderBy(r => r.Field<string>("Project")).CopyToDataTable();
                        else
                            continue;
                        if (dt2 != null && dt2.Rows.Count != 0)
                        {
                            // DataRow lookup by name falls back to a case-insensitive match, so
                            // "Email" finds the "email" column selected above.
                            RecipSettings = row["Email"].ToString();
                            System.Console.WriteLine(row["Department"]);
                            // The department's rows, sorted by Project, go to the FT_BUH_EXTRACT
                            // template, and the returned path decides whether a mail follows.
                            filename = Excel.CreateExcelFromTemplate.FT_BUH_EXTRACT_CreateExcel(dt2, row["Department"].ToString(), 1, settings, ReportName);
                            if (!string.IsNullOrEmpty(filename))
                            {
                                // Only the row's own address is passed here; the other department
                                // methods also append DefaultEmail.
                                Mail.GetEmail.SendEmail(filename, 0, RecipSettings, row["Department"].ToString(), settings, ReportName);
                            }
                        }
                    }
                }
                else
                    return 1;

                // Reached after every department has been mailed or skipped; the 0 below tells the
                // caller the run completed.
                Common.LogEntry.Info("Successful: Create Excel and Sent BUH Emails");
                return 0;
            }
            catch (System.Exception ex)
            {
                // Any failure, including one in a single department's workbook or mail, ends the
                // whole run with 1.
                Common.LogEntry.Error(ex.ToString() + "Error Create Excel and BUH Emails");
                return 1;
            }
        }

        /// <summary>
        /// Builds one FULL_WIP_REPORT workbook per distinct department, with rows ordered by
        /// ProjectMgr then Project. Each workbook is mailed to the department's configured list
        /// plus DefaultEmail, with the department name passed to SendEmail. Returns 0 on
        /// completion, and 1 on a missing settings entry or any exception.
        /// </summary>
        public static int WIP_Report_BUHReport(DataTable dtInfo, Settings settings, string ReportName)
        {
            ServerSettings serverSettings;
            string RecipSettings = string.Empty;
            DataTable dtDistinct;
            DataTable dt2;
            string filename;
            try
            {
                serverSettings = Common.GetServerSettings(settings, ReportName);
                if (serverSettings != null)
                {
                    RecipSettings = string.Empty;

                    // Distinct on Department alone, so each department gets one workbook however
                    // many managers it has.
                    dtDistinct = new DataView(dtInfo).ToTable(true, "Department");
                    dt2 = new DataTable();

                    foreach (DataRow row in dtDistinct.Rows)
                    {
                        // A null department would match nothing below and make CopyToDataTable
                        // throw, so rows with no department get no workbook.
                        if (string.IsNullOrEmpty(row["Department"].ToString())) continue;
                        foreach (var item in row.ItemArray)
                        {
                            // For a department named Boston CM the filter reads Department =
                            // 'Boston CM'. An embedded apostrophe is doubled so the filter parser
                            // keeps it inside the literal.
                            dt2 = dtInfo.Select("Department = '" + row["Department"]?.ToString().Replace("'", "''") + "'").OrderBy(r => r.Field<string>("ProjectMgr")).ThenBy(r => r.Field<string>("Project")).CopyToDataTable();
                        }
                        if (dt2 != null && dt2.Rows.Count != 0)
                        {
                            // The switch compares the boxed cell value with string constants, so
                            // matching is exact and case sensitive. An unknown department goes to
                            // the default address.
                            switch (row["Department"]) {
                                case "MEP":
                                        // Each case turns the department's display name into the
                                        // key passed to FindEmailRecipients with this report's
                                        // settings, for example Env to ENV and Field-REI to REI.
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "MEP");
                                        break;
                                    case "Env":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "ENV");
                                        break;
                                    case "Survey":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "SURVEY");
                                        break;
                                    case "CM":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "CM");
                                        break;
                                    case "Field-REI":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "REI");
                                        break;
                                    case "GIS":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "GIS");
                                        break;
                                    case "Utility Engineering":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "UTILITY");
                                        break;
                                    case "Design":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "DESIGN");
                                        break;
                                    case "Architect":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "ARCH");
                                        break;
                                    case "Boston Architectural":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonARCHGroup");
                                        break;
                                    case "Boston CM":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonCMGroup");
                                        break;
                                    case "Boston MEP":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonMEPGroup");
                                        break;
                                    case "VDC":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "VDC");
                                        break;
                                    case "Testing":
                                        RecipSettings = Common.FindEmailRecipients(serverSettings, "TESTING");
                                        break;
                                    default:
                                        // Unmatched departments use DefaultEmail as their list.
                                        // The send below appends DefaultEmail again, so that
                                        // address appears twice for them.
                                        RecipSettings = settings.GlobalSettings.DefaultEmail;
                                        break;
                            }
                            System.Console.WriteLine(row["Department"]);
                            // Builds the workbook from this department's sorted rows; an empty or
                            // null path skips the mail.
                            filename = Excel.CreateExcelFromTemplate.FULL_WIP_REPORT_CreateExcel(dt2, row["Department"].ToString(), 1, settings, ReportName);
                            if (!string.IsNullOrEmpty(filename))
                            {
                                // Recipients form one comma-separated string: if the configured
                                // list is L, the send receives L, a comma, then DefaultEmail, so
                                // the default address gets every department's mail.
                                Mail.GetEmail.SendEmail(filename, 0, RecipSettings + "," + settings.GlobalSettings.DefaultEmail, row["Department"].ToString(), settings, ReportName);
                                filename = string.Empty;
                            }
                        }
                    }
                }
                else
                    return 1;

                // Logged once after the whole loop, with the same message text as the other
                // department methods.
                Common.LogEntry.Info("Successful: Create Excel and Sent BUH Emails");
                return 0;
            }
            catch (System.Exception ex)
            {
                // Logged and turned into 1; departments after the failing one are not processed.
                Common.LogEntry.Error(ex.ToString() + "Error Create Excel and BUH Emails");
                return 1;
            }
        }

        /// <summary>
        /// Builds one EPR_HR workbook per distinct department, rows ordered by Level, and sends it
        /// with SendEmailNoDept to the department's list plus DefaultEmail. An empty department
        /// argument is passed. A missing settings entry skips the inner block and reaches the final
        /// return 1, since there is no else branch here.
        /// </summary>
        public static int EPR_HR_BUHReport(DataTable dtInfo, Settings settings, string reportname)
        {
            ServerSettings serverSettings;
            string RecipSettings = string.Empty;
            DataTable dtDistinct;
            DataTable dt2;
            string filename;
            try
            {
                serverSettings = Common.GetServerSettings(settings, reportname);
                if (serverSettings != null)
                {
                    RecipSettings = string.Empty;

                    // Distinct by department, so a department with several codes still gets one
                    // workbook and one mail holding all of its rows.
                    dtDistinct = new DataView(dtInfo).ToTable(true, "Department");
                    dt2 = new DataTable();

                    foreach (DataRow row in dtDistinct.Rows)
                    {

                        if (!string.IsNullOrEmpty(row["Department"].ToString()))
                            dt2 = dtInfo.Select("Department = '" + row["Department"]?.ToString().Replace("'", "''") + "'").OrderBy(r => r.Field<string>("Department")).ThenBy(r => r.Field<int>("Level")).CopyToDataTable();
                        else
                            continue;
                        if (dt2 != null && dt2.Rows.Count != 0)
                        {
                            // Same display-name-to-key mapping as the other department methods.
                            // Four methods in this class each carry a copy of this switch, so a
                            // new department needs a case in every one.
                            switch (row["Department"])
                            {
                                case "MEP":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "MEP");
                                    break;
                                case "Env":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "ENV");
                                    break;
                                case "Survey":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "SURVEY");
                                    break;
                                case "CM":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "CM");
                                    break;
                                case "Field-REI":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "REI");
                                    break;
                                case "GIS":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "GIS");
                                    break;
                                case "Utility Engineering":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "UTILITY");
                                    break;
                                case "Design":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "DESIGN");
                                    break;
                                case "Architect":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "ARCH");
                                    break;
                                case "Boston Architectural":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonARCHGroup");
                                    break;
                                case "Boston CM":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonCMGroup");
                                    break;
                                case "Boston MEP":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonMEPGroup");
                                    break;
                                case "VDC":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "VDC");
                                    break;
                                case "Testing":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "TESTING");
                                    break;
                                default:
                                    RecipSettings = settings.GlobalSettings.DefaultEmail;
                                    break;
                            }
                            System.Console.WriteLine(row["Department"]);
                            // The EPR_HR template receives this department's rows; an empty
                            // returned path means nothing is sent.
                            filename = Excel.CreateExcelFromTemplate.EPR_HR_CreateExcel(dt2, row["Department"].ToString(), 1, settings, reportname);
                            if (!string.IsNullOrEmpty(filename))
                            {

                                // The department slot gets string.Empty, while the recipient
                                // string still ends with DefaultEmail.
                                Mail.GetEmail.SendEmailNoDept(filename, 0, RecipSettings + "," + settings.GlobalSettings.DefaultEmail , string.Empty, settings, reportname);

                            }
                            filename = string.Empty;

                        }
                    }
                    // Both the log line and the 0 sit inside the settings check, so only a found
                    // entry can return success.
                    Common.LogEntry.Info("Successful: Create Excel and Sent BUH Emails");
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                // A failure in any department's workbook or mail ends the run here.
                Common.LogEntry.Error(ex.ToString() + "Error Create Excel and BUH Emails");
                return 1;
            }
            // Reached only when GetServerSettings returned null.
            return 1;
        }

        /// <summary>
        /// Follows the same per-department flow as WIP_Report_BUHReport, with rows ordered by
        /// ProjectMgr then Project. It uses the WIP_AR_REPORT_AHOC template and passes string.Empty
        /// as SendEmail's department argument. Returns 0 when every department has been handled,
        /// and 1 on a missing settings entry or any exception.
        /// </summary>
        public static int WIP_AR_REPORT_AHOC_Report(DataTable dtInfo, Settings settings, string ReportName)
        {
            ServerSettings serverSettings;
            string RecipSettings = string.Empty;
            DataTable dtDistinct;
            DataTable dt2;
            string filename = string.Empty;
            try
            {
                serverSettings = Common.GetServerSettings(settings, ReportName);
                if (serverSettings != null)
                {
                    RecipSettings = string.Empty;

                    // One row per distinct Department value; no sort is applied to this list.
                    dtDistinct = new DataView(dtInfo).ToTable(true, "Department");
                    dt2 = new DataTable();

                    foreach (DataRow row in dtDistinct.Rows)
                    {
                        // DBNull.ToString() is empty, so null and blank departments are both
                        // skipped before CopyToDataTable could receive an empty selection.
                        if (string.IsNullOrEmpty(row["Department"].ToString())) continue;
                        foreach (var item in row.ItemArray)
                        {
                            // Within a department the rows are grouped by ProjectMgr, then ordered
                            // by Project.
                            dt2 = dtInfo.Select("Department = '" + row["Department"]?.ToString().Replace("'", "''") + "'").OrderBy(r => r.Field<string>("ProjectMgr")).ThenBy(r => r.Field<string>("Project")).CopyToDataTable();
                        }
                        if (dt2 != null && dt2.Rows.Count != 0)
                        {
                            // Reset for each department. Every switch branch assigns it again, so
                            // no earlier department's list carries over.
                            RecipSettings = string.Empty;
                            switch (row["Department"])
                            {
                                case "MEP":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "MEP");
                                    break;
                                case "Env":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "ENV");
                                    break;
                                case "Survey":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "SURVEY");
                                    break;
                                case "CM":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "CM");
                                    break;
                                case "Field-REI":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "REI");
                                    break;
                                case "GIS":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "GIS");
                                    break;
                                case "Utility Engineering":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "UTILITY");
                                    break;
                                case "Design":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "DESIGN");
                                    break;
                                case "Architect":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "ARCH");
                                    break;
                                case "Boston Architectural":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonARCHGroup");
                                    break;
                                case "Boston CM":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonCMGroup");
                                    break;
                                case "Boston MEP":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonMEPGroup");
                                    break;
                                case "VDC":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "VDC");
                                    break;
                                case "Testing":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "TESTING");
                                    break;
                                default:
                                    // Departments with no case fall back to DefaultEmail alone.
                                    RecipSettings = settings.GlobalSettings.DefaultEmail;
                                    break;
                            }
                            System.Console.WriteLine(row["Department"]);
                            // The WIP_AR_REPORT_AHOC template receives this department's rows; the
                            // returned path controls the send below.
                            filename = Excel.CreateExcelFromTemplate.WIP_AR_REPORT_AHOC_CreateExcel(dt2, row["Department"].ToString(), 1, settings, ReportName);
                            if (!string.IsNullOrEmpty(filename))
                            {
                                // string.Empty takes the department slot here, while
                                // WIP_Report_BUHReport passes the department name.
                                Mail.GetEmail.SendEmail(filename, 0, RecipSettings + "," + settings.GlobalSettings.DefaultEmail, string.Empty, settings, ReportName);
                            }
                            filename = string.Empty;
                        }
                    }
                    // The success log and the 0 are reached only inside the settings check, after
                    // the loop ends.
                    Common.LogEntry.Info("Successful: Create Excel and Sent BUH Emails");
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the selection, the template or the mail stops the loop and
                // returns 1.
                Common.LogEntry.Error(ex.ToString() + "Error Create Excel and BUH Emails");
                return 1;
            }
            // Reached only when the report name has no settings entry.
            return 1;
        }


        /// <summary>
        /// Follows the same per-department flow for the BUH_FRI_ONLY_WIP template, with rows
        /// ordered by ProjectMgr then Project. Each workbook is mailed to the department's list
        /// plus DefaultEmail, with an empty department argument. Returns 0 after all departments,
        /// and 1 on a missing settings entry or any exception.
        /// </summary>
        public static int BUH_FRI_ONLY_WIP_Report(DataTable dtInfo, Settings settings, string ReportName)
        {
            ServerSettings serverSettings;
            string RecipSettings = string.Empty;
            DataTable dtDistinct;
            DataTable dt2;
            string filename;
            try
            {
                serverSettings = Common.GetServerSettings(settings, ReportName);
                if (serverSettings != null)
                {
                    RecipSettings = string.Empty;

                    // One row per distinct Department value, so each department is mailed at most
                    // once per run.
                    dtDistinct = new DataView(dtInfo).ToTable(true, "Department");
                    dt2 = new DataTable();

                    foreach (DataRow row in dtDistinct.Rows)
                    {
                        // Blank and DBNull departments both give an empty string here and are
                        // skipped.
                        if (string.IsNullOrEmpty(row["Department"].ToString())) continue;
                        foreach (var item in row.ItemArray)
                        {
                            // The apostrophe doubling keeps department names such as those with
                            // possessives inside the filter's quoted literal.
                            dt2 = dtInfo.Select("Department = '" + row["Department"]?.ToString().Replace("'", "''") + "'").OrderBy(r => r.Field<string>("ProjectMgr")).ThenBy(r => r.Field<string>("Project")).CopyToDataTable();
                        }
                        if (dt2 != null && dt2.Rows.Count != 0)
                        {
                            // The exact, case-sensitive match means a department stored as "mep"
                            // takes the default branch, not the MEP case.
                            switch (row["Department"]) {
                                case "MEP":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "MEP");
                                    break;
                                case "Env":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "ENV");
                                    break;
                                case "Survey":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "SURVEY");
                                    break;
                                case "CM":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "CM");
                                    break;
                                case "Field-REI":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "REI");
                                    break;
                                case "GIS":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "GIS");
                                    break;
                                case "Utility Engineering":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "UTILITY");
                                    break;
                                case "Design":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "DESIGN");
                                    break;
                                case "Architect":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "ARCH");
                                    break;
                                case "Boston Architectural":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonARCHGroup");
                                    break;
                                case "Boston CM":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonCMGroup");
                                    break;
                                case "Boston MEP":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "BostonMEPGroup");
                                    break;
                                case "VDC":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "VDC");
                                    break;
                                case "Testing":
                                    RecipSettings = Common.FindEmailRecipients(serverSettings, "TESTING");
                                    break;
                                default:
                                    // Unmatched departments get DefaultEmail, which the send below
                                    // appends once more.
                                    RecipSettings = settings.GlobalSettings.DefaultEmail;
                                    break;
                            }
                            System.Console.WriteLine(row["Department"]);
                            // An empty or null path from the template means this department gets
                            // no mail.
                            filename = Excel.CreateExcelFromTemplate.BUH_FRI_ONLY_WIP_CreateExcel(dt2, row["Department"].ToString(), 1, settings, ReportName);
                            if (!string.IsNullOrEmpty(filename))
                            {
                                // Recipients are the configured list, a comma, and DefaultEmail,
                                // joined into one string.
                                Mail.GetEmail.SendEmail(filename, 0, RecipSettings + "," + settings.GlobalSettings.DefaultEmail, string.Empty, settings, ReportName);
                            }
                            filename = string.Empty;
                        }
                    }
                    Common.LogEntry.Info("Successful: Create Excel and Sent BUH Emails");
                    // A missing settings entry skips this return and reaches the one after the
                    // catch, so it yields 1.
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                // A failure in any department ends the run with 1, and departments after it are
                // not sent.
                Common.LogEntry.Error(ex.ToString() + "Error Create Excel and BUH Emails");
                return 1;
            }
            // Reached only when GetServerSettings found no entry for ReportName.
            return 1;
        }

    }
}
