// Stand-in for Xamarin.Essentials.Email and EmailMessage: prints the email the device would compose.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            // Prints only the recipients and subject and ignores Body, unlike Xamarin.Essentials,
            // which opens the device's email composer.
            Console.Out.WriteLine("> email: " + string.Join(", ", message.To) + " | " + message.Subject);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }
}
