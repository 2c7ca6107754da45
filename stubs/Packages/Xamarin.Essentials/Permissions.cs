/*
 * Stand-in for the Xamarin.Essentials package (its build for this machine throws off a device): only
 * the location permission the map page checks and requests. The user's answer is the setting
 * CYVITEC_PERMISSIONS (granted, denied or unknown; granted when unset), as a phone's settings would
 * give it.
 */
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        public class LocationAlways
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : new()
        {
            return Task.FromResult(Status());
        }

        /// <summary>
        /// The user answers the request as the setting says.
        /// </summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : new()
        {
            return Task.FromResult(Status());
        }

        private static PermissionStatus Status()
        {
            return Enum.TryParse(Environment.GetEnvironmentVariable("CYVITEC_PERMISSIONS"), true, out PermissionStatus status) ? status : PermissionStatus.Granted;
        }
    }
}
