/*
 * Drives the shops map and list of a simulated phone through text commands, where each Do call
 * returns the resulting screen as text. OpenMap takes the menu route, confirms two prompts and
 * returns the map screen. The first test positions the phone with the PHONE_GPS environment
 * variable only while the map opens, then follows the list into one shop's page. The second test
 * holds a lock on ServerData while the list opens, then checks the city filter.
 */
using System;
using Xunit;

namespace Telvitra.Tests
{
    public class ShopsTests : AppTest
    {
        // Opens the shops map from the menu, answering the notice and the location permission.
        string OpenMap()
        {
            Do("menu 1");
            Do("answer yes");
            return Do("answer yes");
        }

        [Fact]
        public void MapShowsThePinsAroundTheGpsAndAShopShowsItsTablets()
        {
            LogIn();
            // The map centre and the nearby pins in the next assertions depend on this position.
            Environment.SetEnvironmentVariable("PHONE_GPS", "45.46,9.19");
            try
            {
                string screen = OpenMap();
                Assert.Contains("4 pins, centre 45.46, 9.19, 20 km", screen);
                Assert.Contains("pin: Telvitra Milano Centro, Via Torino 21 - Milano (45.4613, 9.1859)", screen);
            }
            finally
            {
                // Cleared in finally so a failed assertion cannot leave the position set for later
                // tests.
                Environment.SetEnvironmentVariable("PHONE_GPS", null);
            }
            Do("tap Lista");
            // Selecting index 0 of the list opens that shop's ShopInfoPage.
            string info = Do("select ItemsListView 0");
            Assert.Contains("=== ShopInfoPage: Telvitra Milano Centro", info);
            Assert.Contains("Label: 1.0", info);
            Assert.Contains("Promo doppio dei punti valida fino al 31/12/2030", info);
            Assert.Contains("Attiva nei giorni: Sabato, Domenica", info);
            Assert.Contains("Nessuna promozione doppio dei punti in corso", info);

            // With the variable cleared, reopening the map still shows 4 pins but a different
            // centre and a 200 km radius.
            Do("menu 2");
            Assert.Contains("4 pins, centre 37.63, 13.926, 200 km", Do("menu 1"));
        }

        [Fact]
        public void CityFilterNarrowsTheList()
        {
            LogIn();
            // The list is opened while the server still holds back the map's shops.
            lock (ServerData)
            {
                OpenMap();
                Do("tap Lista");
            }
            // Once the lock is released the list has all 4 shops, and the phone must have recorded
            // no errors.
            Assert.Contains("ItemsListView: 4 items", Do("show"));
            Assert.Empty(phone.Errors);
            // The test expects the search to ignore the surrounding spaces and the letter case, so
            // " MIL " matches the 2 Milano shops and no Roma shop.
            Do("type CitySearch  MIL ");
            string screen = Do("tap Cerca");
            Assert.Contains("ItemsListView: 2 items", screen);
            Assert.Contains("Telvitra Milano Navigli", screen);
            Assert.DoesNotContain("Roma", screen);
            Do("type CitySearch Torino");
            Assert.Contains("ItemsListView: 0 items", Do("tap Cerca"));
            // An empty search brings back all 4 shops.
            Do("type CitySearch");
            Assert.Contains("ItemsListView: 4 items", Do("tap Cerca"));
        }
    }
}
