/*
 * Store for access and refresh tokens. DataManager uses RefreshTokenAsync and the two setters to
 * retry a service call once after an UnauthorizedException, reading access_token and refresh_token
 * from the result.
 */
using TalraNix.Communication.Models;
using System.Threading.Tasks;

namespace TalraNix.Core.Interfaces
{
    public interface IToken
    {
        Task<string> GetUserTokenAsync(bool checkPersistentIfNull = true);

        Task SetUserTokenAsync(string token, bool saveToPersistent = true);

        Task<string> GetRefreshTokenAsync(bool checkPersistentIfNull = true);

        Task SetRefreshTokenAsync(string token, bool saveToPersistent = true);

        LoginIdentityServiceResult RefreshToken();

        Task<LoginIdentityServiceResult> RefreshTokenAsync();
    }
}
