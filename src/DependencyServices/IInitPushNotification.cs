/*
 * Contract that initializes push notifications for a given channel ID and name.
 */
using System;

namespace Telvitra.DependencyServices
{
    public interface IInitPushNotification
    {
        void InitNotification(String ChannelID, String ChannelName);
    }
}
