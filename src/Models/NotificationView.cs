/*
 * Cell model for a stored push notification. It reads title, content and received time from a
 * clone of the record, and it parses the record's promo ID and code into OpenPromoID and
 * OpenPromoCode. SetView marks the record as opened and saves it through UpdateDataThread.
 * Notification must be set before the text and state getters are read, because they dereference
 * it.
 */
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Telvitra.ViewModels;

namespace Telvitra.Models
{
    public class NotificationView : IModelView
    {
        public DBPushNotification Notification { get; set; }

        public NotificationView()
        {
            GoToUpdatePage = false;
            CanClose = false;
        }

        public NotificationView(DBPushNotification dBPushNotification)
        {
            Notification = dBPushNotification.Clone() as DBPushNotification;
            GoToUpdatePage = false;
            CanClose = false;
            OpenPromoID = 0;
            OpenPromoCode = dBPushNotification.PromoCode;
            // An empty PromoID, or one that is not a valid long, leaves OpenPromoID at 0; for
            // example "125" gives 125 and "12a" gives 0.
            if (!string.IsNullOrEmpty(dBPushNotification.PromoID))
            {
                if (long.TryParse(dBPushNotification.PromoID, out long promoid))
                {
                    OpenPromoID = promoid;
                }
                else OpenPromoID = 0;
            }
        }

        /// <summary>
        /// Sets WasOpen on the held record and passes that record to
        /// UpdateDataThread.SaveNotification; it does nothing while Notification is null.
        /// </summary>
        public void SetView()
        {
            if (Notification != null)
            {
                Notification.WasOpen = true;
                UpdateDataThread.Instance.SaveNotification(Notification);
            }
        }

        public bool GoToUpdatePage { get; set; }

        public bool CanClose { get; set; }

        public long OpenPromoID { get; set; }

        public string OpenPromoCode { get; set; }

        /// <summary>
        /// Inverse of WasOpen, for bindings that need the unopened state.
        /// </summary>
        public bool NotOpen
        {
            get { return !Notification.WasOpen; }
        }

        public bool WasOpen
        {
            get { return Notification.WasOpen; }
        }

        public string Received
        {
            get
            {
                // Fixed day/month/year pattern with 24-hour time and seconds, independent of the
                // culture's default pattern.
                return Notification.ReceivedDate.ToString("dd/MM/yyyy HH:mm:ss");
            }
        }

        public string Title
        {
            get { return Notification.Title; }
        }

        public string FirstLine
        {
            get { return Notification.Content; }
        }

        public string SecondLine
        {
            // Same content as FirstLine, passed through HtmlDetector.FormatURL.
            get { return HtmlDetector.FormatURL(Notification.Content); }
        }

    }
}
