/*
 * Holds the shared settings: the mail server, the sender, recipient and default addresses, and the
 * two database connection strings that GetData chooses between.
 */
namespace DravoLia.Models
{
    public class GlobalSettings
    {
        public string server { get; set; }
        public string FromEmail { get; set; }

        public string ToEmail { get; set; }

        public string DefaultEmail { get; set; }

        public string connectionFinanceTrackerString { get; set; }
        public string connectionHealthManagementString { get; set; }
    }
}
