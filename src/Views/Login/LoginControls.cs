using Xamarin.Forms;

namespace Telvitra.Views.Login
{
    /// <summary>
    /// Card number field of the login page; the phone's renderer gives it its look.
    /// </summary>
    public class UsernameEntry : Entry
    {
    }

    /// <summary>
    /// Contact field of the login page: it holds the phone number.
    /// </summary>
    public class PasswordEntry : Entry
    {
    }

    public class LoginButton : Button
    {
    }
}
