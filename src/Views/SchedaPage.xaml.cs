/*
 * Shows a card's QR code, point total and last update, refreshing them from a server. The
 * constructor builds a QR view, and OnAppearing resets the refresh counter, runs one refresh and
 * shows unopened notifications. A refresh first awaits UpdateInfoFromRemote, which saves the
 * server's totals to the local SQLite store, then UpdateInfoLocally copies that store into the
 * labels. A failed login reply deletes the local tables and replaces the app's main page with the
 * login page.
 */
using System;
using System.Threading.Tasks;
using CoreTransmission.Entities.Responses;
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Telvitra.DependencyServices;
using Telvitra.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;
using ZXing;
using CoreTransmission.Entities;

namespace Telvitra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SchedaPage : ContentPage
	{
		/// <summary>
		/// Counts refreshes since the page last appeared, e.g. the appearing refresh makes it 1,
		/// button presses at 1 and 2 refresh, and the press at 3 disables Refresh.
		/// </summary>
		int count;
		readonly ZXingBarcodeImageView barcode;

		public void UpdateInfoLocally()
		{
			try
			{
				var db = new SqlLiteCtrl();
				var user = db.GetUserInfo();

				barcode.BarcodeValue = user.QRStringNumber;
				Title = "Scheda n. " + user.SchedaNumber;
				btnDetails.Text = "Dettagli scheda";
				TotPunti.Text = $"{user.TotPoint:F2}";

				// Treats a default date such as year 1 as meaning no transaction yet.
				if (user.LastUpdate.Year > 2000)
				{
					LastUpdate.Text = $"{user.LastUpdate}";
				}
				else
				{
					LastUpdate.Text = "Nessuna transazione effettuata";
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Ask to server for latest informations for card (total points, last update)
		/// </summary>
		public async Task UpdateInfoFromRemote()
		{
			var connInfo = UpdateDataThread.Instance.ConnectionInfo;

			// With no connection info nothing is fetched and the labels keep showing stored data.
			if (connInfo == null)
			{
				return;
			}

			using (var connection = new RemoteConnectionMngr(connInfo))
			{
				var response = await connection.InfoSchedaAsync();

				if (response is LoginResponse loginResponse && !loginResponse.Result)
				{
					var db = new SqlLiteCtrl();

					db.DeleteAllDBTables(false);

					await DisplayAlert("Attenzione", loginResponse.ErrorReason, "OK");

					//Limited user, need to logout
					Application.Current.MainPage = new NavigationPage(new LoginPage());
					return;
				}

				// Only the date and points are replaced; other fields keep their stored values.
				if (response is UserResponse infoScheda)
				{
					var db = new SqlLiteCtrl();
					var user = db.GetUserInfo();

					user.LastUpdate = infoScheda.LastUpdate;
					user.TotPoint = infoScheda.TotPoint;

					db.SaveUserInfo(user);
				}
			}
		}

		public SchedaPage()
		{
			InitializeComponent();

			count = 0;

			barcode = new ZXing.Net.Mobile.Forms.ZXingBarcodeImageView
			{
				AutomationId = "zxingBarcodeImageView",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
			};

			barcode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;

			barcode.BarcodeOptions.Width = 300;
			barcode.BarcodeOptions.Height = 300;
			barcode.BarcodeOptions.Margin = 3;
			barcodeLayout.Children.Add(barcode);

			Refresh.IsEnabled = true;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			count = 0;
			Refresh.IsEnabled = true;
			Update_Clicked(null, null);

			ShowNotOpenNotifications();
		}

		async void ShowNotOpenNotifications()
		{
			var notifications = UpdateDataThread.Instance.LoadNotifications();
			var notOpenNotifications = notifications.FindAll(x => !x.WasOpen);

			foreach (var notification in notOpenNotifications)
			{
				var view = new NotificationView(notification);
				// Each push is awaited in turn, so the last unopened notification ends on top.
				await Navigation.PushAsync(new NotificationPage(view));
			}

			// The power-manager frame is updated only when no notification page was pushed, and
			// only on Android.
			if (notOpenNotifications.Count == 0)
			{
				if (Device.RuntimePlatform == Device.Android)
				{
					if (DependencyService.Get<ICheckPowerManagment>().Check())
					{
						FramePowerManager.IsVisible = true;
					}
					else
					{
						FramePowerManager.IsVisible = false;
					}
				}
			}
		}

		async void Update_Clicked(object sender, EventArgs args)
		{
			// A null sender means the call came from OnAppearing, which refreshes whatever the
			// count.
			if (count < 3 || sender == null)
			{
				await UpdateInfoFromRemote();
				UpdateInfoLocally();
			}
			else
			{
				Refresh.IsEnabled = false;
			}

			count++;
		}

		private void btnDetails_Clicked(object sender, EventArgs e)
		{
			Navigation.PushAsync(new InfoPage());
		}
	}
}
