/*
 * Root configuration: an entry for each report plus the shared global settings.
 */
namespace DravoLia.Models
{
    public class Settings
    {
        public ServerSettings[] Servers { get; set; }
        public GlobalSettings GlobalSettings { get; set; }
    }
}
