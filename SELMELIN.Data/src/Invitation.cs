/*
 * Holds invitation recipients, copied recipients and message text, all as plain strings.
 */
namespace SELMELIN.Data
{
    public class Invitation
    {
        public string receivers { get; set; }
        public string ccreceivers { get; set; }
        public string message{get; set;}
    }
}
