/*
 * Checks app start-up on a simulated phone. A first start records the push token as the stored
 * user's GoogleUUID and shows login. A restart with a stored user opens the card page, and a start
 * with a new build number records that build and empties the cached transactions.
 * CachedLastOperation reads the cache through SqlLiteCtrl.
 */
using System.Collections.Generic;
using CoreTransmission.Entities.Responses;
using Plugin.FirebasePushNotification;
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Xunit;

namespace Telvitra.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void FirstStartStoresThePushTokenAndShowsLogin()
        {
            string screen = StartPhone();

            Assert.Contains("=== LoginPage", screen);
            Assert.Equal(CrossFirebasePushNotification.Current.Token, StoredUser().GoogleUUID);
        }

        [Fact]
        public void StoredUserOpensTheCardPageAndANewBuildClearsTheCache()
        {
            LogIn();
            phone.Quit();

            string screen = StartPhone(samePhone: true);
            Assert.Contains("=== SchedaPage: Scheda n. 10001", screen);
            Assert.Equal("10001", UpdateDataThread.Instance.ConnectionInfo.CardNumber);
            Do("tap btnDetails");
            Do("tap OPERAZIONI SCHEDA");
            // Opening the card operations fills the cache, so it reports 1025.
            Assert.Equal(1025, CachedLastOperation());
            phone.Quit();

            // The same phone with build "51" keeps the user logged in but clears the cache back to
            // 0.
            screen = StartPhone(samePhone: true, build: "51");
            Assert.Contains("=== SchedaPage: Scheda n. 10001", screen);
            Assert.Equal("51", StoredUser().AppBuildNumber);
            Assert.Equal(0, CachedLastOperation());
        }

        static long CachedLastOperation()
        {
            // GetTransactions gets an empty list, and only its returned number is used.
            using (var db = new SqlLiteCtrl())
                return db.GetTransactions(new List<Transaction>());
        }
    }
}
