using Telvitra.Views;

namespace Telvitra.ViewModels
{
    /// <summary>
    /// The logged-in user's pages: the main page is created once and reused.
    /// </summary>
    public class UserModel
    {
        static UserModel instance;
        public static UserModel Instance => instance ?? (instance = new UserModel());

        MainPage mainPage;
        public MainPage MainPage => mainPage ?? (mainPage = new MainPage());

        public SchedaPage SchedaPage { get; set; }
    }
}
