// Stand-in for the phone's Xamarin.Essentials Launcher and Email: the phone prints what it would open or send.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"Launcher: opens {uri}");
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());

        public static Task<bool> TryOpenAsync(string uri)
        {
            // Any non-blank text counts as opened, unchecked; the real method first asks whether
            // some app can handle the URI.
            if (string.IsNullOrWhiteSpace(uri))
            {
                return Task.FromResult(false);
            }
            Console.WriteLine($"Launcher: opens {uri}");
            return Task.FromResult(true);
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"Email: to {string.Join(", ", message.To)}");
            Console.WriteLine($"Email: subject {message.Subject}");
            Console.WriteLine($"Email: body {message.Body}");
            return Task.CompletedTask;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
