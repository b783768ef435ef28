/*
 * Implements the Identity message service without sending anything; SendAsync returns an
 * already-completed task.
 */
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;

namespace SELMELIN.Data.Messaging
{
    public class SmsService : IIdentityMessageService
    {
        public Task SendAsync(IdentityMessage message)
        {
            return Task.FromResult(0);
        }
    }
}
