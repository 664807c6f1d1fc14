/*
 * Command-line report runner. Main checks the arguments and stores the report name, plus an
 * optional settings file name, in static fields. RunReport then loads the XML settings through
 * Init and starts one foreground worker thread for the named report. Each worker's runner finds
 * that report's entry in the shared settings, gets a data table from GetData, checks that the
 * entry names a template, output directory and output file, and calls the matching CallReports
 * method. The runner's 0 or 1 goes into Environment.ExitCode, which Main returns after joining the
 * thread; Init must fill settings before any runner reads it.
 */
using DravoLia.Models;
using DravoLia.Reporting;
using DravoLia.ReportGenerators;
using DravoLia.Utility;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;

namespace DravoLia
{
    /// <summary>
    /// All state is static and shared by Main, Init, RunReport and the single worker thread, and
    /// one process run handles exactly one report.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Filled by Init from the InputDirectory app setting; the settings file named by -C is
        /// looked up inside this directory.
        /// </summary>
        private static string InputDirectory = string.Empty;

        private static string EmailRecipientFile = string.Empty;
        /// <summary>
        /// Set by Main from the value after -N; RunReport upper-cases it before matching it against
        /// the known report names.
        /// </summary>
        private static string NameOfReport = string.Empty;

        private static string ExcelTemplatePath = string.Empty;

        /// <summary>
        /// Set by Main from the value after -C and left empty when -C is not given; because
        /// Path.Combine returns the second part unchanged when it is rooted, an absolute path given
        /// here is used as is.
        /// </summary>
        private static string SettingsFile = string.Empty;
        private static string OutputDirectory = string.Empty;
        /// <summary>
        /// Replaced in Init by the deserialized settings file, which can be null when
        /// deserialization fails; every runner reads it and passes the whole object to GetData and
        /// CallReports.
        /// </summary>
        private static Settings settings = new Settings();

        /// <summary>
        /// Overwritten by each runner with its own report's entry, and null when settings holds no
        /// entry with that report name.
        /// </summary>
        private static ServerSettings server_settings = new ServerSettings();

        /// <summary>
        /// Set by RunReport only for a recognised report name, so it stays null for an unknown one;
        /// Main joins it before returning.
        /// </summary>
        private static Thread WorkerThread;

        /// <summary>
        /// Writes the accepted switches to the console; Main calls it before each argument-error
        /// return and for -H, and RunReport calls it for an unknown report name.
        /// </summary>
        private static void PrintUsage()
        {
            Console.WriteLine("Please use the follow command options:");
            Console.WriteLine("-N <mame of the report to run> - the name of the report to run");
            Console.WriteLine("-C <configuration file> to use, determines settings needed to run this report");
            Console.WriteLine("-H print command line paramters");
        }

        /// <summary>
        /// Loads InputDirectory from app settings, then deserializes the named XML file in that
        /// directory into the static settings. If the file is missing, the error is printed and
        /// logged and settings stays as the empty default, so the report finds no settings and
        /// ends with 1. The upperReportName parameter is not read here.
        /// </summary>
        private static void Init(string upperReportName)
        {
            // The InputDirectory app setting must exist: a missing key gives null and ToString
            // throws before any file check happens.
            InputDirectory = ConfigurationManager.AppSettings["InputDirectory"].ToString();

            // Without a -C switch SettingsFile is empty, so the combined path is the directory
            // itself; File.Exists returns false for a directory, and the else branch reports a
            // missing configuration file.
            var settingPath = Path.Combine(InputDirectory, SettingsFile);
            if (File.Exists(settingPath))
            {
                XmlDocument _settingsXmlDoc = new XmlDocument();
                // With no resolver, DTDs or external entities that the file refers to are not
                // fetched while it loads.
                _settingsXmlDoc.XmlResolver = null;
                // Load throws XmlException on malformed XML, and neither Init, RunReport nor Main
                // catches it, so a broken settings file ends the process with an unhandled
                // exception.
                _settingsXmlDoc.Load(settingPath);
                if (_settingsXmlDoc != null)
                {
                    // CreateObject returns null on empty input or on any deserialization error. In
                    // that case settings becomes null, the later report lookups find no report and
                    // the report ends with 1.
                    settings = (Settings)Common.CreateObject(_settingsXmlDoc.InnerXml, new Settings());
                }
            }
            else
            {
                Console.WriteLine("configuration file does not exist");
                Common.LogEntry.Error("configuration file does not exist");
            }
        }

