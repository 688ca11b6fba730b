/*
 * Shows a placeholder page at launch, then on start wires Firebase push events and picks a page
 * from the user record stored in SQLite. StartupHandling saves a push token when no user row
 * exists, then either starts the update thread and shows the main or notification page for a user
 * with a SchedaNumber, or shows the login page once a token is stored. HandleNotification turns a
 * push payload into a saved notification, may update the point total, and switches to the
 * notification page. A token refresh that FirebaseMngr reports as updated reruns StartupHandling
 * on the main thread.
 */
using System;
using System.Collections.Generic;
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Telvitra.DependencyServices;
using Telvitra.Views;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Telvitra
{
	public partial class App : Application
	{
		/// <summary>
		/// Kept so a repeated StartupHandling reuses the same login navigation page instead of
		/// building a new one.
		/// </summary>
		private NavigationPage loginPage;
		public static double ScreenWidth = 0;
		public static double ScreenHeight = 0;
		
		public App()
		{
			InitializeComponent();

			// Stays visible until StartupHandling replaces it.
			MainPage = new NoConnection(false);
		}

		protected override void OnStart()
		{
			// Events are wired before StartupHandling so a token refresh or notification during
			// startup is caught.
			InitEvents();

			StartupHandling();
		}

		private void StartupHandling()
		{
			using (var dbCtrl = new SqlLiteCtrl())
			{
				var user = dbCtrl.GetUserInfo();
				if (user == null)
				{
					String googleToken = "";
					try
					{
						// A throw or an empty token is replaced by a marker string, so googleToken
						// is never empty and the check below always passes.
						googleToken = CrossFirebasePushNotification.Current.Token;
						if(String.IsNullOrEmpty(googleToken))
						{
							googleToken = "NOT-AVAILABLE_NOT-AVAILABLE";
						}

					}
					catch (Exception ex)
					{
						googleToken = "NOT-AVAILABLE";
					}

					if (!String.IsNullOrEmpty(googleToken)) {
						dbCtrl.UpdateGoogleUUID(googleToken);
						// Re-read so user reflects the row written by UpdateGoogleUUID; user is
						// used below without a null check.
						user = dbCtrl.GetUserInfo();
					}
				}

				// A null or empty SchedaNumber sends the user to the login branch.
				if (user.SchedaNumber?.Length > 0)
				{
					//Validate App version
					try
					{
						// When the stored build differs from the running one, the new build is
						// saved, DeleteAllDBTables(true) is called and the SchedaNumber topic is
						// subscribed again; any exception skips this and startup continues.
						if (user.AppBuildNumber != DependencyService.Get<IAppVersionAndBuild>().GetBuildNumber())
						{
							user.AppBuildNumber = DependencyService.Get<IAppVersionAndBuild>().GetBuildNumber();
							dbCtrl.SaveUserInfo(user);
							dbCtrl.DeleteAllDBTables(true);
							FirebaseMngr.Subscribe(user.SchedaNumber);
						}
					}
					catch { }


					UpdateDataThread.Instance.Start(user);

					// A notification stored by FirebaseMngr takes priority over the main page and
					// is cleared after handling so it is not shown twice.
					ArrivedNotification notification = FirebaseMngr.GetArrivedNotification();
					if (notification != null)
					{
						HandleNotification(notification);
						FirebaseMngr.ClearArrivedNotification();
					}
					else
					{
						MainThread.BeginInvokeOnMainThread(() => 
						{
							this.MainPage = Telvitra.ViewModels.UserModel.Instance.MainPage;
						});
					}
				}
				else
				{
					// With no stored token, MainPage is left unchanged.
					if (user.GoogleUUID?.Length > 0)
					{
						if (loginPage == null)
						loginPage = new NavigationPage(new LoginPage());
						if (MainPage != loginPage)
						MainPage = loginPage;
					}
				}
			}
		}

		private Database.DBPushNotification HandleNotification(ArrivedNotification notification)
		{
			Database.DBPushNotification pushNotification = null;
			String sBody = "";
			String sTitle = "";
			String sImagePath = "";
			String sPromoID = "";
			String sPromoCode = "";
			// Every key is optional; a missing key leaves its field as an empty string.
			if(notification.Message.ContainsKey("body"))
				sBody = notification.Message["body"].ToString();
			if (notification.Message.ContainsKey("title"))
				sTitle = notification.Message["title"].ToString();
			if (notification.Message.ContainsKey("imagepath"))
				sImagePath = notification.Message["imagepath"].ToString();
			// point update
			String sLastID = "";
			String sTotPoint = "";
			String sLastUpdate = "";
			if (notification.Message.ContainsKey("last_id"))
				sLastID = notification.Message["last_id"].ToString();
			if (notification.Message.ContainsKey("tot_points"))
				sTotPoint = notification.Message["tot_points"].ToString();
			if (notification.Message.ContainsKey("last_update"))
				sLastUpdate = notification.Message["last_update"].ToString();

			// promotion or promo code to open
			if (notification.Message.ContainsKey("promo_id"))
				sPromoID = notification.Message["promo_id"].ToString();
			if (notification.Message.ContainsKey("promo_code"))
				sPromoCode = notification.Message["promo_code"].ToString();


			// Payloads lacking a title or body are neither saved nor shown, and the method returns
			// null.
			if (sBody != "" && sTitle != "")
			{
				long id;
				// A missing or non-numeric last_id gives ID 1.
				if (!long.TryParse(sLastID, out id))
					id = 1;

				pushNotification = new Database.DBPushNotification()
				{
					Title = sTitle,
					Content = sBody,
					ID = id,
					Image = sImagePath,
                     PromoID = sPromoID,
					PromoCode = sPromoCode,
					WasOpen = false,
					ReceivedDate = DateTime.Now
				};
				UpdateDataThread.Instance.SaveNotification(pushNotification);

				// Fixed separators so "1250.5" parses as 1250.5 whatever the device culture.
				System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
				nfi.NumberDecimalSeparator = ".";
				nfi.NumberGroupSeparator = ",";
				try
				{
					if (!String.IsNullOrEmpty(sTotPoint))
					{
						double dOut = Convert.ToDouble(sTotPoint, nfi);
						// Totals of zero or less are ignored; a parse failure is swallowed by the
						// catch and the notification page is still shown.
						if (dOut > 0)
						{
							using SqlLiteCtrl db = new SqlLiteCtrl();
							DBUser user = db.GetUserInfo();
							user.TotPoint = dOut;
							long lLastUpdate = 0;
							if (long.TryParse(sLastUpdate, out lLastUpdate))
							{
								// last_update is read as a tick count, not as seconds.
								user.LastUpdate = new DateTime(lLastUpdate);
							}
							db.SaveUserInfo(user);

							Telvitra.ViewModels.UserModel.Instance.SchedaPage.UpdateInfoLocally();
						}
					}

				}
				catch (Exception exc)
				{

				}
				// The page change is posted to the main thread because push events may arrive on
				// another thread.
				MainThread.BeginInvokeOnMainThread(() =>
				{
					this.MainPage = new NavigationPage(new NotificationPage(new Models.NotificationView(pushNotification)));
				});
			}

			return pushNotification;
		}

		private void InitEvents()
		{
			CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
			 {
				if (FirebaseMngr.IsTokenUpdated(p.Token))
				{
					MainThread.BeginInvokeOnMainThread(() =>
					{
						StartupHandling();
					});
				}
			};

			CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
			{
				// Received notifications are stored, handled and cleared at once; opened ones are
				// handled without being stored.
				ArrivedNotification an = new ArrivedNotification() { Action = ArrivedNotification.ActionType.Received, Message = p.Data };
				FirebaseMngr.SetArrivedNotification(an);
				HandleNotification(an);
				FirebaseMngr.ClearArrivedNotification();
			};

			CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
			{
				ArrivedNotification an = new ArrivedNotification() { Action = ArrivedNotification.ActionType.Open, Message = p.Data };

				HandleNotification(an);
			};

			CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
			{
				if (!string.IsNullOrEmpty(p.Identifier))
				{
					foreach (KeyValuePair<string, object> param in p.Data)
					{
					}
				}
			};
			//Push notification deleted
			CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
			{
			};
		}
		

		protected override void OnSleep()
		{
			// Handle when your app sleeps

		}

		protected override void OnResume()
		{
			// Handle when your app resumes
		}
	}
}
