using System;
using System.Linq;
using CoreTransmission.Entities.Responses;
using Plugin.FirebasePushNotification;
using Telvitra.Database;
using Telvitra.Models;
using Xamarin.Forms;
using Xunit;

namespace Telvitra.Tests
{
    // Jobs 6, 7, 8 and 10: the card page, its details, the operations and the promo codes.
    public class CardTests : AppTest
    {
        [Fact]
        public void CardPageShowsTheCardAndRefreshesThreeTimesAtMost()
        {
            string screen = LogIn();
            // LogIn returns the card page, so the QR string, points and last update come from the
            // login itself, with no refresh.
            Assert.Contains("QR TLV-10001-583920", screen);
            Assert.Contains("TotPunti: 510.00", screen);
            Assert.Contains("LastUpdate: " + new DateTime(2026, 2, 7, 14, 15, 0), screen);

            var card = ServerData.FindCard("10001");
            card.Points = 600;
            Assert.Contains("TotPunti: 600.00", Do("tap Refresh"));
            card.Points = 700;
            Assert.Contains("TotPunti: 700.00", Do("tap Refresh"));
            card.Points = 800;
            // The third refresh is refused: 800 never shows, 700 stays and the Refresh button
            // turns disabled.
            screen = Do("tap Refresh");
            Assert.Contains("TotPunti: 700.00", screen);
            Assert.Contains("Refresh: [refresh] (disabled)", screen);

            Assert.Contains("=== InfoPage", Do("tap btnDetails"));
        }

        [Fact]
        public void CardPageOpensUnreadNotificationsAndLogsOutACardNoLongerAccepted()
        {
            LogIn();
            using (var db = new SqlLiteCtrl())
            {
                db.SaveNotification(new DBPushNotification { ID = 7, Title = "Primo", Content = "Prima notifica" });
                db.SaveNotification(new DBPushNotification { ID = 8, Title = "Secondo", Content = "Seconda notifica", WasOpen = true });
                db.SaveNotification(new DBPushNotification { ID = 9, Title = "Terzo", Content = "Terza notifica" });
            }
            Do("tap btnDetails");
            // Returning to the card page opens unread notifications highest ID first, 9 and then 7
            // after OK; 8 is skipped because WasOpen is set.
            Assert.Contains("Label: Terza notifica", Do("back"));
            Assert.Contains("Label: Prima notifica", Do("tap buttonOK"));
            Assert.Contains("=== SchedaPage", Do("tap buttonOK"));

            // The contact check runs when the card page shows again, so the changed phone is only
            // caught after back.
            ServerData.FindCard("10001").Phone = "3330000000";
            Do("tap btnDetails");
            Assert.Contains("La scheda non risulta più associata a questo contatto", Do("back"));
            Assert.Contains("=== LoginPage", Do("answer yes"));
            Assert.Null(StoredUser().SchedaNumber);
        }

        [Fact]
        public void InfoPageShowsTheUserAndLogsOutAfterAsking()
        {
            LogIn();
            string screen = Do("tap btnDetails");
            Assert.Contains("CardNumber: Scheda n. 10001", screen);
            Assert.Contains("Cognome: Mario", screen);
            Assert.Contains("Anno: 1980", screen);
            Assert.Contains("Comune: Milano", screen);
            Assert.Contains("=== BuyListMainPage", Do("tap LISTE DELLA SPESA"));
            Do("back");

            // Exit asks first. No stays on the info page; yes logs out, drops the Fid-10001 push
            // topic, clears the card number and leaves no stored operations.
            Do("tap Exit");
            Assert.Contains("=== InfoPage", Do("answer no"));
            Do("tap Exit");
            Assert.Contains("=== LoginPage", Do("answer yes"));
            Assert.DoesNotContain("Fid-10001", CrossFirebasePushNotification.Current.Topics);
            Assert.Null(StoredUser().SchedaNumber);
            using (var db = new SqlLiteCtrl())
                Assert.Equal(0, db.GetTransactions(new System.Collections.Generic.List<Transaction>()));
        }

