/*
 * Display models for a shop and its tablets. ShopView keeps a clone of the shop and wraps each of
 * its tablets in a TabletView. TabletView turns a tablet's points ratio and double-points promo
 * window into display text. ShopView.ToString returns the shop ID, which ShopViewModel uses to
 * match list cells.
 */
using System;
using System.Collections.Generic;
using CoreTransmission.Entities.Responses;

namespace Telvitra.Models
{
    public class TabletView
    {
        public double Ratio { get; set; }

        public DateTime StartPromo { get; set; }

        public DateTime EndPromo { get; set; }

        public string DaysOfWeekPromo { get; set; }

        /// <summary>
        /// Ratio is multiplied by 10 and shown with one decimal; for example, a Ratio of 0.25 gives
        /// 2.5.
        /// </summary>
        public string GetRatioFullString => string.Format("{0:F1} punti erogati ogni 10 euro di spesa", Ratio * 10);

        public string GetRatio => string.Format("{0:F1}", Ratio * 10);

        public string GetPromotion
        {
            get
            {
                string result;
                DateTime Now = DateTime.Now;
                // The window is inclusive at both ends and compared against local time; outside it
                // the no-promotion text is returned.
                if (StartPromo <= Now && Now <= EndPromo)
                {
                    result = $"Promo doppio dei punti valida fino al {EndPromo:dd/MM/yyyy}";
                    // DaysOfWeekPromo must not be null here; an empty string adds no days line.
                    if (DaysOfWeekPromo.Length > 0)
                        result += "\nAttiva nei giorni: " + DaysOfWeekPromo;
                }
                else
                    result = "Nessuna promozione doppio dei punti in corso";
                return result;
            }
        }

        public TabletView(Tablet tablet)
        {
            Ratio = tablet.Ratio;
            StartPromo = tablet.StartPromo;
            EndPromo = tablet.EndPromo;
            DaysOfWeekPromo = tablet.DaysOfWeekPromo;
        }
    }

    public class ShopView : IModelView
    {
        public ShopInfo Shop { get; private set; }
        public List<TabletView> TabletViews { get; private set; }

        public ShopView()
        {

        }

        public ShopView(ShopInfo shopInfo)
        {
            Shop = shopInfo.Clone() as ShopInfo;
            TabletViews = new List<TabletView>();
            // Shop.Tablets is enumerated directly, so it must be non-null; the constructor builds
            // one TabletView per tablet.
            foreach (var t in Shop.Tablets)
            {
                TabletViews.Add(new TabletView(t));
            }
        }

        public override string ToString()
        {
            // Returns the shop ID as text, which ShopViewModel.ExecuteAppearing compares to find
            // the last cell.
            return Shop.ID.ToString();
        }

        public string Title => Shop.Description;

        public string FirstLine => Shop.Type;

        public string SecondLine => Shop.City;

        public string NTablets => Shop.TabCount.ToString();

    }
}
