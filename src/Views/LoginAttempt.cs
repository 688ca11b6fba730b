/*
 * Counts failed logins across app restarts by keeping a JSON copy of the count and its start time
 * in the Xamarin.Forms application properties. AddError loads, increments and saves the count;
 * CheckLoginCount loads it and returns false while it is over ten and less than an hour has passed
 * since FirstLogin. Each call reloads from storage, so the Instance object's own properties are
 * not used.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace Telvitra.Views
{
    public class LoginAttempt
    {
        // Shown by the login pages while the hour's lock lasts.
        public const string LockedMessage = "Hai effettuato troppi tentativi. Riprova fra un'ora";

        public int LoginCount { get; set; }

        public DateTime FirstLogin { get; set; }

        static LoginAttempt instance;

        public static LoginAttempt Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoginAttempt();
                }
                return instance;
            }
        }

        public LoginAttempt Load()
        {
            if (Application.Current.Properties.TryGetValue("LOGINGATTEMPT", out object value) && value != null)
            {
                return JsonConvert.DeserializeObject<LoginAttempt>(value as string);
            }
            else
            {
                // Not saved here, so FirstLogin is stored only when AddError or the reset below
                // saves it.
                return new LoginAttempt() { FirstLogin = DateTime.Now, LoginCount = 0 };
            }
        }

        public void Save(LoginAttempt loginAttempt)
        {
            if (loginAttempt != null)
            {
                Application.Current.Properties["LOGINGATTEMPT"] = JsonConvert.SerializeObject(loginAttempt);
            }
        }

        public bool CheckLoginCount()
        {
            int maxLoginAttempts = 10;
            var loginAttempt = Load();
            // Strictly greater, so the lock starts at the eleventh error.
            if (loginAttempt.LoginCount > maxLoginAttempts)
            {
                if (loginAttempt.FirstLogin.AddHours(1) < DateTime.Now)
                {
                    loginAttempt.FirstLogin = DateTime.Now;
                    // Restarting at five means six more errors bring the count back to eleven and
                    // lock it again.
                    loginAttempt.LoginCount = maxLoginAttempts / 2;
                    Save(loginAttempt);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public void AddError()
        {
            var loginAttempt = Load();
            loginAttempt.LoginCount++;
            Save(loginAttempt);
        }
    }
}
