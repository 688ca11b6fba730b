/*
 * Map subclass with no added members, giving the map a type of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Telvitra.UIControls
{
    public class CustomMap : Map
    {
        public CustomMap()
        {
        }
    }
}
