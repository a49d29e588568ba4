/*
 * Passes push-notification handle reads and client registration straight to the platform
 * implementation.
 */
namespace PriteLix.Engagement.Common
{
    public static class PushNotificationService
    {
        public static string PushNotificationHandle
        {
            get { return PlatformService.GetPushNotificationHandle(); }
        }

        public static void RegisterPushNotificationClient()
        {
            PlatformService.RegisterPushNotificationClient();
        }
    }
}
