/*
 * Runs the side menu and the pages it leads to: shopping lists, the about page and its links, page
 * reuse, a card blocked on the server and a new push token. Printed.By captures console output,
 * where the phone prints links it opens and e-mails it composes, and puts the old writer back even
 * if the action throws. OldAppTests starts the server with protocol 51 to reach the update notice.
 */
using System;
using System.IO;
using System.Threading;
using Telvitra.Models;
using Xunit;

namespace Telvitra.Tests
{
    // What the phone prints (links opened, e-mails) while a command runs.
    static class Printed
    {
        /// <summary>
        /// The action's return value is dropped; only what it wrote to the console comes back.
        /// </summary>
        public static string By(Func<string> action)
        {
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }
    }

    public class MainMenuTests : AppTest
    {
        [Fact]
        public void BuyListsAreEditedAndSavedOnLeaving()
        {
            LogIn();
            Do("tap btnDetails");
            string lists = Do("tap LISTE DELLA SPESA");
            Assert.Contains("BuyList: 5 items", lists);
            Assert.Contains("[Lista Generale]", lists);
            Assert.Contains("[Telvitra Roma Prati]", lists);
            // An empty list shows one row to type in; typing latte makes 2, so a new empty row
            // follows the filled one.
            Assert.Contains("BuyList: 1 items", Do("tap Lista Generale"));
            Assert.Contains("BuyList: 2 items", Do("type Editor latte"));
            Do("type Editor #1 pane");
            Do("type Editor #2 uova");
            // The delete button on row #1 drops pane, and leaving with back saves the list, as the
            // reopened list shows.
            Assert.DoesNotContain("pane", Do("tap ImageButton #1"));
            Do("back");
            string list = Do("tap Lista Generale");
            Assert.Contains("Editor: \"latte\"", list);
            Assert.Contains("Editor: \"uova\"", list);
            Assert.DoesNotContain("pane", list);

            // DeleteAll asks first: no keeps the entries, yes empties the list, and the empty list
            // survives leaving and reopening.
            Do("tap DeleteAll");
            Assert.Contains("uova", Do("answer no"));
            Do("tap DeleteAll");
            Do("answer yes");
            Do("back");
            list = Do("tap Lista Generale");
            Assert.Contains("BuyList: 1 items", list);
            Assert.DoesNotContain("latte", list);
        }

        [Fact]
        public void AboutShowsVersionAndOpensItsLinks()
        {
            LogIn();
            string about = Do("menu 5");
            Assert.Contains("Label: Telvitra Cloud 1.0 (Android)", about);
            Assert.Contains("Label: Numero build: 50", about);
            // The five screens are joined only to run the taps in order inside one capture; the
            // checks read the console text.
            string printed = Printed.By(() => Do("tap Trovaci su Facebook") + Do("tap Trovaci su Instagram") + Do("tap Chiama il centralino (*)")
                + Do("tap Invia email") + Do("tap Visita il sito Telvitra"));
            Assert.Contains("opens https://it-it.facebook.com/loyaltyappcard/", printed);
            Assert.Contains("opens https://www.instagram.com/loyaltyapp", printed);
            Assert.Contains("opens tel:0123456789", printed);
            Assert.Contains("Email: subject Richiesta informazioni scheda 10001", printed);
            Assert.Contains("opens https://www.loyaltyapp.example/", printed);
        }

        [Fact]
        public void MenuOpensEachPageAndShopsAnew()
        {
            LogIn();
            Assert.Contains("=== CodiciPage", Do("menu 4"));
            Assert.Contains("=== NotificationListPage", Do("menu 3"));
            Assert.Contains("=== AboutPage", Do("menu 5"));
            // Choosing the page already shown keeps the same page object, while choosing Shops
            // after another page builds a new ShopsPage.
            var about = phone.VisiblePage;
            Do("menu 5");
            Assert.Same(about, phone.VisiblePage);
            Do("menu 2");
            Assert.Contains("=== GiftListPage", Do("select ItemsListView 0"));
            Do("menu 1");
            // Shops asks two questions before it opens; both are answered yes.
            Do("answer yes");
            Do("answer yes");
            var shops = phone.VisiblePage;
            Assert.Contains("=== GiftListPage", Do("menu 2"));
            Assert.Contains("=== ShopsPage", Do("menu 1"));
            Assert.NotSame(shops, phone.VisiblePage);
            Assert.Contains("=== SchedaPage", Do("menu 0"));
        }

        [Fact]
        public void BlockedCardWipesTheDataAndSaysSo()
        {
            // The card is unblocked for the login and blocked on the server right after, so the
            // next refresh finds the block.
            ServerData.FindCard("10005").Blocked = false;
            LogIn("10005", "3205556677");
            ServerData.FindCard("10005").Blocked = true;
            string screen = Do("tap Refresh");
            Assert.Contains("Scheda bloccata: contatta l'assistenza", screen);
            Assert.Equal("Scheda bloccata", ((NotificationView)phone.VisiblePage.BindingContext).Title);
            // The block clears the card number but keeps the GoogleUUID; OK then ends the app.
            Assert.Null(StoredUser().SchedaNumber);
            Assert.False(string.IsNullOrEmpty(StoredUser().GoogleUUID));
            Do("tap OK");
            Assert.True(phone.Ended);
        }

        [Fact]
        public void NewPushTokenReachesTheServer()
        {
            LogIn();
            Thread.Sleep(5000);
            Do("token tok-nuovo");
            Assert.Equal("tok-nuovo", ServerData.FindCard("10001").GoogleID);
        }
    }

    public class OldAppTests : AppTest
    {
        /// <summary>
        /// With 51, the server is ahead of this phone, whose about page reports build 50.
        /// </summary>
        public OldAppTests() : base(51)
        {
        }

        [Fact]
        public void ServerAboveThePhonesBuildShowsTheUpdateNotice()
        {
            StartPhone();
            Do("tap bVirtualInfo");
            Do("tap vVirtualLogin");
            Do("type Scheda 10001");
            Assert.Contains("La tua applicazione necessita di essere aggiornata", Do("tap bSchedaSet"));
            // OK opens the store page and then ends the app.
            Assert.Contains("opens https://play.google.com/store/apps/details?id=example.loyaltyapp", Printed.By(() => Do("tap OK")));
            Assert.True(phone.Ended);
        }
    }
}
