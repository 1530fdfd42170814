/*
 * Sends JSON requests to a web API whose base address is given per instance. Each call builds a
 * fresh `HttpClient` with an Accept header and identifying headers. The app name, version and
 * machine name come from instance fields. The bearer token and user fields come from static
 * fields, which `SignInAsync` fills, so after one successful sign-in every instance sends that
 * session. Responses pass through `EnsureSuccessStatusCode`, which turns known HTTP statuses into
 * `UserMessageException`. `HandleHttpException` maps transport and address errors to user-readable
 * exceptions. Request and response bodies are serialized and deserialized with Newtonsoft.Json.
 */
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Properties;
using SOLRELIO.Sys;
using Newtonsoft.Json;
using Prism.Ioc;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SOLRELIO.GalreVik.Mobile.Common.Web
{
    public class WebApiClient
    {
        /// <summary>
        /// This is checked for emptiness only when a client is created for a request, not in the
        /// constructor.
        /// </summary>
        public readonly string _baseAddress;
        private readonly string _appName;
        private readonly string _appVersion;
        private readonly string _machineName;
        /// <summary>
        /// The static session fields are shared by all instances. They stay null until
        /// `SignInAsync` succeeds, and each later sign-in overwrites them.
        /// </summary>
        private static string _userId;
        private static string _userName;
        private static string _userLang;
        private static string _token;

        #region Constructors

        public WebApiClient(string baseAddress)
        {
            _baseAddress = baseAddress;
            // The readonly fields are still null at this point in every new instance, so this
            // branch runs on every construction.
            if (_appVersion == null)
            {
                var appInfo = ContainerLocator.Container.Resolve<IAppInfo>();
                _appName = appInfo.Name;
                _appVersion = appInfo.Version.ToString();
                // If no `IEnvironmentService` implementation is registered, the null-conditional
                // leaves the machine name null.
                _machineName = DependencyService.Get<IEnvironmentService>()?.MachineName;
            }
        }

        #endregion

        #region Http functions

        public async Task<T> GetAsync<T>(string uri, bool nullOnEntityNotFound = false)
        {
            try
            {
                using var client = CreateHttpClient();
                using var responseMessage = await client.GetAsync(uri);
                // False only when the caller opted in and the 404 body carries code 1004. Any
                // other failure throws.
                var ok = await EnsureSuccessStatusCode(responseMessage, nullOnEntityNotFound);
                // For that not-found case the caller receives default(T), which is null for
                // reference types, instead of an exception.
                if (!ok) return default;
                return JsonConvert.DeserializeObject<T>(await responseMessage.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException ex)
            {
                // Only `HttpRequestException` is mapped here. The `UserMessageException` raised by
                // `EnsureSuccessStatusCode` passes through unchanged.
                throw HandleHttpException(ex);
            }
        }

        public async Task<T> GetAsync<T>(string uri, object model, bool nullOnEntityNotFound = false)
        {
            // This is a GET that carries a JSON body, which needs `SendAsync` with a hand-built
            // request message.
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            // `uri` must be relative so it combines with the client's BaseAddress. An absolute
            // string makes the Uri constructor throw `UriFormatException` here, before the try
            // block.
            using var httpMessage = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(uri, UriKind.Relative),
                Content = content
            };
            try
            {
                using var client = CreateHttpClient();
                using var responseMessage = await client.SendAsync(httpMessage);
                var ok = await EnsureSuccessStatusCode(responseMessage, nullOnEntityNotFound);
                if (!ok) return default;
                return JsonConvert.DeserializeObject<T>(await responseMessage.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException ex)
            {
                throw HandleHttpException(ex);
            }
        }

        public async Task<T> PostAsync<T>(string uri, object model)
        {
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            try
            {
                using var client = CreateHttpClient();
                using var responseMessage = await client.PostAsync(uri, content);
                // With `nullOnEntityNotFound` false the call either returns true or throws, so its
                // result is not needed.
                await EnsureSuccessStatusCode(responseMessage, false);
                return JsonConvert.DeserializeObject<T>(await responseMessage.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException ex)
            {
                throw HandleHttpException(ex);
            }
        }

        public async Task<T> PutAsync<T>(string uri, object model)
        {
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            try
            {
                using var client = CreateHttpClient();
                using var responseMessage = await client.PutAsync(uri, content);
                await EnsureSuccessStatusCode(responseMessage, false);
                return JsonConvert.DeserializeObject<T>(await responseMessage.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException ex)
            {
                throw HandleHttpException(ex);
            }
        }

        public async Task<T> PatchAsync<T>(string uri, object model)
        {
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            try
            {
                using var client = CreateHttpClient();
                using var responseMessage = await client.PatchAsync(uri, content);
                await EnsureSuccessStatusCode(responseMessage, false);
                return JsonConvert.DeserializeObject<T>(await responseMessage.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException ex)
            {
                throw HandleHttpException(ex);
            }
        }

        public async Task<T> DeleteAsync<T>(string uri)
        {
            try
            {
                using var client = CreateHttpClient();
                using var responseMessage = await client.DeleteAsync(uri);
                await EnsureSuccessStatusCode(responseMessage, false);
                return JsonConvert.DeserializeObject<T>(await responseMessage.Content.ReadAsStringAsync());
            }
            catch (HttpRequestException ex)
            {
                throw HandleHttpException(ex);
            }
        }


        private HttpClient CreateHttpClient()
        {
            // An empty base address fails with a user message before any network activity.
            if (_baseAddress.IsEmpty())
            {
                throw new UserMessageException(Resources.ErrEmptyAddress);
            }
            try
            {
                var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // Before sign-in `_token` is null.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
                httpClient.DefaultRequestHeaders.Add("AppName", _appName);
                httpClient.DefaultRequestHeaders.Add("AppVersion", _appVersion);
                httpClient.DefaultRequestHeaders.Add("MachineName", _machineName);
                httpClient.DefaultRequestHeaders.Add("UserId", _userId);
                httpClient.DefaultRequestHeaders.Add("UserName", _userName);
                httpClient.DefaultRequestHeaders.Add("UserLang", _userLang);
                // A malformed address throws `UriFormatException` here. The catch below maps it to
                // the invalid-address message.
                httpClient.BaseAddress = new Uri(_baseAddress);
                return httpClient;
            }
            catch (Exception ex)
            {
                throw HandleHttpException(ex);
            }
        }

        /// <summary>
        /// Sign-in builds its own client without an Authorization header. It sends the given user
        /// name and the current UI language instead of the stored session values.
        /// </summary>
        public async Task<SessionInfo> SignInAsync(string uri, string userName, string password)
        {
            if (_baseAddress.IsEmpty())
            {
                throw new UserMessageException(Resources.ErrEmptyAddress);
            }
            if (uri.IsEmpty())
            {
                throw new UserMessageException(Resources.ErrEmptyAddress);
            }
            try
            {
                var lang = LanguageHelper.GetCurrentLang();
                // Credentials are sent as a JSON object with the properties userName and password.
                var content = new StringContent(JsonConvert.SerializeObject(new { userName, password }), Encoding.UTF8, "application/json"); ;
                using var httpClient = new HttpClient();
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Add("AppName", _appName);
                httpClient.DefaultRequestHeaders.Add("AppVersion", _appVersion);
                httpClient.DefaultRequestHeaders.Add("MachineName", _machineName);
                httpClient.DefaultRequestHeaders.Add("UserName", userName);
                httpClient.DefaultRequestHeaders.Add("UserLang", lang);
                httpClient.BaseAddress = new Uri(_baseAddress);
                using var responseMessage = await httpClient.PostAsync(uri, content);
                // 401 is tested before `EnsureSuccessStatusCode`, so rejected credentials raise
                // the sign-in-failed message instead of the generic unauthorized one.
                if(responseMessage.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    throw new UserMessageException(Resources.SignInFailed);
                }
                await EnsureSuccessStatusCode(responseMessage, false);
                var sessionInfo = JsonConvert.DeserializeObject<SessionInfo>(await responseMessage.Content.ReadAsStringAsync());
                // Stored statically, so every `WebApiClient` created later sends this token and
                // these user headers. A null response body clears them.
                _token = sessionInfo?.Token;
                _userId = sessionInfo?.UserId;
                _userName = sessionInfo?.UserName;
                _userLang = sessionInfo?.UserLang;
                return sessionInfo;
            }
            catch (Exception ex)
            {
                throw HandleHttpException(ex);
            }
        }

        /// <summary>
        /// Formats an exception as a user-friendly meaningful UserMessageException.
        /// </summary>
        private Exception HandleHttpException(Exception ex)
        {
            // The format string receives the specific error text as its argument.
            var errorTemplate = Resources.HttpErrSrvRequest;
            // Network
            if (ex is UriFormatException)
            {
                return new UserMessageException(string.Format(errorTemplate, Resources.ErrInvalidAddress));
            }
            // Transport failures often wrap a `SocketException`. Known error codes get a
            // translated message and keep the code. Unknown codes show the socket message with the
            // code in parentheses. Anything else falls through to a `ServerException` that wraps
            // the original.
            if (ex.InnerException is SocketException innerException)
            {
                var code = innerException.ErrorCode;
                switch (code)
                {
                    case (int)SocketError.AccessDenied: return new UserMessageException(string.Format(errorTemplate, Resources.ErrPermissionDenied), code);
                    case (int)SocketError.Fault: return new UserMessageException(string.Format(errorTemplate, Resources.ErrBadAddress), code);
                    case (int)SocketError.WouldBlock: return new UserMessageException(string.Format(errorTemplate, Resources.ErrResourceUnavailable), code);
                    case (int)SocketError.NetworkDown:
                    case (int)SocketError.NetworkUnreachable:
                    case (int)SocketError.NetworkReset: return new UserMessageException(string.Format(errorTemplate, Resources.ErrNetworkConnection), code);
                    case (int)SocketError.HostNotFound: return new UserMessageException(string.Format(errorTemplate, Resources.ErrServerNotFound), code);
                    default: return new UserMessageException(string.Format(errorTemplate, $"{innerException.Message} ({code})"), code);
                }
            }
            // Unknown network error
            return new ServerException(Resources.ErrApiRequest, ex);
        }

        /// <summary>
        /// Ensures proper exception.
        /// @return Status at success.
        /// </summary>
        private async Task<bool> EnsureSuccessStatusCode(HttpResponseMessage responseMessage, bool nullOnEntityNotFound)
        {
            // Returns true for success statuses and false only for the opted-in 404 case. Every
            // other listed status throws a `UserMessageException`.
            switch (responseMessage.StatusCode)
            {
                case System.Net.HttpStatusCode.NotFound:
                    // For 404 and 400 the body is read and parsed, so the server's own message and
                    // code reach the user.
                    string strCt404 = await responseMessage.Content.ReadAsStringAsync();
                    var response404 = FormatResponse(strCt404, (int)System.Net.HttpStatusCode.NotFound);
                    // The 1004 code is tested only when the caller asked for null on not-found.
                    // Every other 404 throws.
                    if (nullOnEntityNotFound && response404.Code == 1004)
                    {
                        return false;
                    }
                    // The message is the translated not-found prefix followed by the server's
                    // message, and the server's code is attached.
                    throw new UserMessageException($"{Resources.HttpErrNotFound} {response404.Message}", response404.Code);
                case System.Net.HttpStatusCode.BadRequest:
                    string strCt400 = await responseMessage.Content.ReadAsStringAsync();
                    var response400 = FormatResponse(strCt400, (int)System.Net.HttpStatusCode.BadRequest);
                    throw new UserMessageException($"{Resources.HttpErrBadRequest} {response400.Message}", response400.Code);
                case System.Net.HttpStatusCode.Unauthorized:
                case System.Net.HttpStatusCode.Forbidden:
                    throw new UserMessageException(Resources.HttpErrUnauthorized);
                case System.Net.HttpStatusCode.RequestTimeout:
                case System.Net.HttpStatusCode.GatewayTimeout:
                    throw new UserMessageException(Resources.HttpErrTimeout);
                case System.Net.HttpStatusCode.ServiceUnavailable:
                    throw new UserMessageException(Resources.HttpErrServiceUnavailable);
                default:
                    // Any other non-success status, such as 500, throws `HttpRequestException`
                    // here. The request methods' catch blocks then map it through
                    // `HandleHttpException`, which returns a `ServerException` when there is no
                    // inner `SocketException`.
                    responseMessage.EnsureSuccessStatusCode();
                    return true;
            }
        }

        /// <summary>
        /// Builds a `UserResponse` from an error body. A blank body gives the HTTP status code and
        /// a "no error text" message. A JSON body is deserialized as is.
        /// </summary>
        private UserResponse FormatResponse(string jsonOrText, int code)
        {
            if (string.IsNullOrWhiteSpace(jsonOrText))
            {
                return new UserResponse { Code = code, Message = Resources.ErrNoErrorText };
            }
            try
            {
                return JsonConvert.DeserializeObject<UserResponse>(jsonOrText);
            }
            catch (Exception)
            {
                // Deserialize error appeared
            }
            try
            {
                string txt = JsonConvert.DeserializeObject<UserResponse>(jsonOrText).ToString();
                return new UserResponse { Code = code, Message = txt };
            }
            catch (Exception)
            {
                // Deserialize error appeared
            }
            // A body that is not JSON becomes the message unchanged with the HTTP status code. For
            // example, the text "gone" on a 404 gives Code 404 and Message "gone".
            return new UserResponse { Code = code, Message = jsonOrText };
        }

        #endregion
    }
}
