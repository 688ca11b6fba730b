/*
 * Covers the ways into the app: typing a card and a contact, scanning a card's QR, the SMS consent
 * step for a card that needs it, the lock after too many failures, and the help e-mail. Failed
 * logins are counted in LoginAttempt, which a test can seed directly and which outlives a restart
 * of the same phone.
 */
using System;
using Telvitra.ClientWebSocket;
using Telvitra.Views;
using Xunit;

namespace Telvitra.Tests
{
    public class LoginTests : AppTest
    {
        [Fact]
        public void LogInRefusesUnknownBlacklistedAndWrongContactThenOpensTheCard()
        {
            StartPhone();
            Do("tap bVirtualInfo");
            Do("tap vVirtualLogin");
            // Card 99999 is unknown, so the check after bSchedaSet keeps the login page and shows
            // the error before any contact is asked.
            Do("type Scheda 99999");
            string screen = Do("tap bSchedaSet");
            Assert.Contains("=== LoginPage", screen);
            Assert.Contains("Scheda non valida", screen);
            Do("answer yes");

            Do("tap vVirtualLogin");
            // Card 10004 is blacklisted: with a phone number it leads to LoginShopCard showing the
            // card's reason, and no card number is stored.
            Do("type Scheda 10004");
            Do("tap bSchedaSet");
            Do("type Cellulare 3471112233");
            screen = Do("tap bAccedi");
            Assert.Contains("=== LoginShopCard", screen);
            Assert.Contains(ServerData.FindCard("10004").Reason, screen);
            Do("answer yes");
            Assert.True(string.IsNullOrEmpty(StoredUser().SchedaNumber));
            Do("back");

            Do("tap vVirtualLogin");
            Do("type Scheda 10002");
            // Card 10002 asks for an e-mail instead of a phone, and Accedi stays disabled while
            // the typed address is partial.
            screen = Do("tap bSchedaSet");
            Assert.DoesNotContain("PasswordEntry Cellulare", screen);
            Assert.Contains("bAccedi: [Accedi] (disabled)", Do("type Email giulia.bianchi"));
            Do("type Email altro@example.it");
            screen = Do("tap bAccedi");
            // A wrong contact gives the error and empties the field, so the next try starts blank.
            Assert.Contains("ErrorMessage: Numero di scheda o contatto non corretti", screen);
            Assert.Contains("Entry Email: \"\"", screen);
            Do("answer yes");
            // The unknown card and the wrong contact count, the blacklisted card does not.
            Assert.Equal(2, LoginAttempt.Instance.Load().LoginCount);

            Do("type Email giulia.bianchi@example.it");
            Assert.Contains("=== SchedaPage: Scheda n. 10002", Do("tap bAccedi"));
            Assert.Equal("giulia.bianchi@example.it", StoredUser().Cellulare);
            // The stored user keeps the e-mail in its Cellulare field, and the background updater
            // takes over the new card number.
            Assert.Equal("10002", UpdateDataThread.Instance.ConnectionInfo.CardNumber);
        }

        [Fact]
        public void ScanOpensLoginOrSignUpAndARefusedCameraTheManualEntry()
        {
            StartPhone();
            Do("tap BRegistered");
            // The first yes leads to the camera permission question and the second grants it,
            // which starts scanning.
            Assert.Contains("ALERT: Autorizzazione", Do("answer yes"));
            Assert.Contains("camera scanning", Do("answer yes"));
            string screen = Do("scan " + ServerData.FindCard("10001").QR);
            Assert.Contains("lblNumScheda: 10001", screen);
            Assert.Contains("PasswordEntry Cellulare", screen);
            Do("back");

            Do("tap BRegistered");
            // Card 20001's QR opens the welcome page instead of the login page, with the number
            // carried over.
            screen = Do("scan " + ServerData.FindCard("20001").QR);
            Assert.Contains("=== WellcomePage", screen);
            Assert.Contains("CardNumber: 20001", screen);
            Do("back");
            Do("tap BRegistered");
            // A string matching no card goes back to the login page with the invalid-card error.
            screen = Do("scan TLV-0-0");
            Assert.Contains("=== LoginPage", screen);
            Assert.Contains("Scheda non valida", screen);

            StartPhone();
            Do("tap BRegistered");
            Do("answer yes");
            // On a fresh phone, refusing the permission brings an apology, and the yes after it
            // falls back to typing the card number.
            Assert.Contains("Ci dispiace", Do("answer no"));
            Assert.Contains("UsernameEntry Scheda", Do("answer yes"));
        }

