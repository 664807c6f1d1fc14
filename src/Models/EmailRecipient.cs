/*
 * Pairs a department key with the address string configured for it.
 */
namespace DravoLia.Models
{
    public class EmailRecipient
    {
        public string dept { get; set; }
        public string emailadresses { get; set; }
    }
}
