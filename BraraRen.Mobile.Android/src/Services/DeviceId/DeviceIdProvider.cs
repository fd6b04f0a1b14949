/*
 * Returns the device identifier by reading Settings.Secure.ANDROID_ID through the application's
 * content resolver. Nothing is cached, so each call queries the platform again.
 */
using System;
using Android.App;
using Android.Provider;
using BraraRen.Mobile.Core.Services;
using BraraRen.Mobile.Core.Services.Core.DeviceId;

namespace BraraRen.Mobile.Android.Services.DeviceId
{
    public class DeviceIdProvider : Core.Services.ServiceBase<DeviceIdProvider>, IDeviceIdProvider
    {
        public DeviceIdProvider(Lazy<Serilog.ILogger> loggerFactory) : base(loggerFactory)
        {
        }

        public string GetDeviceId()
        {
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
    }
}
