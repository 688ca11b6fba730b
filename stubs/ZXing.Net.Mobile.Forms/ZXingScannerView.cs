// Stand-in for ZXing.Net.Mobile.Forms' scanner view: the phone's camera hands in what it reads through Deliver.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty IsAnalyzingProperty = BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        // The camera's read: reaches the page only while the view scans and analyzes.
        public bool Deliver(Result result)
        {
            if (!IsScanning || !IsAnalyzing)
            {
                return false;
            }
            OnScanResult?.Invoke(result);
            return true;
        }
    }
}
