/*
 * Signs in, re-signs in and checks the server endpoint, exposing the resulting user context;
 * ServerAccessStatus names a valid server, a version mismatch or an error.
 */
using System.Threading.Tasks;

using SOLRELIO.GalreVik.Mobile.Common.Models;

namespace SOLRELIO.GalreVik.Mobile.Common
{
    public interface ISignInService
    {
        IMyAppContext AppContext { get; }

        Task<ServerAccessResult> ValidateEndPointUrl();

        Task<bool> TryResignInAsync();
        Task<bool> TrySignInAsync(string userName, string password);
    }

    public enum ServerAccessStatus
    {
        Valid,
        BadVersion,
        Error
    }
}
