/*
 * SQLite row for the BuyLists table, one per buy list, holding its name and description under the
 * ID primary key.
 */
using SQLite;
using Xamarin.Forms;

namespace Telvitra.Database
{
    [Table("BuyLists")]
    public class DBBuyLists
    {
        [PrimaryKey] public long ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public DBBuyLists()
        {
        }
    }
}
