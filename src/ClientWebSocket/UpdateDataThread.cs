/*
 * Keeps in-memory lists of a user's transactions, promotions, gifts, gift categories, shops,
 * notifications and gift requests. The lists are backed by a local store through SqlLiteCtrl and
 * refreshed from a remote server through RemoteConnectionMngr. A lazily created single instance
 * reads the stored user once when it is built and turns it into the ConnectionInfo that each
 * remote call uses. Most Update methods first fill their list from the local store and, when
 * forced, replace it with the server's data and write that back. The public list properties hand
 * out the same list objects that later updates clear and refill, so callers see changes in place.
 */
using CoreTransmission.Entities;
using CoreTransmission.Entities.Responses;
using Telvitra.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvitra.ClientWebSocket
{
    public class UpdateDataThread : IUpdateDataThread
    {
        static UpdateDataThread instance;
        readonly List<Transaction> transactions;
        readonly List<Promotion> promotions;
        readonly List<Gift> gifts;
        readonly List<GiftCategory> giftCategories;
        readonly List<ShopInfo> shops;
        readonly List<DBPushNotification> notifications;
        readonly List<GiftRequest> giftRequests;
        /// <summary>
        /// Time of the last accepted Google ID update. The constructor sets it to now, so update
        /// calls made within the first SecondsToDelay seconds after construction are skipped.
        /// </summary>
        DateTime updateGoogleTime;
        /// <summary>
        /// Minimum gap, in seconds, between two Google ID updates sent to the server.
        /// </summary>
        const int SecondsToDelay = 5;
        readonly SqlLiteCtrl dbConnection;


        /// <summary>
        /// The instance is created on first access, and that first access reads the user from the
        /// database and builds the connection info.
        /// </summary>
        public static UpdateDataThread Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UpdateDataThread();
                }

                return instance;
            }
        }

        ConnectionInfo connectionInfo;

        UpdateDataThread()
        {
            transactions = new List<Transaction>();
            promotions = new List<Promotion>();
            gifts = new List<Gift>();
            giftCategories = new List<GiftCategory>();
            shops = new List<ShopInfo>();
            notifications = new List<DBPushNotification>();
            giftRequests = new List<GiftRequest>();

            dbConnection = new SqlLiteCtrl();
            updateGoogleTime = DateTime.Now;

            // Start reads fields of this user directly, so GetUserInfo must return a user here.
            DBUser user = dbConnection.GetUserInfo();
            Start(user);
        }

        public List<Transaction> Transactions => transactions;
        public List<Promotion> Promotions => promotions;

        public List<Gift> Gifts => gifts;

        public List<GiftCategory> GiftCategories => giftCategories;

        public List<ShopInfo> Shops => shops;

        /// <summary>
        /// Unlike the other properties, this one reloads from the database on every read and
        /// refills the shared notifications list.
        /// </summary>
        public List<DBPushNotification> Notifications => LoadNotifications();
        public List<GiftRequest> GiftRequests => giftRequests;

        public async Task UpdateGoogleID()
        {
            DateTime currentDate = DateTime.Now;
            // Throttle example: if the last update was at 10:00:00, a call at 10:00:03 gives 3 < 5
            // and returns without contacting the server, while a call at 10:00:05 goes ahead.
            if ((currentDate - updateGoogleTime).TotalSeconds < SecondsToDelay)
                return;

            // The timestamp is moved before the remote call, so a call that fails still starts a
            // new five-second wait.
            updateGoogleTime = currentDate;
            using (RemoteConnectionMngr connection = new RemoteConnectionMngr(connectionInfo))
            {
                await connection.UpdateGoogleIDAsync();
            }
        }

        /// <summary>
        /// Uses the same throttle as UpdateGoogleID but reports the outcome: "Too fast" when
        /// throttled, otherwise the server reply as JSON. It throws when there is no connection
        /// info or no reply. The throttle is checked only after the connection object has been
        /// created.
        /// </summary>
        public async Task<string> UpdateGoogleIDStringRet()
        {
            if (connectionInfo == null)
                throw new Exception("ConnectionInfo is null");

            using (RemoteConnectionMngr connection = new RemoteConnectionMngr(connectionInfo))
            {
                if (connection == null)
                    throw new Exception("Connection null");

                DateTime currentDate = DateTime.Now;
                if ((currentDate - updateGoogleTime).TotalSeconds < SecondsToDelay)
                    return "Too fast";

                updateGoogleTime = currentDate;
                MessageObject result = await connection.UpdateGoogleIDAsync();

                if (result == null)
                    throw new Exception("result null");
                return result.ToJsonString();
            }
        }
        /// <summary>
        /// Asks the server for transactions from IDStart on. Only a non-empty reply is saved. After
        /// saving, the list is reloaded from the store, so it holds the stored transactions as a
        /// whole and not just the new ones.
        /// </summary>
        private async Task UpdateTransactions(long IDStart)
        {
            using (RemoteConnectionMngr connection = new RemoteConnectionMngr(connectionInfo))
            {
                TransactionResponse response = await connection.GetTransactionsAsync(IDStart);

                if (response != null)
                {

                    if (response != null && response.list.Count > 0)
                    {
                        dbConnection.SaveTransactions(response.list);
                        transactions.Clear();
                        dbConnection.GetTransactions(transactions);
                    }
                }
            }
        }
        public async Task UpdatePromotions(bool force)
        {
            // The list is first filled from the store, so a call without force returns only local
            // data.
            dbConnection.GetPromotions(promotions);
            if (force)
            {
                using (RemoteConnectionMngr connection = new RemoteConnectionMngr(connectionInfo))
                {

                    PromotionResponse response = await connection.GetPromotions();
                    if (response != null)
                    {
                        // The server list replaces the local one. Each item is cloned before the
                        // list is saved back to the store.
                        promotions.Clear();
                        foreach (Promotion item in response.list)
                        {
                            promotions.Add(item.Clone() as Promotion);
                        }
                        dbConnection.SavePromotions(promotions);
                    }
                }
            }
        }

        /// <summary>
        /// GetTransactions fills the list and returns the last stored ID, which becomes the
        /// starting point of the server request.
        /// </summary>
        public async Task UpdateTransactions()
        {
            long lastId = dbConnection.GetTransactions(transactions);
            await UpdateTransactions(lastId);
        }

        public async Task UpdateCurrentGifts(bool force)
        {
            // An empty response object serves as the container that GetGiftsInfo fills with gifts
            // and categories from the store.
            GiftListResponse response = new GiftListResponse();
            dbConnection.GetGiftsInfo(response);
            gifts.Clear();
            gifts.AddRange(response.list);
            giftCategories.Clear();
            giftCategories.AddRange(response.categories);
            if (force)
            {
                using (RemoteConnectionMngr connection = new RemoteConnectionMngr(connectionInfo))
                {

                    GiftListResponse responseServer = await connection.GetAvailableGifts();
                    if (responseServer != null)
                    {
                        gifts.Clear();
                        gifts.AddRange(responseServer.list);
                        giftCategories.Clear();
                        giftCategories.AddRange(responseServer.categories);
                        // The whole server reply is stored, so gifts and categories are saved
                        // together.
                        dbConnection.SaveGiftsInfo(responseServer);
                    }
                }
            }
        }

        public async Task UpdateCurrentShops(bool force)
        {
            ShopResponse response = new ShopResponse();
            // The local shops are shown first. A forced call then replaces them with the server's
            // list when the server answers.
            dbConnection.GetCurrentShops(response);
            shops.Clear();
            shops.AddRange(response.List);
            if (force)
            {
                using (RemoteConnectionMngr connection = new RemoteConnectionMngr(connectionInfo))
                {

                    ShopResponse responseServer = await connection.GetCurrentShops();
                    if (responseServer != null)
                    {
                        shops.Clear();
                        shops.AddRange(responseServer.List);
                        dbConnection.SaveCurrentShops(responseServer);
                    }
                }
            }
        }

        /// <summary>
        /// Clears and refills the shared list, so any reference returned earlier changes as well.
        /// </summary>
        public List<DBPushNotification> LoadNotifications()
        {
            notifications.Clear();
            notifications.AddRange(dbConnection.GetNotification());
            return notifications;
        }
        public void SaveNotification(DBPushNotification pushNotification)
        {
            dbConnection.SaveNotification(pushNotification);
        }

        public void DeleteNotification(DBPushNotification pushNotification)
        {
            dbConnection.DeleteNotification(pushNotification);
        }


        public async Task UpdateGiftRequests(bool force)
        {
            // Stored requests are loaded first. With force, the server's requests are cloned into
            // the list and saved.
            dbConnection.GetGiftsRequest(giftRequests);
            if (force)
            {
                using (RemoteConnectionMngr connection = new RemoteConnectionMngr(connectionInfo))
                {

                    GiftRequestsResponse response = await connection.GetGiftsRequest();
                    if (response != null)
                    {
                        giftRequests.Clear();
                        foreach (GiftRequest item in response.list)
                        {
                            giftRequests.Add(item.Clone() as GiftRequest);
                        }
                        dbConnection.SaveGiftsRequest(giftRequests);
                    }
                }
            }
        }

        public async Task<PromotionalCodeResponse> SendPromoCode(string code)
        {
            using (RemoteConnectionMngr connection = new RemoteConnectionMngr(connectionInfo))
            {

                PromotionalCodeResponse response = await connection.SendPromoCode(code);
                if (response != null)
                    return response;
            }
            // A null server reply becomes a failed response with a fixed message, so callers
            // always get an object back.
            return new PromotionalCodeResponse() { Result = false, Message = "Errore di comunicazione con il server" };
        }

        /// <summary>
        /// These methods contain no await, so the database read runs synchronously on the calling
        /// thread before the task is returned.
        /// </summary>
        public async Task<List<DBBuyLists>> GetBuyLists()
        {
            return dbConnection.GetBuyLists();
        }
        public async Task<List<DBBuyListItem>> GetBuyListItem(long ID)
        {
            return dbConnection.GetBuyListItem(ID);
        }

        public void SaveBuyListItem(long IDList, List<DBBuyListItem> items)
        {
            dbConnection.SaveBuyListItem(IDList, items);
        }
        /// <summary>
        /// Builds the connection info used by every later remote call. When Cellulare is null or
        /// empty, the email is sent as the phone number. Calling this again replaces the info for
        /// all later calls.
        /// </summary>
        public void Start(DBUser user)
        {
            string phone = user.Cellulare;
            if (string.IsNullOrEmpty(user.Cellulare))
            {
                phone = user.Email;
            }
            connectionInfo = new ConnectionInfo() { CardNumber = user.SchedaNumber, PhoneNumber = phone, GoogleUUID = user.GoogleUUID };
        }

        public ConnectionInfo ConnectionInfo => connectionInfo;
    }
}
