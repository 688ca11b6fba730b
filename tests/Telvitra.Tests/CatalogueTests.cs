using System;
using System.IO;
using Xunit;

namespace Telvitra.Tests
{
    // Jobs 9, 11 and 12: promotions, the gift catalogue and the gift requests.
    public class CatalogueTests : AppTest
    {
        // What the phone prints (the links it opens) while the command runs.
        string Printed(string command)
        {
            // Console.SetOut is process-wide, so the old writer is kept and put back in finally;
            // if the command throws, later output still reaches the real console.
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Do(command);
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void PromotionsOpenTheirDetailsLinksAndZoomedImages()
        {
            LogIn();
            Do("tap btnDetails");
            string screen = Do("tap PROMOZIONI IN CORSO");
            // Only two promotions are listed, and none named Natale is among them.
            Assert.Contains("=== PromoPage: 2 promozioni", screen);
            Assert.DoesNotContain("Natale", screen);
            Assert.Contains("opens https://www.loyaltyapp.example/promo/primavera", Printed("tap GUARDA SUL SITO"));

            screen = Do("tap Ulteriori Informazioni");
            Assert.Contains("=== PromoDetailPage", screen);
            Assert.Contains("Spendi 50 euro e ricevi 100 punti in regalo!", screen);
            Assert.Contains("Image: https://www.loyaltyapp.example/img/promo1_b.jpg (tap)", screen);
            Assert.Contains("opens https://www.loyaltyapp.example/promo/primavera", Printed("tap PromoInfo"));

            // Tapping the image opens it alone. Pinching by 2 shows x2, a further 3 shows x4, and
            // 0.1 takes the zoom mark away.
            Assert.Contains("Image: https://www.loyaltyapp.example/img/promo1_b.jpg", Do("tap Image #1"));
            Assert.Contains("Image: https://www.loyaltyapp.example/img/promo1_b.jpg (x2)", Do("pinch Image 2"));
            Assert.Contains("Image: https://www.loyaltyapp.example/img/promo1_b.jpg (x4)", Do("pinch Image 3"));
            Assert.DoesNotContain("(x", Do("pinch Image 0.1"));
            Do("back");
            Do("back");

            ServerData.Promotions.RemoveAt(1);
            // The header follows the count: one promotion gets its own wording, and none gets a
            // plain title and the empty-list text.
            Assert.Contains("=== PromoPage: Una promozione", Do("tap Refresh"));
            ServerData.Promotions.Clear();
            screen = Do("tap Refresh");
            Assert.Contains("=== PromoPage: Promozioni attive", screen);
            Assert.Contains("Nessuna promozione attiva", screen);
        }

        [Fact]
        public void GiftCatalogueShowsOnlyTheGiftsOfTheCategoryAndTheirDetails()
        {
            // This is set before login so the first load already has 150 points for this gift; the
            // last check needs it ahead of a 200-point gift.
            ServerData.Gifts[1].GiftPoints = 150;
            LogIn();
            Assert.Contains("ItemsListView: 3 items", Do("menu 2"));
            string screen = Do("select ItemsListView 1");
            Assert.Contains("=== GiftListPage: Tempo libero", screen);
            Assert.Contains("ItemsListView: 2 items", screen);
            Assert.Contains("Borraccia termica", screen);
            Assert.DoesNotContain("Moka", screen);

            screen = Do("select ItemsListView 1");
            Assert.Contains("=== GiftDetailPage", screen);
            foreach (string line in new[] { "Zaino da escursione", "Zaino da 20 litri", "800", "TEMPO-002" })
                Assert.Contains("Label: " + line + "\n", screen);
            Do("back");
            Do("back");
            screen = Do("select ItemsListView 2");
            Assert.Contains("ItemsListView: 1 items", screen);
            Assert.Contains("Buono spesa 10 euro", screen);

            // Every other refresh reads the stored copy: categories by name, gifts by points.
            Do("back");
            Do("tap Refresh");
            screen = Do("select ItemsListView 1");
            Assert.Contains("=== GiftListPage: Casa", screen);
            Assert.True(screen.IndexOf("150 punti") < screen.IndexOf("200 punti"));
        }

        [Fact]
        public void GiftRequestsShowTheirStateOrTheEmptyListText()
        {
            LogIn();
            Do("tap btnDetails");
            string screen = Do("tap RICHIESTE REGALO");
            Assert.Contains("Label: Richiesta elaborata il 05/12/2025", screen);
            Assert.Contains("Label: Richiesta regalo non ancora elaborata", screen);
            Assert.DoesNotContain("Nessuna richiesta regalo effettuata", screen);

            // A second LogIn starts a new phone on a new data folder, here with card 10002 and an
            // e-mail contact; that card has no gift requests.
            LogIn("10002", "giulia.bianchi@example.it", "Email");
            Do("tap btnDetails");
            screen = Do("tap RICHIESTE REGALO");
            Assert.Contains("Label: Nessuna richiesta regalo effettuata", screen);
            Assert.Contains("ItemsListView: 0 items", screen);
        }
    }
}
