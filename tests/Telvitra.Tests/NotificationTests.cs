/*
 * Sends push messages to a logged-in phone and checks what the app stores in SQLite, what it
 * shows, and what the notification list does. Stored reads every saved notification ordered by ID,
 * so tests can index it.
 */
using System;
using System.Globalization;
using System.Linq;
using Telvitra.Database;
using Xunit;

namespace Telvitra.Tests
{
    public class NotificationTests : AppTest
    {
        static DBPushNotification[] Stored()
        {
            using (var db = new SqlLiteCtrl())
                return db.GetNotification().OrderBy(n => n.ID).ToArray();
        }

        [Fact]
        public void PushIsSavedShownAndUpdatesThePoints()
        {
            LogIn();
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            // The Italian culture writes decimals with a comma, yet the stored 1250.5 shows
            // tot_points is still read with a point; the old default is put back in finally.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("it-IT");
            string screen;
            try
            {
                screen = Do("push title=Punti body=\"Hai nuovi punti\" last_id=abc tot_points=1250.5 last_update=638000000000000000");
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = culture;
            }
            Assert.Contains("=== NotificationPage: Notifica", screen);
            Assert.Contains("Label: Hai nuovi punti", screen);
            Assert.Equal(1250.5, StoredUser().TotPoint);
            // last_update is taken as ticks, and a non-numeric last_id still stores the
            // notification as ID 1.
            Assert.Equal(new DateTime(638000000000000000), StoredUser().LastUpdate);
            Assert.Equal(1, Stored().Single().ID);

            Do("push title=Altro body=\"Senza id\"");
            // A push with no last_id overwrites ID 1 rather than adding a row; a numeric last_id
            // keeps its own ID, 42.
            Assert.Equal("Senza id", Stored().Single(n => n.ID == 1).Content);
            Assert.Single(Stored());
            Do("push title=Numero body=\"Con id\" last_id=42");
            Assert.Equal(new long[] { 1, 42 }, Stored().Select(n => n.ID));

            // OK goes back to the main page, whose card page opens the one left unread.
            screen = Do("tap OK");
            Assert.Contains("menu: 0 LA MIA SCHEDA", screen);
            Assert.Contains("Label: Senza id", screen);
        }

        [Fact]
        public void ListShowsReadAndUnreadOpensPromotionAndCodeAndDeletes()
        {
            LogIn();
            Do("push title=Promo body=\"Scopri la promozione\" last_id=8 promo_id=1");
            Do("push title=Codice body=\"Un codice per te\" last_id=9 promo_code=PROMO-2026A-BONUS-00050");
            Do("tap OK");
            string list = Do("menu 3");
            Assert.Contains("Image: notify\n    Label: ", list);
            // Only one of the two notifications shows the unread marker, and ID 8 is still stored
            // as not open.
            Assert.Equal(1, list.Split("Image: notify").Length - 1);
            Assert.False(Stored()[0].WasOpen);

            Assert.Contains("[Apri promozione]", Do("select ItemsListView 0"));
            Assert.Contains("Spendi 50 euro e ricevi 100 punti", Do("tap buttonPromoID"));
            Do("back");
            Assert.DoesNotContain("Image: notify", Do("back"));
            // Going back from the promotion and the notification marks ID 8 open and removes its
            // marker.
            Assert.True(Stored()[0].WasOpen);

            Do("select ItemsListView 1");
            string codes = Do("tap buttonPromoID");
            Assert.Contains("=== CodiciPage", codes);
            Assert.Contains("CodicePromozionale: \"PROMO-2026A-BONUS-00050\"", codes);
            Do("back");
            // Cancella deletes the notification open at the time, ID 9, leaving only 8 in the list
            // and the store.
            Assert.Contains("ItemsListView: 1 items", Do("tap Cancella"));
            Assert.Equal(8, Stored().Single().ID);
        }
    }
}
