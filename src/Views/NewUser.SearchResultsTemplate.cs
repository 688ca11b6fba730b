/*
 * Builds the list-cell template for search results. The factory runs once for each cell, and each
 * cell is a ViewCell holding a vertically centred stack with one small black label. That label
 * shows the item's Name, which is resolved against the cell's binding context.
 */
using Xamarin.Forms;

namespace Telvitra.Views
{
    public partial class NewUser : ContentPage
    {
        private static DataTemplate CreateSearchResultsTemplate()
        {
            return new DataTemplate(() =>
            {
                Label nameLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.Black };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetValue(View.MarginProperty, new Thickness(0, 0));

                StackLayout stackLayout = new StackLayout();
                stackLayout.VerticalOptions = LayoutOptions.Center;
                stackLayout.Children.Add(nameLabel);

                // Return an assembled ViewCell.
                return new ViewCell
                {
                    View = stackLayout
                };
            });
        }
    }
}
