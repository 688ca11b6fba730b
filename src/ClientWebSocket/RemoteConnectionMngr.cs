/*
 * Builds request messages for a remote server and passes each one through a single send path that
 * stamps app details, throttles calls and screens replies. The constructor records the platform
 * code, app version, numeric build and a device description, and creates the connection only when
 * connection details are given. Every public request method fills a MessageRequest and awaits
 * SendReceiveMessage. That method returns null when there is no connection, the call is throttled,
 * the transport gives nothing, or the reply forces the update or blocked-card screen. Typed
 * methods cast the reply with as, so a reply of another type also yields null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvitra.Database;
using Newtonsoft.Json;
using CoreTransmission;
using CoreTransmission.Entities;
using CoreTransmission.Entities.Responses;
using Telvitra.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Telvitra.Views;

namespace Telvitra.ClientWebSocket
{
    /// <summary>
    /// Disposable because it owns the connection it creates in the constructor.
    /// </summary>
    public class RemoteConnectionMngr : IDisposable
    {
        private readonly RemoteConnection remoteConnection;
        /// <summary>
        /// Static, so the 400 ms throttle in SendReceiveMessage is shared by every instance; it
        /// starts one second in the past so the first call is never throttled.
        /// </summary>
        protected static DateTime lastCall = DateTime.Now.AddSeconds(-1);

        protected readonly string PhoneType, AppVersion;
        protected readonly MessageRequest.InfoDevice infoDevice;

        /// <summary>
        /// Compared with the reply's Protocol; it stays 0 if the version service is missing or
        /// throws, and then any reply with Protocol above 0 opens the update screen.
        /// </summary>
        protected readonly int BuildVersion;


        public RemoteConnectionMngr(ConnectionInfo connectionInfo)
        {
            // Any exception during platform or version lookup is swallowed, leaving PhoneType,
            // AppVersion or BuildVersion at their defaults (null or 0) while construction carries
            // on.
            try
            {
                // Only iOS and Android get a code; on any other platform PhoneType stays null.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    PhoneType = "1";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    PhoneType = "2";
                }

                // The empty property pattern matches only a non-null service and binds it in one
                // step.
                if (DependencyService.Get<DependencyServices.IAppVersionAndBuild>() is { } versionService)
                {
                    // GetBuildNumber is called twice: once for the display string and once for
                    // parsing.
                    AppVersion = versionService.GetVersionNumber() + " - " + versionService.GetBuildNumber();
                    if (int.TryParse(versionService.GetBuildNumber(), out int Build))
                    {
                        BuildVersion = Build;
                    }
                    else
                    {
                        BuildVersion = 48;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Built outside the try so it is set even when version lookup failed; it is reused by
            // every request that sends Device.
            infoDevice = new MessageRequest.InfoDevice()
            {
                Model = DeviceInfo.Model,
                DeviceName = DeviceInfo.Name,
                Manufacturer = DeviceInfo.Manufacturer,
                OSVersion = DeviceInfo.VersionString,
                Idiom = DeviceInfo.Idiom.ToString(),
                DeviceType = DeviceInfo.DeviceType.ToString(),
                Platform = DeviceInfo.Platform.ToString()
            };
            // With no connection info, remoteConnection stays null and every request returns null
            // without sending.
            if (connectionInfo == null)
                return;

            remoteConnection = new WebSocketClient(connectionInfo);
        }

        /// <summary>
        /// Single gate for all requests; callers only see null and cannot tell which of the
        /// rejecting cases caused it.
        /// </summary>
        private async Task<MessageObject> SendReceiveMessage(MessageRequest messageRequest)
        {
            if (remoteConnection is null)
            {
                return null;
            }
            // A call within 400 ms of the last accepted one is dropped without updating lastCall.
            // For example, a call accepted at t=0 sets the reference, a call at t=300 ms returns
            // null, and a call at t=450 ms is sent and becomes the new reference.
            if (DateTime.Now < lastCall.AddMilliseconds(400))
            {
                return null;
            }
            // The stamp is set before the await, so only accepted calls move the window and
            // overlapping calls are throttled too.
            lastCall = DateTime.Now;
            // AppType and AppVersion are overwritten on every request, so callers never need to
            // set them.
            messageRequest.AppType = this.PhoneType;
            messageRequest.AppVersion = AppVersion;
            if ((await this.remoteConnection.SendReceiveMessage(messageRequest)) is not MessageObject result)
            {
                return null;
            }
            else
            {
                // The server requires a newer build. For example, with BuildVersion 50 and
                // Protocol 51 the main page is replaced by a closable notification that leads to
                // the update page, and the reply is discarded.
                if (result.Protocol > BuildVersion)
                {
                    var notification = new DBPushNotification
                    {
                        Title = "Aggiorna applicazione",
                        Content = "La tua applicazione necessita di essere aggiornata. Controlla lo store ed applica gli aggiornamenti"
                    };
                    // Page changes must run on the UI thread; the swap is only queued here, so
                    // null is returned before the page changes.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        var notificationView = new NotificationView(notification)
                        {
                            GoToUpdatePage = true,
                            CanClose = true
                        };
                        Application.Current.MainPage = new NotificationPage(notificationView);
                    });
                    return null;
                }
                // A Valid value of 0 marks the card blocked: local tables are deleted first, then
                // a page shows the server's message, and the reply is discarded. The update check
                // runs first, so a reply that triggers it never reaches this branch.
                if (result.Valid == 0)
                {
                    var notification = new DBPushNotification
                    {
                        Title = "Scheda bloccata",
                        Content = result.Message + "\nL'applicazione verra' chiusa."
                    };

                    using SqlLiteCtrl db = new SqlLiteCtrl();
                    // The using declaration above disposes the controller when this block exits.
                    db.DeleteAllDBTables(false);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        var notificationView = new NotificationView(notification)
                        {
                            CanClose = true
                        };
                        Application.Current.MainPage = new NotificationPage(notificationView);
                    });
                    return null;
                }

                // Only a reply that passes both checks reaches the caller.
                return result;
            }
        }

        public async Task<MessageObject> DoLoginAsync()
        {
            // The login, card info, device-ID update and GDPR requests attach infoDevice; the
            // other requests send none.
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.Login,
                Device = infoDevice
            };

            return await SendReceiveMessage(ret);
        }

        public async Task<MessageObject> InfoSchedaAsync()
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.InfoScheda,
                Device = infoDevice
            };

            return await SendReceiveMessage(ret);
        }

        public async Task<MessageObject> UpdateGoogleIDAsync()
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.UpdateDeviceID,
                Device = infoDevice
            };

            return await SendReceiveMessage(ret);
        }

        public async Task<TransactionResponse> GetTransactionsAsync(long startID)
        {
            // startID is sent as the only parameter, formatted as text.
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.LoadTransactionsAndPromotion,
                Parameters = new string[] { string.Format("{0}", startID) },
            };

            return await SendReceiveMessage(ret) as TransactionResponse;
        }

        public async Task<PromotionResponse> GetPromotions()
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.NewPromotions
            };

            return await SendReceiveMessage(ret) as PromotionResponse;
        }

        /// <summary>
        /// There is no cast here, so any reply that passes the checks is returned whatever its
        /// type.
        /// </summary>
        public async Task<IMessageObject> SetGDPR(string smsCode)
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.GDRPLaw,
                Device = infoDevice,
                Parameters = new string[] { smsCode }
            };

            return await SendReceiveMessage(ret);
        }

        public async Task<IMessageObject> GetNewActivationSMS()
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.NewSMS,
            };

            return await SendReceiveMessage(ret);
        }

        public async Task<GiftListResponse> GetAvailableGifts()
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.GetGifts
            };

            return await SendReceiveMessage(ret) as GiftListResponse;
        }

        public async Task<ShopResponse> GetCurrentShops()
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.GetShops
            };

            return await SendReceiveMessage(ret) as ShopResponse;
        }

        public async Task<GiftRequestsResponse> GetGiftsRequest()
        {
            var ret = new MessageRequest()
            {
                FunctionType = MessageRequest.Function_Type.GetMyGifts
            };

            return await SendReceiveMessage(ret) as GiftRequestsResponse;
        }

        public async Task<PromotionalCodeResponse> SendPromoCode(string code)
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.SendPromoCode,
                Parameters = new string[] { code }
            };
            return await SendReceiveMessage(ret) as PromotionalCodeResponse;
        }

        /// <summary>
        /// Registration and finalisation send the same fields and differ only in FunctionType.
        /// </summary>
        public async Task<LoginResponse> RegistrationRequest(NewUserRequest request)
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.Register,
                PhoneNumber = request.Cellulare,
                GoogleID = request.GoogleID,
                CardNumber = "0",
                Parameters = request.GetParameters()
            };
            return await SendReceiveMessage(ret) as LoginResponse;
        }

        public async Task<LoginResponse> FinalizeRegistrationRequest(NewUserRequest request)
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.FinalizeRegistration,
                PhoneNumber = request.Cellulare,
                GoogleID = request.GoogleID,
                CardNumber = "0",
                Parameters = request.GetParameters()
            };
            return await SendReceiveMessage(ret) as LoginResponse;
        }

        public async Task<CardPreRegistration> CheckQRCardNumber(string CardNumber, string QRProtocol)
        {
            // The card number and QR protocol are passed as parameters in that order.
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.CheckQR,
                Parameters = new string[] { CardNumber, QRProtocol }
            };

            return await SendReceiveMessage(ret) as CardPreRegistration;
        }

        public async Task<CardPreRegistration> CheckCardNumber()
        {
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.CheckCard
            };

            return await SendReceiveMessage(ret) as CardPreRegistration;
        }

        public async Task<ResultOK> UpdateShopBuyList(long iDList, List<DBBuyListItem> items)
        {
            // Each item is serialized to its own JSON string, giving one parameter per item; an
            // empty list sends an empty parameter array.
            List<string> items_to_send = new List<string>();
            foreach (var itm in items)
            {
                items_to_send.Add(JsonConvert.SerializeObject(itm));
            }
            var ret = new MessageRequest
            {
                FunctionType = MessageRequest.Function_Type.UpdateShopOrder,
                Parameters = items_to_send.ToArray()
            };
            return await SendReceiveMessage(ret) as ResultOK;
        }

        /// <summary>
        /// Disposes the connection only when one was created; if connectionInfo was null this does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (remoteConnection is not null)
            {
                remoteConnection.Dispose();
            }
        }
    }
}