        // RUN METHODS
        private static int RunFT_BH_extract(string ReportName)
        {
            // Runner for FT_BUH_EXTRACT: it returns 1 when the report has no settings entry, when
            // GetData gives null, when any of the three file settings is empty, or when
            // FULL_BUHReport returns nonzero, and 0 after a successful report call.
            StringBuilder emailBody = new StringBuilder();
            // The lookup compares report names case-insensitively and stores the result in the
            // shared static field that the file checks below read.
            server_settings = Common.GetServerSettings(settings, ReportName);
            if (server_settings != null)
            {
                Console.WriteLine("Finance Tracker BUH Report \n");
                // Settings cannot be null here, because GetServerSettings returned null for null
                // settings and the method would already have skipped to the final return 1.
                if (!string.IsNullOrEmpty(settings.GlobalSettings.server))
                {
                    Console.WriteLine(settings.GlobalSettings.server);
                }

                Console.WriteLine("Running Fresh Data : Finance Traker BUH Report");
                Common.LogEntry.Info("Running Fresh Data : Finance Traker BUH Report");
                if (!string.IsNullOrEmpty(server_settings.storeproc))
                {
                    Console.WriteLine(server_settings.storeproc);
                }

                // GetTableData gets the fixed report key and the whole settings object rather than
                // the entry found above, and may append lines to emailBody; a null result ends the
                // run with 1.
                var dataTable = GetData.GetTableData(emailBody, "FT_BUH_EXTRACT", settings);

                if (dataTable != null)
                {
                    // In this runner the heading goes into emailBody before the file settings are
                    // checked, whereas the other runners append it only after that check passes.
                    emailBody.AppendLine("Tracking of WIP and AR:    ____");
                    // The three file settings are checked here only for being present; their
                    // values are not read in this method.
                    if (!string.IsNullOrEmpty(server_settings.templatefilename) &&
                        !string.IsNullOrEmpty(server_settings.outputdirectory) &&
                        !string.IsNullOrEmpty(server_settings.outputfilename))
                    {
                        // A return of 0 counts as success; any other value is logged and ends the
                        // run with 1.
                        int retval = CallReports.FULL_BUHReport(dataTable, settings, "FT_BUH_EXTRACT");

                        if (retval == 0)
                        {
                            Common.LogEntry.Info("Completed Executing All BUH  \n");
                            emailBody.AppendLine("Completed Executing All BUH and sent emails  ____");
                            Console.Write("Job Completed :)");
                            Common.LogEntry.Info("Job Completed :)  \n");
                            emailBody.AppendLine("Job Completed :) ");
                        }
                        else
                        {
                            Console.WriteLine("report not generated");
                            Common.LogEntry.Error("eport not generated");
                            return 1;
                        }
                    }
                    else
                    {
                        // Each empty setting gets its own console and log message before the
                        // single return, so one run lists every missing field; for example an
                        // entry with only templatefilename set prints two messages, for
                        // outputdirectory and outputfilename, then returns 1.
                        if (string.IsNullOrEmpty(server_settings.templatefilename))
                        {
                            Console.WriteLine("templatefilename not specified in configuration file");
                            Common.LogEntry.Error("templatefilename not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputdirectory))
                        {
                            Console.WriteLine("outputdirectory not specified in configuration file");
                            Common.LogEntry.Error("outputdirectory not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputfilename))
                        {
                            Console.WriteLine("outputfilename not specified in configuration file");
                            Common.LogEntry.Error("outputfilename not specified in configuration file");
                        }
                        return 1;
                    }
                }
                else
                {
                    Console.WriteLine("could not get data for report");
                    Common.LogEntry.Error("could not get data for report");
                    return 1;
                }
                return 0;
            }
            // Reached when settings is null or has no entry named after this report; nothing is
            // printed or logged in this case.
            return 1;
        }

        /// <summary>
        /// Ends every process on this machine that GetProcessesByName returns for the name excel,
        /// not only ones this program started; Kill throws if a process cannot be ended.
        /// </summary>
        private static void KillAllExcelProcess()
        {
            Process[] processes = Process.GetProcessesByName("excel");
            foreach (var process in processes)
            {
                process.Kill();
            }
        }

        /// <summary>
        /// The report name is upper-cased before Init runs and before the switch, so "-N
        /// ft_buh_extract" also matches. An unknown name starts no thread and returns 1.
        /// </summary>
        private static int RunReport(string ReportName)
        {
            // Stays 0 for every known report, because the report's real result arrives later
            // through Environment.ExitCode, which the worker thread sets.
            var retval = 0;

            var upperReportName = ReportName.ToUpper();

            // Init runs for every name, including one the switch below rejects, so the settings
            // file is read and a missing file is logged before the invalid-name message appears.
            Init(upperReportName);

            switch (upperReportName)
            {
                // Each known name gets its own named, normal-priority foreground thread whose
                // entry point calls the matching runner; RunReport returns right after Start
                // without waiting.
                case "FT_BUH_EXTRACT":
                    {
                        WorkerThread = new Thread(ProcessReport_RunFT_BH_extract);
                        WorkerThread.Priority = ThreadPriority.Normal;
                        WorkerThread.Name = "RunFT_BH_extract";
                        // A foreground thread is not cut off when the program exits; Main also
                        // waits for it to read the report's result.
                        WorkerThread.IsBackground = false;
                        // Start returns at once, so RunReport and Main go on while the report runs
                        // on the worker thread.
                        WorkerThread.Start();
                        break;
                    }
                case "FULL_WIP_REPORT":
                    {
                        WorkerThread = new Thread(ProcessReport_RunFT_WIP_Report);
                        WorkerThread.Priority = ThreadPriority.Normal;
                        WorkerThread.Name = "RunFT_WIP_Report";
                        WorkerThread.IsBackground = false;
                        WorkerThread.Start();
                        break;
                    }
                case "EPR_HR":
                    {
                        WorkerThread = new Thread(ProcessReport_Run_EPR_HR_Report);
                        WorkerThread.Priority = ThreadPriority.Normal;
                        WorkerThread.Name = "Run_EPR_HR_Report";
                        WorkerThread.IsBackground = false;
                        WorkerThread.Start();
                        break;
                    }
                case "BUH_FRI_ONLY_WIP":
                    {
                        WorkerThread = new Thread(ProcessReport_Run_BUH_FRI_ONLY_WIP_Report);
                        WorkerThread.Priority = ThreadPriority.Normal;
                        WorkerThread.Name = "Run_BUH_FRI_ONLY_WIP_Report";
                        WorkerThread.IsBackground = false;
                        WorkerThread.Start();
                        break;
                    }
                case "WIP_AR_REPORT_AHOC":
                    {
                        WorkerThread = new Thread(ProcessReport_Run_WIP_AR_REPORT_AHOC_Report);
                        WorkerThread.Priority = ThreadPriority.Normal;
                        WorkerThread.Name = "Run_WIP_AR_REPORT_AHOC_Report";
                        WorkerThread.IsBackground = false;
                        WorkerThread.Start();
                        break;
                    }
                default:
                    {
                        // The message shows the name exactly as typed, not the upper-cased form
                        // used for matching.
                        Console.WriteLine(string.Format("Invalid argument found: {0}", ReportName));
                        Common.LogEntry.Error("Invalid argument");
                        PrintUsage();
                        // WorkerThread stays null in this branch, which lets Main skip the join
                        // and return this 1 directly.
                        retval = 1;
                        break;
                    }
            }

            return retval;
        }

        /// <summary>
        /// Thread entry points must be parameterless void methods, so each one wraps its runner
        /// with a fixed report name. The int result becomes the process exit code.
        /// </summary>
        private static void ProcessReport_Run_WIP_AR_REPORT_AHOC_Report()
        {
            // This assignment happens on the worker thread; Main reads Environment.ExitCode only
            // after Join, so it sees the value written here.
            Environment.ExitCode = Run_WIP_AR_REPORT_AHOC_Report("WIP_AR_REPORT_AHOC");
        }

        private static void ProcessReport_Run_BUH_FRI_ONLY_WIP_Report()
        {
            Environment.ExitCode = Run_BUH_FRI_ONLY_WIP_Report("BUH_FRI_ONLY_WIP");
        }

        private static void ProcessReport_Run_EPR_HR_Report()
        {
            Environment.ExitCode = Run_EPR_HR_Report("EPR_HR");
        }

        private static void ProcessReport_RunFT_WIP_Report()
        {
            Environment.ExitCode = RunFT_WIP_Report("FULL_WIP_REPORT");
        }

        private static void ProcessReport_RunFT_BH_extract()
        {
            // Each entry point passes the same upper-case key that its switch case matched in
            // RunReport.
            Environment.ExitCode = RunFT_BH_extract("FT_BUH_EXTRACT");
        }

        /// <summary>
        /// Same flow as the other runners: a failed report call, null data, missing configuration or
        /// no settings entry for the report returns 1.
        /// </summary>
        private static int Run_WIP_AR_REPORT_AHOC_Report(string upperReportName)
        {
            StringBuilder emailBody = new StringBuilder();
            // upperReportName already arrives upper-cased from the thread entry point, and the
            // lookup ignores case in any event.
            server_settings = Common.GetServerSettings(settings, upperReportName);
            if (server_settings != null)
            {
                Console.WriteLine("PHR WIP and AR Report \n");

                if (!string.IsNullOrEmpty(settings.GlobalSettings.server))
                {
                    Console.WriteLine(settings.GlobalSettings.server);
                }

                Common.LogEntry.Info("Running Fresh Data : Tracking of WIP and AR");
                Console.WriteLine("Running Fresh Data : Tracking of WIP and AR");

                // The data key is written out here instead of taken from upperReportName; the
                // entry point passes the same string, so both name the same report.
                var dataTable = GetData.GetTableData(emailBody, "WIP_AR_REPORT_AHOC", settings);

                if (dataTable != null)
                {
                    if (!string.IsNullOrEmpty(server_settings.templatefilename) &&
                        !string.IsNullOrEmpty(server_settings.outputdirectory) &&
                        !string.IsNullOrEmpty(server_settings.outputfilename))
                    {
                        // The heading is appended only once all three file settings are present.
                        emailBody.AppendLine("Tracking of WIP and AR:    ____");

                        // A nonzero return is logged and ends the run with 1; 0 leads to the
                        // completion lines and the final return 0.
                        int retval = CallReports.WIP_AR_REPORT_AHOC_Report(dataTable, settings, "WIP_AR_REPORT_AHOC");

                        if (retval == 0)
                        {
                            Common.LogEntry.Info("Completed Executing All BUH  \n");
                            emailBody.AppendLine("Completed Executing All BUH and sent emails  ____");
                            Console.Write("Job Completed :)");
                            Common.LogEntry.Info("Job Completed :)  \n");
                            emailBody.AppendLine("Job Completed :) ");
                        }
                        else
                        {
                            Console.WriteLine("error in CallReports.WIP_AR_REPORT_AHOC_Report");
                            Common.LogEntry.Error("CallReports.WIP_AR_REPORT_AHOC_Report");
                            return 1;
                        }
                    }
                    else
                    {
                        // As in the other runners, each missing setting is reported on its own
                        // before the single return 1.
                        if (string.IsNullOrEmpty(server_settings.templatefilename))
                        {
                            Console.WriteLine("templatefilename not specified in configuration file");
                            Common.LogEntry.Error("templatefilename not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputdirectory))
                        {
                            Console.WriteLine("outputdirectory not specified in configuration file");
                            Common.LogEntry.Error("outputdirectory not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputfilename))
                        {
                            Console.WriteLine("outputfilename not specified in configuration file");
                            Common.LogEntry.Error("outputfilename not specified in configuration file");
                        }
                        return 1;
                    }
                }
                else
                {
                    Console.WriteLine("could not get data for report");
                    Common.LogEntry.Error("could not get data for report");
                    return 1;
                }
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Runner for BUH_FRI_ONLY_WIP; of the runners here it alone passes emailBody to the
        /// mailer, and only after the report call has returned 0.
        /// </summary>
        private static int Run_BUH_FRI_ONLY_WIP_Report(string upperReportName)
        {
            StringBuilder emailBody = new StringBuilder();
            // The entry found here is stored in the shared static field and checked below for the
            // three file settings.
            server_settings = Common.GetServerSettings(settings, upperReportName);
            if (server_settings != null)
            {
                Console.WriteLine("PHR WIP and AR Report \n");

                if (!string.IsNullOrEmpty(settings.GlobalSettings.server))
                {
                    Console.WriteLine(settings.GlobalSettings.server);
                }

                Common.LogEntry.Info("Running Fresh Data : Tracking of WIP and AR");
                Console.WriteLine("Running Fresh Data : Tracking of WIP and AR");

                // GetTableData gets the fixed key and the whole settings object, and may add lines
                // to emailBody before the heading and completion lines are appended.
                var dataTable = GetData.GetTableData(emailBody, "BUH_FRI_ONLY_WIP", settings);

                if (dataTable != null)
                {
                    if (!string.IsNullOrEmpty(server_settings.templatefilename) &&
                        !string.IsNullOrEmpty(server_settings.outputdirectory) &&
                        !string.IsNullOrEmpty(server_settings.outputfilename))
                    {
                        emailBody.AppendLine("Tracking of WIP and AR:    ____");

                        // Any nonzero return skips the email, logs the failure and ends the run
                        // with 1.
                        int retval = CallReports.BUH_FRI_ONLY_WIP_Report(dataTable, settings, "BUH_FRI_ONLY_WIP");

                        if (retval == 0)
                        {
                            Common.LogEntry.Info("Completed Executing All PMs  \n");
                            emailBody.AppendLine("Completed Executing All PMs and sent emails ____");
                            Console.WriteLine("Job Completed :)");
                            Common.LogEntry.Info("Job Completed :)  \n");
                            emailBody.AppendLine("Job Completed :) ");

                            // emailBody is  a StringBuilder
                            Mail.GetEmail.SendUpdateEmail(emailBody, settings, upperReportName);
                        }
                        else
                        {
                            Console.WriteLine("error in CallReports.BUH_FRI_ONLY_WIP_Report");
                            Common.LogEntry.Error("CallReports.BUH_FRI_ONLY_WIP_Report");
                            return 1;
                        }
                    }
                    else
                    {
                        // Each missing file setting gets its own message, then the run ends with
                        // 1.
                        if (string.IsNullOrEmpty(server_settings.templatefilename))
                        {
                            Console.WriteLine("templatefilename not specified in configuration file");
                            Common.LogEntry.Error("templatefilename not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputdirectory))
                        {
                            Console.WriteLine("outputdirectory not specified in configuration file");
                            Common.LogEntry.Error("outputdirectory not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputfilename))
                        {
                            Console.WriteLine("outputfilename not specified in configuration file");
                            Common.LogEntry.Error("outputfilename not specified in configuration file");
                        }
                        return 1;
                    }
                }
                return 0;
            }
            // Reached when settings is null or holds no entry named after this report.
            return 1;
        }

        /// <summary>
        /// A failed report call or missing configuration is logged and yields 1, and so does no
        /// settings entry for the report.
        /// </summary>
        private static int Run_EPR_HR_Report(string upperReportName)
        {
            // Runner for EPR_HR; it uses the same checks and return values as RunFT_BH_extract but
            // calls EPR_HR_BUHReport.
            StringBuilder emailBody = new StringBuilder();
            server_settings = Common.GetServerSettings(settings, upperReportName);
            if (server_settings != null)
            {
                Console.WriteLine("Accounting EPR Report \n");
                if (!string.IsNullOrEmpty(settings.GlobalSettings.server))
                {
                    Console.WriteLine(settings.GlobalSettings.server);
                }

                Common.LogEntry.Info("Running Fresh Data : Finance Traker BUH Report");
                Console.WriteLine("Running Fresh Data : Finance Traker BUH Report");
                // storeproc is only printed here when present; this method passes it to nothing.
                if (!string.IsNullOrEmpty(server_settings.storeproc))
                {
                    Console.WriteLine(server_settings.storeproc);
                }

                // The fixed key EPR_HR matches the one the entry point passes as upperReportName.
                var dataTable = GetData.GetTableData(emailBody, "EPR_HR", settings);

                if (dataTable != null)
                {
                    if (!string.IsNullOrEmpty(server_settings.templatefilename) &&
                        !string.IsNullOrEmpty(server_settings.outputdirectory) &&
                        !string.IsNullOrEmpty(server_settings.outputfilename))
                    {
                        emailBody.AppendLine("Accounting EPR Report:    ____");

                        // A return of 0 means success; any other value is logged and ends the run
                        // with 1.
                        int retval = CallReports.EPR_HR_BUHReport(dataTable, settings, "EPR_HR");

                        if (retval == 0)
                        {
                            Common.LogEntry.Info("Completed Executing All BUH  \n");
                            emailBody.AppendLine("Completed Executing All BUH and sent emails  ____");
                            Console.WriteLine("Job Completed :)");
                            Common.LogEntry.Info("Job Completed :)  \n");
                            emailBody.AppendLine("Job Completed :) ");
                        }
                        else
                        {
                            Console.WriteLine("error in CallReports.EPR_HR_BUHReport");
                            Common.LogEntry.Error("CallReports.EPR_HR_BUHReport");
                            return 1;
                        }
                    }
                    else
                    {
                        // Every empty file setting is reported separately, so one run shows all of
                        // them before returning 1.
                        if (string.IsNullOrEmpty(server_settings.templatefilename))
                        {
                            Console.WriteLine("templatefilename not specified in configuration file");
                            Common.LogEntry.Error("templatefilename not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputdirectory))
                        {
                            Console.WriteLine("outputdirectory not specified in configuration file");
                            Common.LogEntry.Error("outputdirectory not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputfilename))
                        {
                            Console.WriteLine("outputfilename not specified in configuration file");
                            Common.LogEntry.Error("outputfilename not specified in configuration file");
                        }
                        return 1;
                    }
                }
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Same behaviour as Run_EPR_HR_Report: report failure is logged and 1 is returned. No
        /// email is sent.
        /// </summary>
        private static int RunFT_WIP_Report(string upperReportName)
        {
            StringBuilder emailBody = new StringBuilder();
            // The shared server_settings field is overwritten with the FULL_WIP_REPORT entry, or
            // with null when settings has none.
            server_settings = Common.GetServerSettings(settings, upperReportName);
            if (server_settings != null)
            {
                Console.WriteLine("PHR WIP and AR Report \n");
                if (!string.IsNullOrEmpty(settings.GlobalSettings.server))
                {
                    Console.WriteLine(settings.GlobalSettings.server);
                }
                Common.LogEntry.Info("Running Fresh Data : Tracking of WIP and AR");
                Console.WriteLine("Running Fresh Data : Tracking of WIP and AR");
                if (!string.IsNullOrEmpty(server_settings.storeproc))
                {
                    Console.WriteLine(server_settings.storeproc);
                }

                // GetTableData receives the fixed key and the whole settings; a null result skips
                // the report and falls through to the end.
                var dataTable = GetData.GetTableData(emailBody, "FULL_WIP_REPORT", settings);

                if (dataTable != null)
                {
                    if (!string.IsNullOrEmpty(server_settings.templatefilename) &&
                        !string.IsNullOrEmpty(server_settings.outputdirectory) &&
                        !string.IsNullOrEmpty(server_settings.outputfilename))
                    {
                        emailBody.AppendLine("Tracking of WIP and AR:    ____");

                        // A nonzero result is logged and turned into 1; on 0 only the completion
                        // lines are written and the method returns 0.
                        int retval = CallReports.WIP_Report_BUHReport(dataTable, settings, "FULL_WIP_REPORT");

                        if (retval == 0)
                        {
                            Common.LogEntry.Info("Completed Executing All BUH  \n");
                            emailBody.AppendLine("Completed Executing All BUH and sent emails  ____");
                            Console.WriteLine("Completed Executing All BUH  \n");
                        }
                        else
                        {
                            Console.WriteLine("error in CallReports.WIP_Report_BUHReport");
                            Common.LogEntry.Error("CallReports.WIP_Report_BUHReport");
                            return 1;
                        }
                    }
                    else
                    {
                        // Each missing setting gets its own message before the single return 1.
                        if (string.IsNullOrEmpty(server_settings.templatefilename))
                        {
                            Console.WriteLine("templatefilename not specified in configuration file");
                            Common.LogEntry.Error("templatefilename not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputdirectory))
                        {
                            Console.WriteLine("outputdirectory not specified in configuration file");
                            Common.LogEntry.Error("outputdirectory not specified in configuration file");
                        }
                        if (string.IsNullOrEmpty(server_settings.outputfilename))
                        {
                            Console.WriteLine("outputfilename not specified in configuration file");
                            Common.LogEntry.Error("outputfilename not specified in configuration file");
                        }
                        return 1;
                    }
                }
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Entry point. Accepts "-H" alone, or "-N &lt;report&gt;" optionally followed by "-C
        /// &lt;settings file&gt;". Returns 1 on any argument error or unknown report. Otherwise it
        /// waits for the worker thread and returns the report's result.
        /// </summary>
        private static int Main(string[] args)
        {
            // Without arguments there is nothing to run, so usage is printed and 1 returned.
            if (args.Length == 0)
            {
                Common.LogEntry.Error("Invalid command line length (0)");
                PrintUsage();
                return 1;
            }
            else if (args.Length == 1)
            {
                // -H must be the only argument; any other single argument is refused as invalid.
                if (args[0] == "-H")
                {
                    PrintUsage();
                    return 1;
                }
                else
                {
                    Console.WriteLine(string.Format("Invalid argument found: {0}", args[0]));
                    Common.LogEntry.Error("Invalid argument");
                    PrintUsage();
                    return 1;
                }
            }
            else if (args.Length >= 2 && args.Length <= 4)
            {
                // Two to four arguments are read by position: 0 and 1 must be -N and the report
                // name, 2 and 3 must be -C and the settings file. For example -N EPR_HR -C s.xml
                // stores EPR_HR at i=1 and s.xml at i=3.
                for (int i = 0; i < args.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                        case 1:
                            // Cases 0 and 1 both check the flag at position 0, so it is tested
                            // twice; only i=1 stores the value that follows it.
                            if (args[0] == "-N")
                            {
                                if (args.Length >= 2)
                                {
                                    if (i == 1)
                                    {
                                        // An empty value, given as an empty quoted argument, is
                                        // refused with usage and 1.
                                        if (!string.IsNullOrEmpty(args[1]))
                                        {
                                            NameOfReport = args[1];
                                        }
                                        else
                                        {
                                            Console.WriteLine("Name of Report cannot be empty");
                                            Common.LogEntry.Error("Invalid argument");
                                            PrintUsage();
                                            return 1;
                                        }
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("Invalid number of arguments");
                                    Common.LogEntry.Error("Invalid number of arguments");
                                    PrintUsage();
                                    return 1;
                                }
                            }
                            else
                            {
                                Console.WriteLine(string.Format("Invalid argument found: {0}", args[0]));
                                Common.LogEntry.Error("Invalid argument");
                                PrintUsage();
                                return 1;
                            }
                            break;

                        case 2:
                        case 3:
                            // Any third argument must be -C. With exactly three arguments, -C has
                            // no value, so i=2 fails the length check with Invalid number of
                            // arguments; -N X -Z Y fails instead at i=2 with Invalid argument
                            // found: -Z.
                            if (args[2] == "-C")
                            {
                                if (args.Length >= 4)
                                {
                                    if (i == 3)
                                    {
                                        if (!string.IsNullOrEmpty(args[3]))
                                        {
                                            // Kept exactly as given; Init later joins it to
                                            // InputDirectory.
                                            SettingsFile = args[3];
                                        }
                                        else
                                        {
                                            Console.WriteLine("Name of configuration file cannot be empty");
                                            Common.LogEntry.Error("Invalid argument");
                                            PrintUsage();
                                            return 1;
                                        }
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("Invalid number of arguments");
                                    Common.LogEntry.Error("Invalid number of arguments");
                                    PrintUsage();
                                    return 1;
                                }
                            }
                            else
                            {
                                Console.WriteLine(string.Format("Invalid argument found: {0}", args[2]));
                                Common.LogEntry.Error("Invalid argument");
                                PrintUsage();
                                return 1;
                            }
                            break;

                        default:
                            Console.WriteLine("Invalid number of arguments");
                            Common.LogEntry.Error("Invalid number of arguments");
                            PrintUsage();
                            return 1;
                    }
                }
            }
            else
            {
                // Five or more arguments end here with usage and 1.
                Console.WriteLine("Invalid number of argumants");
                Common.LogEntry.Error("Invalid number of argumants");
                PrintUsage();
                return 1;
            }

            // Reached only after every argument passed its check, so NameOfReport is non-empty and
            // SettingsFile is set or still empty.
            Common.LogEntry.Info("Starting CyriTo Report Runner");

            Console.WriteLine("Starting CyriTo Report Runner");
            // RunReport returns as soon as the worker thread has started. The thread sets
            // Environment.ExitCode to the report's result, so Main waits for it before returning
            // that result.
            int retVal = RunReport(NameOfReport);
            // The null-conditional skips the wait when no thread was started, as happens for an
            // unknown report name.
            WorkerThread?.Join();

            // Example: an unknown name gives retVal 1, which is returned directly; a known name
            // gives retVal 0, so the worker's ExitCode, 0 or 1, is returned instead.
            return retVal != 0 ? retVal : Environment.ExitCode;
        }
    }
}
