/*
 * Edits the items of one shopping list, chosen by the list ID given to the constructor, in an
 * observable collection bound to the page. Loading fills the collection from BuyListItemDataStore,
 * and saving maps every row to a DBBuyListItem and hands the whole list to UpdateDataThread. The
 * base IsBusy flag keeps load and save from overlapping. loadFailed blocks saves after a failed
 * load, and DeleteAll clears memory and store, saves the empty list and reloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Telvitra.Models;
using Telvitra.Services;
using Xamarin.Forms;

namespace Telvitra.ViewModels
{
    public class BuyListItemViewModel : BaseViewModel
    {
        private readonly long IDList;

        public ObservableCollection<Models.BuyListItem> BuyItems { get; set; }
        public Command LoadListItemsCommand { get; set; }
        public Command SaveListItemsCommand { get; set; }
        public Command DeleteItemCommand { get; set; }
        public BuyListItemDataStore DataStore = new BuyListItemDataStore();

        private int maxIDItems;
        // Set when the last load failed: the rows shown are not the stored ones.
        private bool loadFailed;

        /// <summary>
        /// New rows get a fresh GUID string as ID, which ExecuteDeleteItemCommand later matches on,
        /// and this list's ID as IDShop.
        /// </summary>
        public void AddNewItem()
        {
            BuyItems.Add(new BuyListItem()
            {
                Completed = false,
                FirstLine = "Descrizione",
                Title = "",
                IDShop = IDList,
                ID = Guid.NewGuid().ToString(),
            });
        }

        public BuyListItemViewModel(long IDList)
        {
            Title = "Lista della spesa";
            BuyItems = new ObservableCollection<Models.BuyListItem>();
            this.IDList = IDList;

            LoadListItemsCommand = new Command(async () => await ExecuteLoadListItemsCommand());
            SaveListItemsCommand = new Command(() => ExecuteSaveListItemsCommand());
            DeleteItemCommand = new Command(async (object id) => await ExecuteDeleteItemCommand(id));
        }

        /// <summary>
        /// Removes only the first row whose ID equals the string parameter. A null, empty or
        /// unmatched ID leaves the collection unchanged, and the empty catch absorbs a failed cast.
        /// The removal stays in memory until the next save.
        /// </summary>
        Task ExecuteDeleteItemCommand(object id)
        {
            try
            {
                string itemID = (string)id;
                if (!string.IsNullOrEmpty(itemID))
                {
                    for (int i = 0; i < BuyItems.Count; ++i)
                    {
                        if (BuyItems.ElementAt(i).ID == itemID)
                        {
                            BuyItems.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// async void, so callers cannot await it and the reload may finish after control has
        /// returned to them.
        /// </summary>
        public async void DeleteAll()
        {
            BuyItems.Clear();
            DataStore.DeleteAll();
            // Reset so the save below is not skipped by a flag left from an earlier failed load.
            loadFailed = false;

            // Saving right after Clear hands over an empty list for IDList; the reload then shows
            // what the store returns.
            ExecuteSaveListItemsCommand();
            await ExecuteLoadListItemsCommand();
        }

        void ExecuteSaveListItemsCommand()
        {
            // A save requested while a load is running is dropped rather than queued.
            if (IsBusy || loadFailed)
                return;

            IsBusy = true;
            try
            {
                // Only ID, Completed, Title (stored as Description) and IDShop are copied, so
                // FirstLine is not part of the stored row.
                List<DBBuyListItem> items = new List<DBBuyListItem>();
                foreach (var item in BuyItems)
                {
                    items.Add(new DBBuyListItem()
                    {
                        ID = item.ID,
                        Completed = item.Completed,
                        Description = item.Title,
                        IDShop = item.IDShop
                    });
                }

                // The complete list is passed each time, so rows removed from BuyItems are absent
                // from what is handed over.
                UpdateDataThread.Instance.SaveBuyListItem(IDList, items);
            }
            catch { }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ExecuteLoadListItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Cleared at the start so that a successful reload enables saving again.
                loadFailed = false;
                BuyItems.Clear();
                // If this throws, the outer catch sets loadFailed and BuyItems stays empty,
                // because it was cleared before the await.
                var items = await DataStore.GetItemsAsync(IDList);
                foreach (var item in items)
                {
                    try
                    {
                        BuyItems.Add(item);
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { loadFailed = true; }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
