/*
 * Drives a six-step sign-up wizard in which one step frame is visible at a time. frameIndex
 * selects the step: BtnNext, BtnPrior and GoOnCode move it, and UpdateFrames clamps it to 0..5,
 * rewrites VisibleFrames and raises change notifications for the six visibility properties. The
 * constructor also builds the birth-year list, reads the city list from an embedded CSV resource
 * and reads the privacy HTML from another embedded resource, so all three exist before the page
 * binds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Telvitra.ViewModels
{
    /// <summary>
    /// One row of the embedded city CSV; the parser below does not set BgColor.
    /// </summary>
    public class City
    {
        public string Name { get; set; }
        public string Region { get; set; }
        public string Province { get; set; }
        public Color BgColor { get; set; }
    }

    public class NewUserViewModel : BaseViewModel
    {
        /// <summary>
        /// Entry i is the visibility of step i, in the order of the six *Visible properties below.
        /// </summary>
        readonly bool[] VisibleFrames;
        const int maxFrames = 6;
        int frameIndex = 0;

        List<string> genders = new List<string>();
        public List<string> Years { get; set; }
        public List<string> Genders { get => genders; }

        public bool PrivacyVisible { get => VisibleFrames[0]; }
        public bool NickNameVisible { get => VisibleFrames[1]; }
        public bool YearVisible { get => VisibleFrames[2]; }
        public bool CityVisible { get => VisibleFrames[3]; }
        public bool PhoneVisible { get => VisibleFrames[4]; }
        public bool CodeVisible { get => VisibleFrames[5]; }

        public List<City> Cities { get; set; }
        public ICommand BtnNext { get; }
        public ICommand BtnPrior { get; }

        HtmlWebViewSource htmlPrivacy = new HtmlWebViewSource();
        public HtmlWebViewSource PrivacyHTML { get => htmlPrivacy; }

        public List<CoreTransmission.Entities.Responses.ShopInfo> Shops { get; set; }

        public bool PrivacySet { get; set; } = false;

        public NewUserViewModel()
        {
            Title = "Nuovo utente";
            this.VisibleFrames = new bool[maxFrames];
            // Makes step 0 visible from construction; UpdateFrames below sets the same state with
            // frameIndex 0 and also raises the notifications.
            this.VisibleFrames[0] = true;

            PrepareYears();
            PrepareCities();
            PreparePrivacy();

            UpdateFrames();
            
            BtnNext = new Command(() =>
            {
                ++frameIndex;
                UpdateFrames();
            });
            BtnPrior = new Command(() =>
            {
                --frameIndex;
                UpdateFrames();
            });

            genders.Add("Maschio");
            genders.Add("Femmina");
            genders.Add("Altro");
        }

        public void GoOnCode()
        {
            // Jumps straight to the last step, the one CodeVisible reports.
            frameIndex = 5;
            UpdateFrames();
        }

        private void PreparePrivacy()
        {
            var assembly = typeof(NewUserViewModel).GetTypeInfo().Assembly;
            // GetManifestResourceStream returns null for a name it does not find, and StreamReader
            // then throws, so the resource must be embedded under exactly this name for
            // construction to succeed.
            using (var stream = new StreamReader(assembly.GetManifestResourceStream("Telvitra.Privacy.html")))
            {
                htmlPrivacy.Html = stream.ReadToEnd();
            }
        }

        private void PrepareCities()
        {
            var assembly = typeof(NewUserViewModel).GetTypeInfo().Assembly;
            string csvAllCities = "";
            using (var stream = new StreamReader(assembly.GetManifestResourceStream("Telvitra.comuni.csv")))
            {
                csvAllCities = stream.ReadToEnd();
            }

            // Every line, including any after a final newline, needs at least three
            // semicolon-separated fields (name, region, province); a shorter line throws
            // IndexOutOfRangeException out of the constructor.
            string[] cityLines = csvAllCities.Split('\n');
            Cities = new List<City>();
            foreach (var line in cityLines)
            {
                var items = line.Split(';');
                // Only the province, the last field read, is trimmed, which removes a carriage
                // return left by CRLF line endings.
                var city = new City() { Name = items[0], Region = items[1], Province = items[2].Trim() };
                Cities.Add(city);
            }
        }

        private void PrepareYears()
        {
            Years = new List<string>();
            // With current year Y, the list runs from Y-14 down to Y-99, 86 entries, newest first.
            int year = DateTime.Now.Year;

            for (int i = year - 14; i > year - 100; --i)
            {
                Years.Add(string.Format("{0}", i));
            }
        }

        void UpdateFrames()
        {
            // Clamping makes BtnNext on the last step and BtnPrior on the first step leave the
            // step unchanged.
            if (frameIndex >= maxFrames)
                frameIndex = maxFrames - 1;
            if (frameIndex < 0)
                frameIndex = 0;
            for (int i = 0; i < maxFrames; ++i)
            {
                VisibleFrames[i] = i == frameIndex ? true : false;
            }

            // All six are raised every time, since any step change hides one frame and shows
            // another.
            OnPropertyChanged("PrivacyVisible");
            OnPropertyChanged("NickNameVisible");
            OnPropertyChanged("YearVisible");
            OnPropertyChanged("CityVisible");
            OnPropertyChanged("PhoneVisible");
            OnPropertyChanged("CodeVisible");
        }

    }
}
