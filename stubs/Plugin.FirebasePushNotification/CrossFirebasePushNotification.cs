// Stand-in for Plugin.FirebasePushNotification: the phone's push service hands in notifications and tokens through ReceiveNotification and RefreshToken.
using System;
using System.Collections.Generic;
using System.IO;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : FirebasePushNotificationDataEventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier) : base(data)
        {
            Identifier = identifier;
        }

        public string Identifier { get; }
    }

    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager
    {
        readonly HashSet<string> topics = new HashSet<string>();

#pragma warning disable CS0067 // Opened, Action and Deleted come from the phone's notification tray, which the stand-in has not.
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationOpened;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;
#pragma warning restore CS0067

        // Resolved on every read, so a change of HOME means another phone with its own token.
        static string TokenPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), "push-token.txt");

        public string Token
        {
            get
            {
                if (!File.Exists(TokenPath))
                {
                    // Unlike the real plugin, whose token comes from Firebase, this makes up a
                    // random 32-hex-digit token and keeps it in push-token.txt.
                    SaveToken(Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(TokenPath);
            }
        }

        public IReadOnlyCollection<string> Topics => topics;

        public void Subscribe(string[] topicNames)
        {
            foreach (string topic in topicNames)
            {
                topics.Add(topic);
                Console.WriteLine($"Push: subscribed {topic}");
            }
        }

        public void Unsubscribe(string topic)
        {
            topics.Remove(topic);
            Console.WriteLine($"Push: unsubscribed {topic}");
        }

        /// <summary>
        /// Empty body here, so nothing is removed; the real plugin clears the app's notifications
        /// from the tray.
        /// </summary>
        public void ClearAllNotifications()
        {
        }

        public void ReceiveNotification(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
        }

        public void RefreshToken(string token)
        {
            SaveToken(token);
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        static void SaveToken(string token)
        {
            File.WriteAllText(TokenPath, token);
        }
    }
}
