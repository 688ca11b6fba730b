/*
 * Cell model for a promotion. It keeps the promotion's Clone() and wraps each image URL in a
 * PromoImage. It derives visibility flags and text lines from the promotion, and it offers a
 * command that opens a URL with the Xamarin.Essentials launcher.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CoreTransmission.Entities.Responses;
using Telvitra.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Telvitra.Models
{
    public class PromotionView : IModelView
    {
        public Promotion Promotion { get; private set; }

        public Command ClickCommand { get; set; }

        private readonly List<PromoImage> promoImages = new List<PromoImage>();

        public PromotionView()
        {
        }

        public PromotionView(Promotion promotion)
        {
            Promotion = promotion.Clone() as Promotion;
            // Images are read from the promotion passed in, not from the clone; a null list leaves
            // promoImages empty, so CanShowPromoImages is false.
            if (promotion.PromoImages != null)
            {
                foreach (var p in promotion.PromoImages)
                    promoImages.Add(new PromoImage() { URLImage = p });
            }

            // The command parameter is used as the URL; a parameter that is not a string becomes
            // null through the as cast.
            ClickCommand = new Command(async (url) => await LoadDetails(url as string));
        }

        public async Task LoadDetails(string url)
        {
            await Launcher.TryOpenAsync(url);
        }

        public string FirstLine => HtmlDetector.FormatURL(Promotion.Descrizione);

        /// <summary>
        /// Short date pattern of the current culture.
        /// </summary>
        public string Upto => Promotion.DateTo.ToString("d");

        /// <summary>
        /// Year 1 is DateTime's default value, so a promotion with no end date gets an empty line
        /// instead of a validity date.
        /// </summary>
        public string SecondLine => Promotion.DateTo.Year == 1 ? "" : "Valido fino al " + Upto;

        public string Title => "Promozione";

        public bool CanShowPromoURL => !string.IsNullOrEmpty(Promotion.PromoURL);

        public bool CanShowPromoImage => !string.IsNullOrEmpty(Promotion.PromoImage);

        public bool CanShowPromoImages => promoImages.Count > 0;

        public List<PromoImage> PromoImages => promoImages;

        /// <summary>
        /// Zero or negative points give an empty string.
        /// </summary>
        public string PointWon => Promotion.PuntiVinti > 0 ? $"Punti da vincere: {Promotion.PuntiVinti}" : "";

    }
}
