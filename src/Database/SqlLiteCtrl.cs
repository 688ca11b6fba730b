/*
 * Wraps one SQLite connection to a file in the user's documents folder and maps each cache table
 * to and from the transport entities, mostly by rewriting rows with InsertOrReplace on their
 * primary key. Readers clear the caller's list or response and refill it, sorted by the row types'
 * CompareTo where a sort is applied. Most save methods catch exceptions themselves and return
 * nothing, so a caller cannot tell whether a write happened. The user table holds a single row
 * with ID 1.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLiteNetExtensions;
using Xamarin.Essentials;
using CoreTransmission.Entities.Responses;
using Xamarin.Forms;

namespace Telvitra.Database
{
    public class SqlLiteCtrl : IDisposable
    {
        private readonly SQLiteConnection dbConnection;
        private const string dbPath = "telvitra.db";

        public SqlLiteCtrl()
        {
            string pathToDatabase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), dbPath);
            // The second argument tells sqlite-net to store DateTime values as ticks.
            dbConnection = new SQLiteConnection(pathToDatabase, true);
            // CreateTable creates a missing table and adds columns for new properties; an error
            // here is only printed, and the constructor still completes.
            try
            {
                dbConnection.CreateTable<DBTransaction>();
                dbConnection.CreateTable<DBUser>();
                dbConnection.CreateTable<DBPromotion>();
                dbConnection.CreateTable<DBGiftCategory>();
                dbConnection.CreateTable<DBGift>();
                dbConnection.CreateTable<DBShop>();
                dbConnection.CreateTable<DBTablet>();
                dbConnection.CreateTable<DBPushNotification>();
                dbConnection.CreateTable<DBGiftRequest>();
                dbConnection.CreateTable<DBBuyLists>();
                dbConnection.CreateTable<DBBuyListItem>();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void DeleteAllDBTables(bool MaintainUserInfo = false)
        {
            // The user is read before the wipe because DeleteAll removes it.
            var olduser = GetUserInfo();

            dbConnection.DeleteAll<DBUser>();
            dbConnection.DeleteAll<DBTransaction>();
            dbConnection.DeleteAll<DBPromotion>();

            dbConnection.DeleteAll<DBGiftCategory>();
            dbConnection.DeleteAll<DBGift>();

            dbConnection.DeleteAll<DBShop>();
            dbConnection.DeleteAll<DBTablet>();

            dbConnection.DeleteAll<DBPushNotification>();

            dbConnection.DeleteAll<DBGiftRequest>();

            dbConnection.DeleteAll<DBBuyLists>();
            dbConnection.DeleteAll<DBBuyListItem>();

            dbConnection.CreateTable<DBUser>();
            // With no user stored there is nothing to keep.
            if (olduser == null)
                return;
            // Keeping the user restores the whole row; otherwise only the push ID survives, in a
            // fresh row with ID 1.
            if (MaintainUserInfo)
                SaveUserInfo(olduser);
            else
                UpdateGoogleUUID(olduser.GoogleUUID);
        }

        public void Dispose()
        {
            if (dbConnection != null)
            {
                dbConnection.Commit();
                dbConnection.Close();
            }
        }

        //***** Transazioni
        public void SaveTransactions(List<Transaction> transactions)
        {
            // Each row has its own try, so a failing transaction is skipped and the rest are still
            // saved; an existing ID is overwritten.
            foreach (var transaction in transactions)
            {
                try
                {
                    var dbTransaction = new DBTransaction(transaction);
                    dbConnection.InsertOrReplace(dbTransaction);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Refills list newest first and returns the highest transaction ID seen, e.g. 12 for IDs
        /// 5, 12 and 9. It returns 0 for a null list, an empty table or an error before any row;
        /// IDShop is not copied into the Transaction objects.
        /// </summary>
        public long GetTransactions(List<Transaction> list)
        {
            long maxIDTransaction = 0;
            if (list == null) return maxIDTransaction;

            try
            {
                List<DBTransaction> dbTransactions = dbConnection.Table<DBTransaction>().ToList();
                dbTransactions.Sort();

                list.Clear();
                foreach (var transaction in dbTransactions)
                {
                    if (transaction.ID > maxIDTransaction)
                        maxIDTransaction = transaction.ID;

                    list.Add(new Transaction()
                    {
                        ID = transaction.ID,
                        DateTime = transaction.DateTime,
                        Euro = transaction.Euro,
                        Note = transaction.Note,
                        Punti = transaction.Punti,
                        Shop = transaction.Shop,
                        Tipo = transaction.Tipo,
                        IDType = transaction.IDType
                    });
                }
            }
            catch (Exception)
            {
            }
            return maxIDTransaction;
        }

        public DBTransaction GetTransaction(long id)
        {
            // sqlite-net's Get throws when no row has this ID, and the exception reaches the
            // caller.
            return dbConnection.Get<DBTransaction>(id);
        }

        //***** Promozioni
        public void SavePromotions(List<Promotion> promotions)
        {
            foreach (var promotion in promotions)
            {
                try
                {
                    var dbPromotions = new DBPromotion(promotion);
                    dbConnection.InsertOrReplace(dbPromotions);
                }
                catch (Exception)
                {
                }
            }
        }

        public void GetPromotions(List<Promotion> list)
        {
            var table = dbConnection.Table<DBPromotion>();
            try
            {
                list.Clear();
                foreach (var dbPromotion in table)
                {
                    // Only these seven fields are restored; PromoURL, PromoImage and PromoImages
                    // stay unset, and rows come in storage order without sorting.
                    list.Add(new Promotion()
                    {
                        DateFrom = dbPromotion.DateFrom,
                        Descrizione = dbPromotion.Descrizione,
                        DateTo = dbPromotion.DateTo,
                        EuroSpesi = dbPromotion.EuroSpesi,
                        ID = dbPromotion.ID,
                        PuntiVinti = dbPromotion.PuntiVinti,
                        Tipo = dbPromotion.Tipo
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        //***** User info
        public DBUser GetUserInfo()
        {
            try
            {
                // The single user row has ID 1, see SaveUserInfo; a missing row makes Get throw,
                // and this then returns null.
                var user = dbConnection.Get<DBUser>(1);
                // An empty phone number is replaced with the email on the returned object only;
                // the stored row is unchanged.
                if (String.IsNullOrEmpty(user.Cellulare))
                    user.Cellulare = user.Email;
                return user;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SaveUserInfo(DBUser user)
        {
            // Overwrites the caller's ID, so every save replaces the same single row.
            user.ID = 1;
            try
            {
                dbConnection.InsertOrReplace(user);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates a new user row holding only the push ID when none is stored, otherwise updates
        /// just that field.
        /// </summary>
        public void UpdateGoogleUUID(string GoogleUUID)
        {
            var olduser = GetUserInfo();
            if (olduser == null)
                olduser = new DBUser() { ID = 1 };
            olduser.GoogleUUID = GoogleUUID;
            SaveUserInfo(olduser);
        }


        //***** informazioni shopping
        public void GetGiftsInfo(GiftListResponse giftListResponse)
        {
            // Categories come back by name and gifts by points through the row types' CompareTo;
            // with no try here, a database error reaches the caller after the lists are cleared.
            List<DBGiftCategory> dbgiftcategories;
            List<DBGift> dbgifts;

            giftListResponse.categories.Clear();
            dbgiftcategories = dbConnection.Table<DBGiftCategory>().ToList();

            dbgiftcategories.Sort();
            foreach (var dbitm in dbgiftcategories)
            {
                giftListResponse.categories.Add(dbitm.ToGiftCategory());
            }

            giftListResponse.list.Clear();
            dbgifts = dbConnection.Table<DBGift>().ToList();
            dbgifts.Sort();
            foreach (var dbitm in dbgifts)
            {
                giftListResponse.list.Add(dbitm.ToGift());
            }
        }

        public void SaveGiftsInfo(GiftListResponse giftListResponse)
        {
            try
            {
                // One try wraps both loops, so the first failing row stops every row after it,
                // including all gifts if a category fails.
                foreach (var giftcategory in giftListResponse.categories)
                {
                    dbConnection.InsertOrReplace(new DBGiftCategory(giftcategory));
                }
                foreach (var gift in giftListResponse.list)
                {
                    dbConnection.InsertOrReplace(new DBGift(gift));
                }
            }
            catch (Exception)
            {
            }
        }


        //***** informazioni shop
        public void GetCurrentShops(ShopResponse shopResponse)
        {
            List<DBShop> shops;
            List<DBTablet> tablets;

            shopResponse.List.Clear();

            shops = dbConnection.Table<DBShop>().ToList();
            tablets = dbConnection.Table<DBTablet>().ToList();

            shops.Sort();
            foreach (var shop in shops)
            {
                var shopInfo = shop.ToShopInfo();
                // Tablets are read once and matched to each shop by IDShop, so a tablet whose shop
                // row is absent is never returned.
                var shoptablets = tablets.FindAll(e => e.IDShop == shopInfo.ID);
                List<Tablet> tabletList = new List<Tablet>();
                foreach (var tablet in shoptablets)
                {
                    tabletList.Add(tablet.ToTablet());
                }
                shopInfo.Tablets = tabletList.ToArray();
                shopResponse.List.Add(shopInfo);
            }
        }

        public void SaveCurrentShops(ShopResponse shopResponse)
        {
            try
            {
                foreach (var shopinfo in shopResponse.List)
                {
                    dbConnection.InsertOrReplace(new DBShop(shopinfo));
                    // A null Tablets array throws; the single catch then skips this shop's tablets
                    // and every later shop.
                    foreach (var tablet in shopinfo.Tablets)
                    {
                        dbConnection.InsertOrReplace(new DBTablet(tablet, shopinfo.ID));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //***** Notifiche
        public void SaveNotification(DBPushNotification notification)
        {
            try
            {
                dbConnection.InsertOrReplace(notification);
                dbConnection.Commit();
            }
            catch (Exception)
            {
            }
        }

        public List<DBPushNotification> GetNotification()
        {
            // Returned in storage order, without sorting.
            return dbConnection.Table<DBPushNotification>().ToList();
        }

        public void DeleteNotification(DBPushNotification notification)
        {
            try
            {
                // Deletes by the object's primary key, so only its ID matters.
                dbConnection.Delete(notification);
            }
            catch (Exception)
            {
            }
        }



        public void GetGiftsRequest(List<GiftRequest> giftRequests)
        {
            giftRequests.Clear();
            var dbGiftsRequests = dbConnection.Table<DBGiftRequest>().ToList();

            // Sorted newest request first by DBGiftRequest.CompareTo.
            dbGiftsRequests.Sort();
            foreach (var dbitm in dbGiftsRequests)
            {
                giftRequests.Add(dbitm.ToGiftRequest());
            }
        }

        public void SaveGiftsRequest(List<GiftRequest> giftRequests)
        {
            try
            {
                foreach (var giftrequest in giftRequests)
                {
                    dbConnection.InsertOrReplace(new DBGiftRequest(giftrequest));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the shopping lists: list 0 is the general one, followed by one per shop ID above
        /// 0 found in the stored transactions. A later transaction overwrites the name for the same
        /// shop ID, and shops with an empty name are left out; e.g. transactions for shop 7 named
        /// 'A' then 'B' plus one for shop 0 give lists 0 and 7 'B'.
        /// </summary>
        public List<DBBuyLists> GetBuyLists()
        {
            List<DBBuyLists> list = new List<DBBuyLists>();
            list.Add(new DBBuyLists()
            {
                ID = 0,
                Name = "Generale",
                Description = "Lista Generale"
            });

            var transactions = dbConnection.Table<DBTransaction>().ToList();
            Dictionary<long, String> shopids = new Dictionary<long, string>();
            foreach (var item in transactions)
            {
                if (item.IDShop > 0)
                    shopids[item.IDShop] = item.Shop;
            }

            foreach (var shop in shopids)
            {
                if (!String.IsNullOrEmpty(shop.Value))
                {
                    list.Add(new DBBuyLists()
                    {
                        ID = shop.Key,
                        Description = shop.Value,
                        Name = "Negozio"
                    });
                }
            }

            return list;
        }

        public List<DBBuyListItem> GetBuyListItem(long IDList)
        {

            // The list ID is the shop ID, 0 for the general list.
            return dbConnection.Table<DBBuyListItem>().Where(x => x.IDShop == IDList).ToList();
        }

        public void SaveBuyListItem(long IDList, List<DBBuyListItem> list)
        {
           

            // Removes every stored item of this list before inserting the given ones, so items
            // missing from list are deleted; the method does not set IDShop, so each item must
            // already carry IDList.
            dbConnection.Query<DBBuyListItem>("delete from BuyListItem where IDShop = ?", $"{IDList}");

            foreach (var item in list)
            {
                dbConnection.InsertOrReplace(item);
            }


        }

    }
}
