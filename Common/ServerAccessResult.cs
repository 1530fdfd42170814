/*
 * Holds the immutable result of a server-access check, a status and a message, and IsValid is true
 * only for Valid; SignInService builds it with a null message on success.
 */
namespace SOLRELIO.GalreVik.Mobile.Common
{
    public class ServerAccessResult
    {
        public ServerAccessStatus Status { get; private set; }
        public string Message { get; private set; }

        public bool IsValid => Status == ServerAccessStatus.Valid;

        public ServerAccessResult(ServerAccessStatus status, string message)
        {
            Status = status;
            Message = message;
        }
    }
}
