// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity, not served): the message a user manager hands to its
// e-mail or SMS service.
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public class IdentityMessage
    {
        public string Destination { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }
    }

    public interface IIdentityMessageService
    {
        Task SendAsync(IdentityMessage message);
    }
}
