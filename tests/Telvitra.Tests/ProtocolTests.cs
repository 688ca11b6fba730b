using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CoreTransmission;
using CoreTransmission.Entities;
using CoreTransmission.Entities.Responses;
using Plugin.FirebasePushNotification;
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Xunit;

namespace Telvitra.Tests
{
    // The app's calls to the server, made as the app makes them.
    public class ProtocolTests : AppTest
    {
        static RemoteConnectionMngr Connect(string card, string contact)
        {
            // The app drops a call made within 400 ms of the previous one.
            Thread.Sleep(450);
            return new RemoteConnectionMngr(new ConnectionInfo { CardNumber = card, PhoneNumber = contact, GoogleUUID = CrossFirebasePushNotification.Current.Token });
        }

        [Fact]
        public void ResponsesComeBackAsTheirOwnClass()
        {
            var sent = new LoginResponse { Result = true, ErrorReason = "ok", CardNumber = 42, Message = "città" };
            var received = Assert.IsType<LoginResponse>(sent.ToJsonString().ToObjectResult());
            // Valid comes back as 1 although the sent object never set it.
            Assert.Equal(("ok", 42L, "città", 1), (received.ErrorReason, received.CardNumber, received.Message, received.Valid));
            // An ObjectName the parser does not know falls back to a MessageObject.
            Assert.Equal("MessageObject", "{\"ObjectName\":\"Other\"}".ToObjectResult().ObjectName);
        }

        [Fact]
        public async Task LoginChecksTheContact()
        {
            StartPhone();
            // A matching contact gets a UserResponse carrying the card's QR string; a wrong one
            // gets a LoginResponse with Result false and a reason.
            var user = Assert.IsType<UserResponse>(await Connect("10001", "3331234567").DoLoginAsync());
            Assert.Equal("TLV-10001-583920", user.QRStringNumber);

            var refused = Assert.IsType<LoginResponse>(await Connect("10001", "3330000000").DoLoginAsync());
            Assert.False(refused.Result);
            Assert.False(string.IsNullOrEmpty(refused.ErrorReason));
        }

        [Fact]
        public async Task OperationsLoadAboveTheLastStoredOneAndAPromoCodeCountsOnce()
        {
            StartPhone();
            var user = new DBUser { SchedaNumber = "10001", Cellulare = "3331234567" };
            UpdateDataThread.Instance.Start(user);
            using (var db = new SqlLiteCtrl())
                db.SaveTransactions(ServerData.FindCard("10001").Operations.Where(o => o.ID == 1020).ToList());

            Thread.Sleep(450);
            await UpdateDataThread.Instance.UpdateTransactions();
            Assert.Equal(new long[] { 1020, 1021, 1022, 1023, 1024, 1025 }, UpdateDataThread.Instance.Transactions.Select(t => t.ID).OrderBy(id => id));

            double points = ServerData.FindCard("10001").Points;
            Thread.Sleep(450);
            Assert.True((await UpdateDataThread.Instance.SendPromoCode("PROMO-2026A-BONUS-00050")).Result);
            Thread.Sleep(450);
            Assert.False((await UpdateDataThread.Instance.SendPromoCode("PROMO-2026A-BONUS-00050")).Result);
            // The second send is refused, and the points rise by 50 only once.
            Assert.Equal(points + 50, ServerData.FindCard("10001").Points);

            Thread.Sleep(450);
            await UpdateDataThread.Instance.UpdateTransactions();
            // The next update brings one more row after the accepted code, 7 in all.
            Assert.Equal(7, UpdateDataThread.Instance.Transactions.Count);
        }

        [Fact]
        public async Task SignUpThenFinalizeWithTheSentCodeGivesACard()
        {
            StartPhone();
            var request = new NewUserRequest { Nickname = "Luca", Year = 1990, Sex = 1, Promotions = 1, City = "Roma", Province = "RM", Cellulare = "3391231234" };
            Assert.True((await Connect("0", "3391231234").RegistrationRequest(request)).Result);

            // An activation code of "0" is refused; the code the server recorded for this phone
            // finalises the sign-up.
            request.ActivactionCode = "0";
            Assert.False((await Connect("0", "3391231234").FinalizeRegistrationRequest(request)).Result);

            request.ActivactionCode = ServerData.Codes["3391231234"];
            var card = await Connect("0", "3391231234").FinalizeRegistrationRequest(request);
            Assert.True(card.Result);
            // The new card's QR string comes back in Message, and its number in CardNumber.
            Assert.Equal(ServerData.FindCard(card.CardNumber.ToString()).QR, card.Message);
        }
    }
}
