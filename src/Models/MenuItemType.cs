/*
 * Menu entries; their declaration order sets the integer values 0 to 8.
 */
namespace Telvitra.Models
{
    public enum MenuItemType
    {
        TelvitraInfo,
        Scheda,
        Codici,
        Esercenti,
        Catalogo,
        BuyList,
        OtherCards,
        Notifiche,
        About
    }
}
