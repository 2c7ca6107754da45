/*
 * Stand-in for the Plugin.Permissions package, which no registry serves: the permission kinds the
 * feedback page (CyviTec.Feedback) asks for and the check and request that TalraNix's PermissionHelper makes.
 * A permission is unknown until it has been requested; the request is answered as the user would
 * by the environment variable CYVITEC_PERMISSIONS ("denied" refuses every permission, anything
 * else or unset grants it), and the answer is kept for later checks, as a device does.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new AnsweredPermissions();

        private class AnsweredPermissions : IPermissions
        {
            private readonly Dictionary<Permission, PermissionStatus> _answers = new Dictionary<Permission, PermissionStatus>();

            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            {
                lock (_answers)
                {
                    return Task.FromResult(_answers.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
                }
            }

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var status = System.Environment.GetEnvironmentVariable("CYVITEC_PERMISSIONS") == "denied" ? PermissionStatus.Denied : PermissionStatus.Granted;
                var results = new Dictionary<Permission, PermissionStatus>();
                lock (_answers)
                {
                    foreach (var permission in permissions)
                    {
                        _answers[permission] = status;
                        results[permission] = status;
                    }
                }
                return Task.FromResult(results);
            }
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }

    public enum Permission
    {
        Camera,
        Storage
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }
}
