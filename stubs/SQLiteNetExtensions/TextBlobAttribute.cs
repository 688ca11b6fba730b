// Stand-in for SQLiteNetExtensions' TextBlobAttribute: sqlite-net skips the marked property (it is an IgnoreAttribute).
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    public class TextBlobAttribute : IgnoreAttribute
    {
        // textProperty names the column the real library would fill; the app reads no such column.
        public TextBlobAttribute(string textProperty)
        {
        }
    }
}
