using System;
using System.IO;
using System.Threading;
using LoyaltyServer;
using Microsoft.AspNetCore.Builder;
using Phone;
using Telvitra.Database;

namespace Telvitra.Tests
{
    // Each test gets the server stand-in on a fresh copy of its data and phones on new data folders.
    public abstract class AppTest : IDisposable
    {
        readonly WebApplication server;
        protected Handset phone;
        protected string dataDir;

        protected AppTest(int protocol = 0)
        {
            server = Server.Start(null, protocol);
        }

        protected static ServerData ServerData => Server.Data;

        // A new phone on a new data folder, or the same phone started again.
        protected string StartPhone(bool samePhone = false, string build = null)
        {
            if (!samePhone || dataDir == null)
                dataDir = Directory.CreateTempSubdirectory("phone").FullName;
            phone = Handset.Start(dataDir, build);
            return phone.Screen;
        }

        // Logs in with a card on the virtual-card path, as a person does, and returns the card page.
        protected string LogIn(string card = "10001", string contact = "3331234567", string field = "Cellulare")
        {
            StartPhone();
            Do("tap bVirtualInfo");
            Do("tap vVirtualLogin");
            Do("type Scheda " + card);
            Do("tap bSchedaSet");
            Do($"type {field} {contact}");
            return Do("tap bAccedi");
        }

        // The app drops a server call made within 400 ms of the previous one.
        protected string Do(string command)
        {
            Thread.Sleep(450);
            return phone.Do(command);
        }

        protected static DBUser StoredUser()
        {
            using (var db = new SqlLiteCtrl())
                return db.GetUserInfo();
        }

        public void Dispose()
        {
            phone?.Quit();
            server.StopAsync().Wait();
        }
    }
}
