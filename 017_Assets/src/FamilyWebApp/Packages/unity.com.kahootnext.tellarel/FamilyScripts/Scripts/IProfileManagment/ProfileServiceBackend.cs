/*
 * Talks to a REST backend to create, read, list, update and delete the current user's family
 * profiles. Each call builds a URL of the form domain/userId/family[/profileId] and a
 * UnityWebRequest carrying the authenticator's headers, a tracking header and a 10 second timeout.
 * It awaits the request with UniTask and parses the reply with JsonUtility. User id and
 * authenticator are kept current by provider events subscribed in the constructor and detached in
 * Dispose. A failure is logged when it carries an HTTP response, and every failure is rethrown to
 * the caller.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Net.Http;
using Ralvania.Profiles;
using Ralvania.Profiles.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using VALROVIA.Backend.Authenticator;

namespace TellaRel.Profiles
{
    public class ProfileServiceBackend : IProfileService
    {
        private readonly string domain;
        private readonly string xRalvaniaTracking;
        /// <summary>
        /// Starts as the provider's value at construction and is replaced whenever the provider
        /// reports a change, so each request uses the latest id.
        /// </summary>
        private string UserId { get; set; }
        private TellaRel.Login.IAuthenticatorProvider AuthenticatorProvider { get; set; }
        private TellaRel.IUserIdProvider UserIdProvider { get; set; }
        /// <summary>
        /// Stays null until the provider raises OnAuthenticatorSet; every request reads it, so none
        /// can be built before then.
        /// </summary>
        private IAuthenticator Authenticator { get; set; }

        public ProfileServiceBackend(string xRalvaniaTracking, string userDataEndPoint, TellaRel.Login.IAuthenticatorProvider authenticatorProvider, TellaRel.IUserIdProvider userIdProvider)
        {
            this.xRalvaniaTracking = xRalvaniaTracking;
            this.domain = userDataEndPoint;

            AuthenticatorProvider = authenticatorProvider;
            UserIdProvider = userIdProvider;

            AuthenticatorProvider.OnAuthenticatorSet += OnAuthenticatorSet;
            UserIdProvider.OnUserIdModified += OnUserIdModified;

            UserId = UserIdProvider.GetUserIdOrDefault();
        }

        /// <summary>
        /// Virtual so a subclass can change how requests are built; timeout is in seconds, as
        /// UnityWebRequest expects.
        /// </summary>
        protected virtual UnityWebRequest BuildRequest(string url, string method = "GET", int timeout = 10)
        {
            UnityWebRequest request = new UnityWebRequest(url, method);
            BuildHeaders(request);
            request.timeout = timeout;
            return request;
        }

        private void BuildHeaders(UnityWebRequest request)
        {
            Dictionary<string, string> headers = GetHeaders();
            foreach (KeyValuePair<string, string> header in headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }
        }

        public async UniTask<IProfile> Create(string nickname, CancellationToken cancellationToken = default)
        {
            Debug.Log($"Creating profile for {nickname} in the ralvania backend.");

            // With domain D and user u1 this targets D/u1/family; the POST body carries only the
            // nickname.
            string url = BuildUrl(UserId, "family");
            UnityWebRequest request = BuildRequest(url, "POST", 10);

            var byteBody = Encoding.UTF8.GetBytes(GetRequestParametersJson(nickname));
            request.uploadHandler = new UploadHandlerRaw(byteBody) { contentType = "application/json" };
            request.downloadHandler = new DownloadHandlerBuffer();

            try
            {
                // UniTask's ToUniTask throws a UnityWebRequestException for a failed request and
                // OperationCanceledException on cancellation, so reaching the parse step means the
                // request succeeded.
                UnityWebRequest response = await request.SendWebRequest()
                    .ToUniTask(cancellationToken: cancellationToken);

                return JsonUtility.FromJson<Profile>(response.downloadHandler.text);
            }
            catch (Exception exception)
            {
                HandleWeRequestException(exception);
            }

            return null;
        }

        public async UniTask<IProfile> Delete(IProfile profile, CancellationToken cancellationToken = default)
        {
            string url = BuildUrl(UserId, "family", profile.Id);
            UnityWebRequest request = BuildRequest(url, "DELETE", 10);

            try
            {
                // No body is read; on success the same profile object that was passed in is
                // returned.
                await request.SendWebRequest()
                    .ToUniTask(cancellationToken: cancellationToken);

                return profile;
            }
            catch (Exception exception)
            {
                HandleWeRequestException(exception);
            }

            return null;
        }

        public async UniTask<IProfile> Get(string id, CancellationToken cancellationToken = default)
        {
            string url = BuildUrl(UserId, "family", id);
            UnityWebRequest request = BuildRequest(url, "GET", 10);
            request.downloadHandler = new DownloadHandlerBuffer();

            try
            {
                await request.SendWebRequest()
                    .ToUniTask(cancellationToken: cancellationToken);

                return JsonUtility.FromJson<Profile>(request.downloadHandler.text);
            }
            catch (Exception exception)
            {
                HandleWeRequestException(exception);
            }

            return null;
        }

        public async UniTask<IEnumerable<IProfile>> GetProfiles(CancellationToken cancellationToken = default)
        {
            string url = BuildUrl(UserId, "family");
            UnityWebRequest request = BuildRequest(url, "GET", 10);
            request.downloadHandler = new DownloadHandlerBuffer();

            try
            {
                await request.SendWebRequest()
                    .ToUniTask(cancellationToken: cancellationToken);

                // The list reply must be a JSON object with a profiles field, because JsonUtility
                // cannot parse a bare array and maps fields by name.
                return JsonUtility.FromJson<ProfileList>(request.downloadHandler.text).profiles;
            }
            catch (Exception exception)
            {
                HandleWeRequestException(exception);
            }

            return null;
        }

        public async UniTask<IProfile> Update(IProfile profile, CancellationToken cancellationToken = default)
        {
            string url = BuildUrl(UserId, "family", profile.Id);
            UnityWebRequest request = BuildRequest(url, "PUT", 10);

            // Only the nickname is sent, as in Create; other profile fields are not uploaded.
            var byteBody = Encoding.UTF8.GetBytes(GetRequestParametersJson(profile.Nickname));
            request.uploadHandler = new UploadHandlerRaw(byteBody) { contentType = "application/json" };
            request.downloadHandler = new DownloadHandlerBuffer();

            try
            {
                UnityWebRequest response = await request.SendWebRequest()
                    .ToUniTask(cancellationToken: cancellationToken);

                return JsonUtility.FromJson<Profile>(response.downloadHandler.text);
            }
            catch (Exception exception)
            {
                HandleWeRequestException(exception);
            }

            return null;
        }

        private void OnAuthenticatorSet(IAuthenticator authenticator)
        {
            Authenticator = authenticator;
        }

        private void OnUserIdModified(string userId)
        {
            UserId = userId;
        }

        private Dictionary<string, string> GetHeaders()
        {
            var headers = new Dictionary<string, string>();
            // The authenticator fills its headers first; Dictionary.Add then throws
            // ArgumentException if it already set a header with the tracking key.
            Authenticator.AuthenticateRequestHeaders(headers);
            headers.Add("X-Ralvania-Tracking", xRalvaniaTracking);
            return headers;
        }

        private string GetRequestParametersJson(string nickname)
        {
            // JsonConvert.ToString quotes and escapes the value, so nickname Ann gives
            // {"nickname":"Ann"} and null gives an empty string value.
            string bodyJsonString = "{\"nickname\":" + JsonConvert.ToString(nickname ?? string.Empty) + "}";
            return bodyJsonString;
        }

        /// <summary>
        /// Joins the domain and route parts with slashes without trimming, e.g. domain D with (u1,
        /// family, p7) gives D/u1/family/p7; a trailing slash on the domain would be doubled.
        /// </summary>
        private string BuildUrl(params string[] route)
        {
            List<string> urlRoute = new List<string>() { domain };
            urlRoute.AddRange(route);
            return string.Join("/", urlRoute.ToArray());
        }

        /// <summary>
        /// For a UnityWebRequestException it logs the error text, the response code as an
        /// HttpStatusCode name (404 shows as NotFound) and the response text, then rethrows; any
        /// other exception, cancellation included, is rethrown unlogged. Since it never returns
        /// normally, every failure reaches the caller's await.
        /// </summary>
        private static void HandleWeRequestException(Exception exception)
        {
            if (exception is Cysharp.Threading.Tasks.UnityWebRequestException uwrException)
            {
                var statusCode = (System.Net.HttpStatusCode)Convert.ToInt32(uwrException.ResponseCode);

                Debug.LogException(new Exception("Error" + uwrException.Error + " | StatusCode : " + statusCode + " | Description : " + uwrException.Text));

                throw exception;
            }

            throw exception;
        }

        /// <summary>
        /// Detaches the provider event handlers; until this runs, the providers hold references to
        /// this instance.
        /// </summary>
        public void Dispose()
        {
            AuthenticatorProvider.OnAuthenticatorSet -= OnAuthenticatorSet;
            UserIdProvider.OnUserIdModified -= OnUserIdModified;
        }
    }

    /// <summary>
    /// Wrapper matching the list endpoint's JSON shape for JsonUtility.
    /// </summary>
    [Serializable]
    public class ProfileList
    {
        public List<Profile> profiles;
    }
}
