/*
 * Gives view models change notification. Every property setter goes through SetProperty, which
 * stores the value and raises PropertyChanged only when the value actually differs. ShowNoElements
 * derives the two empty-list properties from a count.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telvitra.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        string noItemsAvailableString = string.Empty;
        public string NoItemsAvailableString
        {
            get { return noItemsAvailableString; }
            set { SetProperty(ref noItemsAvailableString, value); }
        }

        bool noItemsIsVisible = false;
        public bool NoItemsIsVisible
        {
            get { return noItemsIsVisible; }
            set { SetProperty(ref noItemsIsVisible, value); }
        }

        double noItemsHeight = 0;
        public double NoItemsHeight
        {
            get { return noItemsHeight; }
            set { SetProperty(ref noItemsHeight, value); }
        }

        /// <summary>
        /// The empty-list text shows only when there are no items.
        /// </summary>
        public void ShowNoElements(int count)
        {
            NoItemsIsVisible = count == 0;
            // With a count of 0, NoItemsIsVisible is true and the height is -1; with a count of 3,
            // NoItemsIsVisible is false and the height is 0.
            NoItemsHeight = count == 0 ? -1 : 0;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so IsBusy's setter raises the
        /// event for "IsBusy". The return value tells the caller whether anything changed.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            // Assigning a property its current value returns false here and raises no event.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
