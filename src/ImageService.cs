/*
 * Fetches images over HTTPS and caches them as Base64 text in the app's key-value preferences,
 * keyed by a name the caller chooses. GetImage checks the cache, and on a miss it downloads the
 * bytes and stores them. Either way it returns what GetFromDisk reads back, so the image it
 * returns always comes from the stored string. One static HttpClient serves every download.
 */
using System.IO;

using Xamarin.Forms;
using System.Threading.Tasks;
using System;
using System.Net.Http;
using Xamarin.Essentials;

namespace Telvitra
{
    static class ImageService
    {
        public static Task<byte[]> DownloadImage(string imageUrl)
        {
            if (!imageUrl.Trim().StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception("iOS and Android Require Https");
            }
            Task<byte[]> ret = _client.GetByteArrayAsync(imageUrl);
            // Blocks the caller for at most 200 ms, then returns the same task even if the
            // download is still running, so awaiting callers still receive the full bytes.
            ret.Wait(200);
            return ret;
        }

        public static void SaveToDisk(string imageFileName, byte[] imageBytes)
        {
            // Writing under an existing name replaces the earlier image.
            Preferences.Set(imageFileName, Convert.ToBase64String(imageBytes));
        }

        public static bool Exist(string imageFileName)
        {
            return Preferences.ContainsKey(imageFileName);
        }

        public static ImageSource GetFromDisk(string imageFileName)
        {
            if (Exist(imageFileName))
            {
                string imageAsBase64String = Preferences.Get(imageFileName, string.Empty);
                // The factory decodes the stored text on each call, so every load gets a fresh
                // stream positioned at the start.
                return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(imageAsBase64String)));
            }

            return null;
        }

        public static async Task<ImageSource> GetImage(string ImageName, string ImageUrl)
        {
            if (Exist(ImageName))
            {
                Console.WriteLine("already saved");
            }
            else
            {
                // If the download throws, nothing is saved and the exception reaches the caller.
                byte[] imageBytes = await DownloadImage(ImageUrl);
                SaveToDisk(ImageName, imageBytes);
            }

            return GetFromDisk(ImageName);
        }

        static readonly HttpClient _client = new HttpClient();
    }
}
