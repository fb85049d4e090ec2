/*
 * Wraps the native PermissionFacade. Initialize must run first: it fetches the facade and
 * subscribes to its result event, and after that the check, request and settings calls are
 * forwarded to it. Each result arrives as one string. OnPermissionResult splits that string into a
 * permission type number and a PermissionResult, then re-dispatches them on the injected signal.
 */
using System;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using UnityNativePlugins.Permission;

namespace Assets.Scripts.Util
{
    public class PermissionHelper : global::Util.IPermissionHelper
    {
        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public PermissionResultSignal permissionResultSignal{get; set;}

        private PermissionFacade permissionFacade;

        public void Initialize()
        {
            permissionFacade = PermissionFacade.GetInstance();
            permissionFacade.OnResult += this.OnPermissionResult;
        }

        public PermissionResult CheckPermission(int permissionType)
        {
            return permissionFacade.CheckPermission(permissionType);
        }

        public void RequestPermission(int permissionType)
        {
            permissionFacade.RequestPermission(permissionType);
        }

        public void OpenUserPermissionSettings()
        {
            permissionFacade.OpenUserPermissionSettings();
        }

        private void OnPermissionResult(string result)
        {
            string[] tmp = result.Split('|');
            // The input must hold exactly one '|', as in "3|Name"; any other part count is logged
            // and dropped without a dispatch.
            if (tmp.Length != 2)
            {
                logger.E("Invalid Permission Result! " + result);
                return;
            }

            int permissionType = Int32.Parse(tmp[0]);
            PermissionResult permResult = (PermissionResult) Enum.Parse(typeof(PermissionResult), tmp[1]);

            permissionResultSignal.Dispatch(permissionType, permResult);
        }
    }
}
