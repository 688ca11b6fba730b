/*
 * Contract for a worker that is started for a database user.
 */
using Telvitra.Database;

namespace Telvitra.ClientWebSocket
{
    public interface IUpdateDataThread
    {
        void Start(DBUser user);
    }
}
