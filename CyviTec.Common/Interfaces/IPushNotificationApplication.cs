/*
 * Implemented by the application: asks the platform head to subscribe the device to push
 * notifications.
 */
namespace CyviTec.Common.Interfaces
{
    public interface IPushNotificationApplication
    {
        void RaisePushNotificationSubscriptionRequest();
    }
}
