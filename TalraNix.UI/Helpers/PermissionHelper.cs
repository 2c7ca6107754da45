/*
 * Runs an action that needs a device permission: checks the permission, asks the user for it when
 * it is not granted yet, then runs the granted or the denied action.
 */
namespace TalraNix.UI.Helpers
{
    using System;
    using System.Threading.Tasks;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;

    public static class PermissionHelper
    {
        /// <summary>
        /// onRationale (may be null) runs before the user is asked, to tell why the permission is needed.
        /// </summary>
        public static async Task CheckAndRequestPermision(Permission permission, Func<Task> onGranted, Func<Task> onDenied, Func<Task> onRationale)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                if (onRationale != null)
                {
                    await onRationale();
                }
                var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                status = results[permission];
            }

            if (status == PermissionStatus.Granted)
            {
                await onGranted();
            }
            else
            {
                await onDenied();
            }
        }
    }
}
