/*
 * Gives the device a stable identifier: the first read generates a new GUID and stores it in
 * platform settings, and later reads return the stored value.
 */
using System;

namespace PriteLix.Engagement.Common
{
    public static class DeviceIdentificationService
    {
        private const string DeviceIdKey = "DeviceId";

        public static string UniqueId
        {
            get
            {
                var uniqueId = PlatformService.ReadSetting(DeviceIdKey, string.Empty);
                if (string.IsNullOrEmpty(uniqueId))
                {
                    uniqueId = Guid.NewGuid().ToString();
                    PlatformService.WriteSetting(DeviceIdKey, uniqueId);
                }
                return uniqueId;
            }
        }
    }
}
