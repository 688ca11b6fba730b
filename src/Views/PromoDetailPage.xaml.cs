/*
 * Shows a promotion's details with one image for each of its image URLs. Either constructor stores
 * the promotion, makes an ItemDetailViewModel the binding context, and then calls
 * LoadBitmapCollection, which adds the images to StackRoot. Tapping an image opens a copy of it on
 * a new page inside a PinchToZoomContainer.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Telvitra.ViewModels;
using Telvitra.Models;

namespace Telvitra.Views
{
    [DesignTimeVisible(false)]
    public partial class PromoDetailPage : ContentPage
    {
        ItemDetailViewModel viewModel;
        PromotionView promotionView;
        public PromoDetailPage(ItemDetailViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
            // If Item is not a PromotionView, this is null, so the image loop throws and its empty
            // catch leaves the page without images.
            promotionView = viewModel.Item as PromotionView;

            LoadBitmapCollection();
        }

        public PromoDetailPage(PromotionView viewModel)
        {
            InitializeComponent();
            promotionView = viewModel;
            // Wraps the promotion so binding works the same as with the other constructor.
            BindingContext = this.viewModel = new ItemDetailViewModel(viewModel);

            LoadBitmapCollection();
        }

        async void LoadBitmapCollection()
        {
            // One recognizer is shared by every image, and the sender tells which image was
            // tapped.
            TapGestureRecognizer clickRec = new TapGestureRecognizer();

            clickRec.Tapped += (s, e) =>
            {
                Image tappedImage = (Image)s;

                // A new Image is built, so the tapped one stays in StackRoot.
                Image zoomImage = new Image();
                zoomImage.Source = tappedImage.Source;

                if (tappedImage.Parent.ClassId != "full")
                {
                    PinchToZoomContainer pinchContainer = new PinchToZoomContainer();
                    pinchContainer.Content = zoomImage;
                    // The minimum size is twice the new image's current width and height.
                    pinchContainer.MinimumWidthRequest = zoomImage.Width * 2;
                    pinchContainer.MinimumHeightRequest = zoomImage.Height * 2;

                    ContentPage zoomedImgPage = new ContentPage { Content = pinchContainer, ClassId="full" };

                    // On iOS the page is pushed onto the navigation stack, and on other platforms
                    // it is shown modally.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        Navigation.PushAsync(zoomedImgPage);
                    }
                    else
                    {
                        Navigation.PushModalAsync(zoomedImgPage);
                    }
                }
            };

            // Any exception is swallowed, such as a malformed URL in the Uri constructor, and
            // images added before it remain.
            try
            {
                //foreach della lista di stringhe presenti su Promozione.

                foreach (var img in promotionView.Promotion.PromoImages)
                {
                    Image imgItem = new Image();
                    imgItem.Source = ImageSource.FromUri(new Uri(img));
                    imgItem.HeightRequest = 500d;
                    imgItem.GestureRecognizers.Add(clickRec);

                    StackRoot.Children.Add(imgItem);
                }
            }
            catch { }
        }

    }
}
