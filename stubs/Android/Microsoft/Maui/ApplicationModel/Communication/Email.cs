// Stand-in for MAUI Essentials' Email: composing a mail shows an "[email]" line on the stand-in device.
using System.Collections.Generic;
using System.Threading.Tasks;
using StandIn;

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new();
    }

    public interface IEmail
    {
        Task ComposeAsync(EmailMessage message);
    }

    public static class Email
    {
        public static IEmail Default { get; } = new Composer();

        private sealed class Composer : IEmail
        {
            public Task ComposeAsync(EmailMessage message)
            {
                // The body is left out of the shown line; only the recipients and the subject
                // appear.
                Screen.AddLine("email", $"to {string.Join(", ", message?.To ?? new List<string>())}: {message?.Subject}");
                return Task.CompletedTask;
            }
        }
    }
}
