/*
 * Waiting page that swaps its loading indicator for a status label. With InvalidStore set, it
 * shows a fixed message and goes no further. Otherwise it tests the remote connection at once. A
 * background thread then waits 20 seconds and re-tests on the main thread. After that wait the
 * label is shown whatever the result, and its text changes only when the connection succeeds.
 */
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra
{
    /// <summary>
    /// Pagina di attesa iniziale.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoConnection : ContentPage
    {
        public NoConnection(bool InvalidStore = false)
        {
            InitializeComponent();
            if(InvalidStore)
            {
                LabelNoConnection.Text = "Questa non è un'applicazione originale. Si consiglia di rimuoverla e installarla da Google Store";
                LabelNoConnection.IsVisible = true;
                Loading.IsVisible = false;
                // Returning here skips both the immediate test and the delayed thread.
                return;
            }

            if(!ClientWebSocket.RemoteConnection.TestConnection())
            {
                LabelNoConnection.IsVisible = true;
                Loading.IsVisible = false;
            }
            // The 20-second sleep runs off the UI thread so the page stays responsive; the label
            // and indicator are changed only inside BeginInvokeOnMainThread.
            Thread thread = new Thread(() => {
                Thread.Sleep(20000);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (!ClientWebSocket.RemoteConnection.TestConnection())
                    {
                        LabelNoConnection.IsVisible = true;
                        Loading.IsVisible = false;
                        // On failure the label keeps the text it already had.
                        return;
                    }
                    // Reaching here means the connection test passed, yet the page still stays on
                    // the label with the Google-services message.
                    LabelNoConnection.IsVisible = true;
                    Loading.IsVisible = false;
                    LabelNoConnection.Text = "In attesa dei servizi Google.\nRiprova piu' tardi.";
                });
            });
                thread.Start();
        }
    }
}
