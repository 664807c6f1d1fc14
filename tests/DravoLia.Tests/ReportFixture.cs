using System.Diagnostics;
using System.Net;
using System.Text;
using DravoLia.Models;
using DravoLia.Utility;
using MimeKit;
using netDumbster.smtp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DravoLia.Tests
{
    /// <summary>
    /// To joins the recipients with commas in message order, and Attachments holds their file
    /// names.
    /// </summary>
    public record Mail(string From, string To, string Subject, string[] Attachments);

    /// <summary>
    /// Starts the SQL Server stand-in on the example script and an SMTP receiver on port 25, and
    /// runs the built program in a folder of its own holding a copy of the example input.
    /// </summary>
    public class ReportFixture : IDisposable
    {
        public const int SqlPort = 14331;
        public static readonly string Root = FindRoot(AppContext.BaseDirectory);
        private static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/')).Parent.Name;
        private readonly Process sqlServer;
        private readonly SimpleSmtpServer smtp;

        public ReportFixture()
        {
            sqlServer = Start(Root, Path.Combine(Root, "stubs", "SqlServer", "bin", Configuration, "net10.0", "SqlServer.dll"),
                SqlPort.ToString(), Path.Combine(Root, "input", "example.sql"));
            sqlServer.StandardOutput.ReadLine();
            // Port 25 on loopback must be free for the receiver to bind.
            smtp = netDumbster.smtp.Configuration.Configure().WithAddress(IPAddress.Loopback).WithPort(25).Build();
        }

        private static string FindRoot(string directory)
        {
            // Walks up one folder at a time until one holds src/DravoLia.csproj. If none does, the
            // directory finally becomes null and Path.Combine throws.
            return File.Exists(Path.Combine(directory, "src", "DravoLia.csproj")) ? directory : FindRoot(Path.GetDirectoryName(directory.TrimEnd('/')));
        }

        private static Process Start(string directory, string dll, params string[] args)
        {
            // Runs the dll with dotnet from the given folder, so relative paths in the child
            // resolve there. The output streams are redirected for the caller to read.
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = directory, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(dll);
            args.ToList().ForEach(start.ArgumentList.Add);
            return Process.Start(start);
        }

        /// <summary>
        /// The example settings, pointed at the stand-in's test port.
        /// </summary>
        public Settings Settings()
        {
            var settings = (Settings)Common.CreateObject(File.ReadAllText(Path.Combine(Root, "input", "Settings.xml")), new Settings());
            // Only the text ,14330 is replaced, so a connection string naming any other port stays
            // as it is.
            settings.GlobalSettings.connectionFinanceTrackerString = settings.GlobalSettings.connectionFinanceTrackerString.Replace(",14330", "," + SqlPort);
            settings.GlobalSettings.connectionHealthManagementString = settings.GlobalSettings.connectionHealthManagementString.Replace(",14330", "," + SqlPort);
            return settings;
        }

        public (int Code, string Output, string Dir) Run(Settings settings, params string[] args)
        {
            // Each run gets a new temp folder with output and input subfolders, so file checks see
            // only that run's files.
            var dir = Directory.CreateTempSubdirectory("dravolia").FullName;
            Directory.CreateDirectory(Path.Combine(dir, "output"));
            var input = Directory.CreateDirectory(Path.Combine(dir, "input")).FullName;
            // The pattern takes files whose extension ends in x, such as .xlsx and .docx.
            foreach (var file in Directory.GetFiles(Path.Combine(Root, "input"), "*.*x"))
            {
                File.Copy(file, Path.Combine(input, Path.GetFileName(file)));
            }
            // Written from the given object after the copy, so test changes to the settings reach
            // the program.
            File.WriteAllText(Path.Combine(input, "Settings.xml"), Common.ConvertToXML(settings));
            // Clears the receiver so that Mails() afterwards shows only this run's mail.
            smtp.ClearReceivedEmail();
            var process = Start(dir, Path.Combine(Root, "src", "bin", Configuration, "net10.0", "DravoLia.dll"), args);
            // Standard error is read in the background while standard output is read to its end,
            // so neither pipe can fill and block the program. The two are joined with standard
            // output first.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output + error.Result, dir);
        }

        public Mail[] Mails()
        {
            // Each raw message is parsed with MimeKit to list its attachment file names.
            return smtp.ReceivedEmail.Select(m => new Mail(m.FromAddress.Address, string.Join(",", m.ToAddresses.Select(a => a.Address)), m.Subject,
                MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(m.Data))).Attachments.Select(a => ((MimePart)a).FileName).ToArray())).ToArray();
        }

        public void Dispose()
        {
            smtp.Stop();
            sqlServer.Kill();
        }
    }
}
