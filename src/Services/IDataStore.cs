/*
 * Async read store: fetch one item by long id, or fetch all items with an optional forced refresh.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvitra.Services
{
    public interface IDataStore<T>
    {       
        Task<T> GetItemAsync(long id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
