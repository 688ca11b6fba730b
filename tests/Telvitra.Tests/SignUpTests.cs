/*
 * Walks the new-user sign-up of a simulated phone, reading each screen as text returned by Do.
 * ToContactPage passes the privacy, name, year and sex, and city steps, checking at each step that
 * the Avanti button stays disabled until its input is complete. The tests then cover resuming
 * after a restart, a request placed directly in Application.Current.Properties under USERREQUEST,
 * and the validation rules for the contact and login fields. ServerData.Codes supplies the code
 * that was sent, and ServerData.Cards is read to check the card that was created.
 */
using System.Linq;
using CoreTransmission.Entities;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace Telvitra.Tests
{
    public class SignUpTests : AppTest
    {
        // A new phone through the new-user pages, checking each page's rule, up to RegistrationTypePage.
        string ToContactPage()
        {
            StartPhone();
            Do("tap bVirtualInfo");
            Do("tap bNewUser");
            Do("answer no");
            // bPrivacy stays disabled until the Switch is toggled.
            Assert.Contains("bPrivacy: [Avanti] (disabled)", Do("tap bNext"));
            Do("toggle Switch");
            Do("tap bPrivacy");
            // A short surname padded with spaces keeps bNextName disabled, and "Lupo77" then
            // enables it.
            Assert.Contains("bNextName: [Avanti] (disabled)", Do("type Cognome  ab "));
            Do("type Cognome Lupo77");
            Do("tap bNextName");
            // Picking the year alone is not enough, because the sex must also be picked.
            Assert.Contains("bNextYear: [Avanti] (disabled)", Do("pick Anno 20"));
            Do("pick Sesso 1");
            Do("tap bNextYear");
            // The partial text "torin" resolves to a single city, which is shown with its
            // province.
            Assert.Contains("CityInfo: Torino (TO)", Do("type searchBar torin"));
            return Do("tap bNextCity");
        }

        [Fact]
        public void SignUpResumesAtTheCodeAfterARestartAndOpensTheNewCard()
        {
            ToContactPage();
            Do("type Email lupo77@example.it");
            Assert.Contains("Email inviata", Do("tap bNextEmail"));
            Do("answer yes");
            // A wrong code gives an error, and the pending request survives to the restart below.
            Do("type CodiceRicevuto 00");
            Assert.Contains("Il codice non è corretto", Do("tap bNextSend"));
            Do("answer yes");

            // Restarting with samePhone keeps the stored data, so the new-user path reopens
            // directly at SetCodePage.
            phone.Quit();
            StartPhone(samePhone: true);
            Do("tap bVirtualInfo");
            Do("tap bNewUser");
            Assert.Contains("=== SetCodePage", Do("answer no"));
            // The real code is looked up by the email it was sent to.
            Do("type CodiceRicevuto " + ServerData.Codes["lupo77@example.it"]);
            string screen = Do("tap bNextSend");
            // The last card is the one created by this sign-up.
            var card = ServerData.Cards.Last();
            Assert.Equal(("Lupo77", "Torino", "lupo77@example.it"), (card.Nickname, card.City, card.Email));
            Assert.Contains($"=== SchedaPage: Scheda n. {card.Number}", screen);
            Assert.Contains("QR " + card.QR, screen);
            // The QR kept in the phone's stored user must match the server card.
            Assert.Equal(card.QR, StoredUser().QRStringNumber);
        }

        [Fact]
        public void CodePageChecksTheStoredRequestAndCancelDropsIt()
        {
            StartPhone();
            // The request has a phone number and LoginWithEmail set to 1 but no Email, so the code
            // page rejects it with "Email mancante".
            Application.Current.Properties["USERREQUEST"] = JsonConvert.SerializeObject(new NewUserRequest
            {
                Nickname = "Lupo77", Year = 1990, City = "Torino", Cellulare = "3391234567", LoginWithEmail = 1
            });
            // The code is keyed by the phone number, not by an email.
            ServerData.Codes["3391234567"] = "1234";
            Do("tap bVirtualInfo");
            Do("tap bNewUser");
            Do("answer no");
            Do("type CodiceRicevuto 1234");
            Assert.Contains("Email mancante", Do("tap bNextSend"));
            // No card is added by the rejected request, so the count must still be 6.
            Assert.Equal(6, ServerData.Cards.Count);
            Do("answer yes");

            // Cancelling, then confirming, returns to LoginPage, and after a restart the new-user
            // path opens WellcomePage, which shows that the stored request was dropped.
            Do("tap CancelRegistration");
            Assert.Contains("=== LoginPage", Do("answer yes"));
            phone.Quit();
            StartPhone(samePhone: true);
            Do("tap bVirtualInfo");
            Do("tap bNewUser");
            Assert.Contains("=== WellcomePage", Do("answer no"));
        }

        [Fact]
        public void ContactFieldsOfSignUpAndLoginKeepTheirRules()
        {
            ToContactPage();
            Assert.Contains("lblCellulare: Email non valida", Do("type Email lupo@example"));
            // Appending "\n" makes the match require the line to end right after [Avanti], so
            // there is no "(disabled)" suffix.
            Assert.Contains("bNextEmail: [Avanti]\n", Do("type Email lupo@example.it") + "\n");
            // Switching to phone login hides the Email entry and disables the button again until a
            // valid number is entered.
            string screen = Do("toggle EmailLogin");
            Assert.DoesNotContain("Entry Email", screen);
            Assert.Contains("bNextEmail: [Avanti] (disabled)", screen);
            // Letters are rejected, 8 or 12 digits and a leading 0 are invalid, and 9 digits
            // starting with 3 are accepted.
            Assert.Contains("caratteri non consentiti", Do("type Cellulare 33912a4567"));
            Assert.Contains("Numero di cellulare non valido", Do("type Cellulare 33912345"));
            Assert.Contains("Numero di cellulare non valido", Do("type Cellulare 391234567890"));
            Assert.Contains("Numero di cellulare non valido", Do("type Cellulare 0612345678"));
            Assert.Contains("lblCellulare: Cellulare valido", Do("type Cellulare 339123456"));

            StartPhone();
            Do("tap bVirtualInfo");
            Do("tap vVirtualLogin");
            // Non-digits are dropped from the card number, and "123" still keeps bSchedaSet
            // disabled.
            screen = Do("type Scheda 1x2 3");
            Assert.Contains("Scheda: \"123\"", screen);
            Assert.Contains("bSchedaSet: [Avanti] (disabled)", screen);
            Do("type Scheda 10a001");
            Do("tap bSchedaSet");
            // The +39 prefix and the spaces are removed, leaving "3331234567", which enables
            // bAccedi.
            screen = Do("type Cellulare +39 333 1234567");
            Assert.Contains("Cellulare: \"3331234567\"", screen);
            Assert.Contains("bAccedi: [Accedi]\n", screen);
            // "+39" typed alone keeps its digits "39".
            Assert.Contains("Cellulare: \"39\"", Do("type Cellulare +39"));
            // 6 digits leave bAccedi disabled, 7 digits enable it, and a leading 0 disables it
            // again.
            Assert.Contains("bAccedi: [Accedi] (disabled)", Do("type Cellulare 333123"));
            Assert.Contains("bAccedi: [Accedi]\n", Do("type Cellulare 3331234"));
            Assert.Contains("bAccedi: [Accedi] (disabled)", Do("type Cellulare 0612345"));
        }
    }
}
