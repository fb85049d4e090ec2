/*
 * Contract for checking and requesting permissions identified by integer type, and for opening the
 * user's permission settings.
 */
using UnityNativePlugins.Permission;

namespace Util
{
	public interface IPermissionHelper
	{
		void Initialize();

		PermissionResult CheckPermission(int permissionType);

		void RequestPermission(int permissionType);

		void OpenUserPermissionSettings();
	}
}
