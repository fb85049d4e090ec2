using UnityNativePlugins.DeviceSupport;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// Asks the native device-support plugin which features the device has.
    /// </summary>
    public class DeviceSupportHelper : global::Util.IDeviceSupportHelper
    {
        private DeviceSupportFacade deviceSupportFacade;

        public void Initialize()
        {
            // Must be called before CheckFeature, which uses the facade without a null check.
            deviceSupportFacade = DeviceSupportFacade.GetInstance();
        }

        public bool CheckFeature(Feature feature)
        {
            return deviceSupportFacade.CheckFeature(feature);
        }
    }
}