        [Fact]
        public void ConsentTakesTheSmsCodeAfterItsChecksAndANewCode()
        {
            string screen = LogIn("10003", "3349876543");
            Assert.Contains("Ti abbiamo inviato il codice per SMS", screen);
            Assert.Contains("=== SetGDPRPage", Do("answer yes"));
            Assert.Contains("ErrorMessage: Codice non valido", Do("tap buttonConferma"));
            Do("type CodiceRicevuto " + ServerData.Codes["3349876543"]);
            // The code is checked before the privacy consent, so a right code without the switch
            // still fails.
            Assert.Contains("ErrorMessage: Informativa privacy non accettata", Do("tap buttonConferma"));
            Do("answer yes");
            Do("toggle SwitchPrivacy");
            // Asking for a new code disables the button; the code is read from the server again
            // afterwards, so the test sends what the server holds then.
            Assert.Contains("[Richiedi nuovo codice] (disabled)", Do("tap bNuovoSMS"));

            Do("type CodiceRicevuto " + ServerData.Codes["3349876543"]);
            Assert.Contains("=== SchedaPage: Scheda n. 10003", Do("tap buttonConferma"));
            Assert.Equal(1, StoredUser().GDPR);
            Assert.Equal(1, ServerData.FindCard("10003").GDPR);
        }

        [Fact]
        public void EleventhFailureLocksLoginForAnHourAcrossRestarts()
        {
            StartPhone();
            // Ten failures are seeded; the wrong phone below makes the eleventh, after which even
            // the right phone is refused.
            LoginAttempt.Instance.Save(new LoginAttempt { LoginCount = 10, FirstLogin = DateTime.Now });
            Do("tap bVirtualInfo");
            Do("tap vVirtualLogin");
            Do("type Scheda 10001");
            Do("tap bSchedaSet");
            Do("type Cellulare 3339999999");
            Do("tap bAccedi");
            Do("answer yes");
            Do("type Cellulare 3331234567");
            Assert.Contains("troppi tentativi", Do("tap bAccedi"));
            Do("back");
            string screen = Do("tap vVirtualLogin");
            Assert.Contains("=== LoginPage", screen);
            Assert.Contains("troppi tentativi", screen);

            // Quitting and starting again on the same data folder keeps the lock, already on the
            // first screen.
            phone.Quit();
            Assert.Contains("troppi tentativi", StartPhone(samePhone: true));
            // A FirstLogin 59 minutes back still locks. At 61 minutes back the login goes through
            // and the count is left at 5, not 0.
            LoginAttempt.Instance.Save(new LoginAttempt { LoginCount = 11, FirstLogin = DateTime.Now.AddMinutes(-59) });
            Do("tap bVirtualInfo");
            Assert.Contains("=== LoginPage", Do("tap vVirtualLogin"));
            LoginAttempt.Instance.Save(new LoginAttempt { LoginCount = 11, FirstLogin = DateTime.Now.AddMinutes(-61) });
            Assert.Contains("=== LoginShopCard", Do("tap vVirtualLogin"));
            Assert.Equal(5, LoginAttempt.Instance.Load().LoginCount);
        }

        [Fact]
        public void HelpChecksItsFieldsInOrderThenComposesTheEmail()
        {
            StartPhone();
            Do("tap bHelp");
            Do("tap bHelp");
            // Each missing field is reported on its own, in order: card, then contact, then
            // description, each alert closed with yes.
            Assert.Contains("Indica il tuo numero di scheda", Do("tap Invia Email"));
            Do("answer yes");
            Do("type cardNumber 10001");
            Assert.Contains("Indica il tuo numero di cellulare o email", Do("tap Invia Email"));
            Do("answer yes");
            Do("type phone 3331234567");
            Assert.Contains("Descrivi il problema", Do("tap Invia Email"));
            Do("answer yes");
            Do("type Description Non vedo i punti");
            Assert.Contains("Stai inviando un messaggio", Do("tap Invia Email"));
            // Printed.By captures the composed mail: the address line, then a body with the three
            // fields separated by blank lines.
            string mail = Printed.By(() => Do("answer yes"));
            Assert.Contains("Email: to info@helpdesk.example", mail);
            Assert.Contains("Numero della scheda: 10001\n\nCellulare o email usata durante la registrazione: 3331234567\n\nProblema riscontrato:\nNon vedo i punti", mail);
        }
    }
}
