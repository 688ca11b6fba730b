// Stand-in for the phone's Xamarin.Essentials Permissions: a request asks the person through an alert and the answer is remembered.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            internal abstract string Question { get; }
        }

        public class Camera : BasePermission
        {
            internal override string Question => "Consentire all'app di scattare foto e registrare video?";
        }

        public class LocationWhenInUse : BasePermission
        {
            internal override string Question => "Consentire all'app di accedere alla posizione di questo dispositivo?";
        }

        static string Key<TPermission>() => "permission." + typeof(TPermission).Name;

        // Never asked: Unknown; otherwise the remembered answer.
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            string saved = Preferences.Get(Key<TPermission>(), null);
            return Task.FromResult(saved == null ? PermissionStatus.Unknown : (PermissionStatus)Enum.Parse(typeof(PermissionStatus), saved));
        }

        public static async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            if (await CheckStatusAsync<TPermission>() == PermissionStatus.Granted)
            {
                return PermissionStatus.Granted;
            }
            // The system dialog of the real class becomes an alert on the app's main page here, so
            // Application.Current.MainPage must already be set.
            bool allowed = await Application.Current.MainPage.DisplayAlert("Autorizzazione", new TPermission().Question, "Consenti", "Rifiuta");
            var status = allowed ? PermissionStatus.Granted : PermissionStatus.Denied;
            Preferences.Set(Key<TPermission>(), status.ToString());
            return status;
        }
    }
}
