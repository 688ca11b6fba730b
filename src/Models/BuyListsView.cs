/*
 * Cell model for one buy list: tapping it runs ShowListCommand, which asks the owning
 * BuyListMainPage to open the list whose ID is passed as the command parameter.
 */
using Telvitra.Database;
using Telvitra.Views;
using System;
using Xamarin.Forms;

namespace Telvitra.Models
{
    public class BuyListsView : IModelView
    {
        public BuyListsView()
        {
            ShowListCommand = new Command((id) => ExecuteShowListsCommand(id));
        }


        /// <summary>
        /// The parameter is unboxed straight to long, so it must be a boxed long; a negative ID or
        /// a null page does nothing.
        /// </summary>
        private void ExecuteShowListsCommand(object id)
        {
            long Id = (long)id;
            if (Id >= 0)
                ListMainPage?.ShowList(Id);
        }


        public Command ShowListCommand { get; set; }

        public long ID { get; set; }

        public BuyListMainPage ListMainPage { get; set; }

        /// <summary>
        /// The button caption reuses FirstLine, which BuyListsDataStore fills with the list
        /// description.
        /// </summary>
        public string ButtonText
        {
            get
            {
                return this.FirstLine;
            }
        }

        public String Title { get; set; }

        public string FirstLine { get; set; }

        public string SecondLine { get; set; }

    }
}
