/*
 * Describes one configured report: its name, query text, Excel template, output file and folder,
 * mail subject, per-department recipient lists and testing value.
 */
namespace DravoLia.Models
{
    public class ServerSettings
    {
        public string reportname { get; set; }
        public string storeproc { get; set; }
        public string templatefilename { get; set; }

        public string outputfilename { get; set; }

        public string outputdirectory { get; set; }

        public string EmailSubject { get; set; }

        public EmailRecipient[] emaillist { get; set; }

        public string testing { get; set; }
    }
}
