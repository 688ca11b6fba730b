// Stand-in for the phone's Xamarin.Forms platform (what Forms.Init and the Android project hand in): platform services, timers, the ticker, stored Application.Properties, and the app's DependencyService implementations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telvitra.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Thread.CurrentThread != Handset.Current.Loop.Thread;

        /// <summary>
        /// Always light here, whatever the phone's setting, where Android reports the system's dark
        /// or light mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Handset.Current.Loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Large: return 18;
                case NamedSize.Title: return 22;
                case NamedSize.Subtitle: case NamedSize.Body: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here; Android gives its system colours for the names it
        /// knows.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        // The screen shows image sources as text, so nothing is downloaded.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        public IIsolatedStorageFile GetUserStoreForApplication() => new NoImageCache();

        /// <summary>
        /// The link is only printed here; a phone would open it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"Phone: opens {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            MainLoop loop = Handset.Current.Loop;
            Timer timer = null;
            timer = new Timer(_ => loop.Post(__ =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }, null), null, interval, interval);
        }

        public void QuitApplication() => Handset.Current.End();

        /// <summary>
        /// Every view measures 0 by 0 here, where Android measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    // Forms' image download cache: nothing is downloaded, so it is never used.
    class NoImageCache : IIsolatedStorageFile
    {
        public Task CreateDirectoryAsync(string path) => Task.CompletedTask;

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(false);

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(false);

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => throw new NotSupportedException();

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => throw new NotSupportedException();

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => throw new NotSupportedException();
    }

    // Animation frames: every 16 ms while Forms wants them.
    class PhoneTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer()
        {
            MainLoop loop = Handset.Current.Loop;
            timer = new Timer(_ => loop.Post(__ => SendSignals(16), null), null, 0, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Application.Properties, kept in a file of the app's data folder.
    class PropertyStore : IDeserializer
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), "PropertyStore.json");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            // Values come back as JSON decodes them, whole numbers as long and objects as JSON
            // tokens, not with the types they were saved with.
            IDictionary<string, object> properties = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                : null;
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties));
            return Task.CompletedTask;
        }
    }

    class AppVersionAndBuild : IAppVersionAndBuild
    {
        public string GetVersionNumber() => "1.0";

        public string GetBuildNumber() => Handset.Current.Build;
    }

    class CheckPowerManagment : ICheckPowerManagment
    {
        public bool Check() => false;

        public void Show()
        {
        }
    }

    class CloseApplication : ICloseApplication
    {
        public void closeApplication() => Handset.Current.End();
    }
}
