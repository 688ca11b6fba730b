/*
 * Caches notifications as NotificationView items built from UpdateDataThread.Notifications. The
 * cache is filled at construction and rebuilt from that collection on a forced refresh, with no
 * update call first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Models;

namespace Telvitra.Services
{
    public class NotificationDataStore : IDataStore<NotificationView>
    {
        List<NotificationView> notifications;

        public NotificationDataStore()
        {
            notifications = new List<NotificationView>();
            LoadNotification();
        }

        private void LoadNotification()
        {
            notifications.Clear();
            foreach (var notification in UpdateDataThread.Instance.Notifications)
            {
                // Uses the cloning constructor, which also parses each record's promo ID.
                notifications.Add(new NotificationView(notification));
            }
        }

        public async Task<NotificationView> GetItemAsync(long id)
        {
            // Returns null when no cached notification has that ID.
            return await Task.FromResult(notifications.FirstOrDefault(s => s.Notification.ID == id));
        }

        public async Task<IEnumerable<NotificationView>> GetItemsAsync(bool forceRefresh = false)
        {
            if (forceRefresh)
            {
                LoadNotification();
            }
            return await Task.FromResult(notifications);
        }
    }
}
