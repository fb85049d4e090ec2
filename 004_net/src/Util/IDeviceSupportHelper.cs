/*
 * Contract for initializing a helper and asking whether a device Feature is supported.
 */
using UnityNativePlugins.DeviceSupport;

namespace Util
{
	public interface IDeviceSupportHelper
	{
		void Initialize();

		bool CheckFeature(Feature feature);
	}
}