        [Fact]
        public void OperationsPageByTwentyWithColoursAndCountNewOnes()
        {
            LogIn();
            Do("tap btnDetails");
            // The header counts all 25 operations while the list loads a first page of 20.
            string screen = Do("tap OPERAZIONI SCHEDA");
            Assert.Contains("=== ItemsPage: 25 Operazioni", screen);
            Assert.Contains("ItemsListView: 20 items", screen);
            var rows = ((IElementController)phone.VisiblePage.FindByName("ItemsListView")).LogicalChildren.OfType<VisualElement>();
            // The first and the third row take different colours, read from the row elements
            // themselves.
            Assert.Equal(Color.CadetBlue, rows.First().BackgroundColor);
            Assert.Equal(Color.FromHex("#b5c906"), rows.ElementAt(2).BackgroundColor);

            // Scrolling to the end loads the last 5; a second scroll finds nothing more.
            Assert.Contains("ItemsListView: 25 items", Do("scroll ItemsListView"));
            Assert.Contains("ItemsListView: 25 items", Do("scroll ItemsListView"));

            // A pull from the top picks up the new server operation. The header first counts the
            // one new operation and the list restarts at 20; the next pull shows the total, 26.
            ServerData.FindCard("10001").Operations.Add(new Transaction { ID = 1026, DateTime = DateTime.Now, Punti = 5, Tipo = "Nuovo acquisto" });
            screen = Do("scroll ItemsListView up");
            Assert.Contains("=== ItemsPage: Nuove Operazioni: 1", screen);
            Assert.Contains("ItemsListView: 20 items", screen);
            Assert.Contains("Nuovo acquisto", screen);
            Assert.Contains("=== ItemsPage: 26 Operazioni", Do("scroll ItemsListView up"));
        }

        [Fact]
        public void PromoCodeGetsDashesAndPointsAndTheButtonHidesAfterFourFailures()
        {
            LogIn();
            Do("menu 4");
            // Input is turned upper case and a dash follows each block of five characters, so
            // "2026a" becomes "2026A-".
            Assert.Contains("CodicePromozionale: \"PROM\"", Do("type CodicePromozionale prom"));
            Assert.Contains("CodicePromozionale: \"PROMO-\"", Do("type CodicePromozionale promo"));
            Assert.Contains("CodicePromozionale: \"PROMO-2026A-\"", Do("type CodicePromozionale PROMO-2026a"));
            Do("type CodicePromozionale PROMO-2026A-BONUS-00050");
            string screen = Do("tap ButtonSend");
            // The accepted code adds 50 points, giving the 560 checked on the card page at the
            // end.
            Assert.Contains("ALERT: Codice accettato\nCodice accettato: hai ricevuto 50 punti", screen);
            Do("answer yes");

            Do("type CodicePromozionale PROMO-2026A-BONUS-00050");
            // Four more sends follow: the used code and the empty field, both refused, then
            // AAAAA-BBBBB twice. The button is still there after them, and the next tap shows the
            // too-many-attempts error and hides it.
            Assert.Contains("Error: Codice già utilizzato", Do("tap ButtonSend"));
            Do("type CodicePromozionale ");
            Assert.Contains("Error: Codice non valido", Do("tap ButtonSend"));
            Do("type CodicePromozionale AAAAA-BBBBB");
            Do("tap ButtonSend");
            Assert.Contains("ButtonSend", Do("tap ButtonSend"));
            screen = Do("tap ButtonSend");
            Assert.Contains("Error: Hai effettuato troppi tentativi", screen);
            Assert.DoesNotContain("ButtonSend", screen);

            Assert.Contains("TotPunti: 560.00", Do("menu 0"));
            // Opening the page again from the menu brings the button back.
            Assert.Contains("ButtonSend", Do("menu 4"));
        }
    }
}
