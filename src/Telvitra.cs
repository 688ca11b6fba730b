/*
 * Keeps the latest push notification in one static slot and keeps the device's Firebase token in
 * sync with the local SQLite user record and the server. UpdateToken lets an attempt through at
 * most once per five minutes. Each sync stores the token locally. When the user record has a
 * SchedaNumber, it also sends the token remotely and subscribes to the broadcast topic and the
 * per-card topic. IsTokenUpdated runs the same sync without the throttle and reports whether the
 * token differs from the stored one.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.FirebasePushNotification;
using System.Collections;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace Telvitra
{
    public class ArrivedNotification
    {
        public enum ActionType
        {
            Received,
            Open,
            Action
        }
        public IDictionary<string, object> Message { get; set; }
        /// <summary>
        /// Tells whether the notification was received, opened, or acted on.
        /// </summary>
        public ArrivedNotification.ActionType Action { get; set; }
    }

    public class FirebaseMngr
    {
        const string Header = "Fid-";
        /// <summary>
        /// MinValue makes the first call always pass the five-minute check.
        /// </summary>
        private static DateTime LastUpdate = DateTime.MinValue;

        /// <summary>
        /// Setting replaces any earlier notification, and Clear resets the slot to null.
        /// </summary>
        static ArrivedNotification _notification = null;
        public static void SetArrivedNotification(ArrivedNotification notification)
        {
            _notification = notification;
        }

        public static ArrivedNotification GetArrivedNotification()
        {
            return _notification;
        }
        public static void ClearArrivedNotification()
        {
            _notification = null;
        }

        public static async Task<string> UpdateToken()
        {
            string retString = "too fast";
            DateTime Now = DateTime.Now;
            // Example: with the last attempt at 10:00, a call at 10:04 gives 4 minutes and returns
            // "too fast" without moving LastUpdate; a call at exactly 10:05 is also refused; a
            // call at 10:06 goes ahead.
            if( (Now - LastUpdate).TotalMinutes > 5)
            {
                retString = await UpdateTokenWithErrorString(CrossFirebasePushNotification.Current.Token);
                // Set whenever the sync returns, even with "Token null" or "Card null", so a
                // failed attempt still starts a new five-minute wait.
                LastUpdate = Now;
            }            
            return retString;
        }

        private static async Task<string> UpdateTokenWithErrorString(string Token)
        {
            string retString = "db issue";
            if (string.IsNullOrEmpty(Token))
            {
                // An empty token returns before the database is opened.
                return "Token null";
            }
            using (Database.SqlLiteCtrl db = new Database.SqlLiteCtrl())
            {
                // The token is stored locally even when no card number exists.
                db.UpdateGoogleUUID(Token);
                if (!string.IsNullOrEmpty(db.GetUserInfo().SchedaNumber))
                {
                    retString = "updating remotely";
                    try
                    {
                        retString = await ClientWebSocket.UpdateDataThread.Instance.UpdateGoogleIDStringRet();
                    }
                    catch (Exception e)
                    {
                        // A remote failure becomes a status string, and the subscription below
                        // still runs.
                        retString = "Throw " + e.Message;
                    }
                    Subscribe(db.GetUserInfo().SchedaNumber);
                }
                else
                {
                    retString = "Card null";
                }
            }
            return retString;
        }
        public static bool IsTokenUpdated(string Token = "")
        {
            bool refreshed = false;
            if (string.IsNullOrEmpty(Token))
            {
                // An empty argument falls back to the current Firebase token.
                Token = CrossFirebasePushNotification.Current.Token;
            }

            using (Database.SqlLiteCtrl db = new Database.SqlLiteCtrl())
            {
                try
                {
                    string registratedToken = db.GetUserInfo().GoogleUUID;
                    if (string.IsNullOrEmpty(registratedToken))
                    {
                        //The device is not registered anywhere
                        refreshed = true;
                    }
                    else if (!registratedToken.Equals(Token))
                    {
                        //The device has changed token.
                        refreshed = true;
                    }
                }
                catch (Exception ) { }
                // The token is written locally, and sent remotely when a card exists, on every
                // call, even when it is unchanged; a failure while reading the stored token leaves
                // refreshed false.
                db.UpdateGoogleUUID(Token);
                if (!string.IsNullOrEmpty(db.GetUserInfo().SchedaNumber))
                {
                    ClientWebSocket.UpdateDataThread.Instance.UpdateGoogleID();
                    Subscribe(db.GetUserInfo().SchedaNumber);
                }
                return refreshed;
            }
        }
        public static void Subscribe(string CardNumber)
        {
            // Card 1234 gives the topics "Fid-ALL" and "Fid-1234".
            string[] topics = { "Fid-ALL", Header + CardNumber };
            CrossFirebasePushNotification.Current.Subscribe(topics);
        }
        public static void Unsubscribe(string CardNumber)
        {
            // Removes only the per-card topic, so the device stays on "Fid-ALL".
            CrossFirebasePushNotification.Current.Unsubscribe(Header + CardNumber);
        }
        public static void ClearNotifications()
        {
            CrossFirebasePushNotification.Current.ClearAllNotifications();
        }
    }


}
