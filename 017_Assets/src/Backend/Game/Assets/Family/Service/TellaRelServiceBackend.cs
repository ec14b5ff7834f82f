    /*
     * Wraps the game's backend HTTP traffic: account email and user data, username checks, plan
     * listings with discounts, student-pass redemption, app report upload, purchase receipts, a
     * device-secret token exchange and subtitle loading from streaming playlists. Each request
     * gets a fresh header dictionary with the tracking header, plus an authorization header when
     * the call acts for the signed-in user. The request goes through ObservableWebRequest or
     * RequestBuilder, errors pass through handlers that log and rethrow or map them to domain
     * exceptions, and bodies are parsed with JsonUtility or Newtonsoft. The authenticator arrives
     * later through the provider's event, and Dispose detaches that handler.
     */
    using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using TellaRel.Login;
using TellaRel.StudentPass;
using Ralvania.OAuth;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using VALROVIA.Backend.Authenticator;

namespace TellaRel.Service
{
    public class TellaRelServiceBackend : ITellaRelService, IDisposable
    {
        /// <summary>
        /// Supplies the base URLs the constructor copies into private properties, so the settings
        /// object itself is not kept after construction.
        /// </summary>
        public interface IEndPointSettings
        {
            string AuthenticateEndPoint { get; }
            string UserDataEndPoint { get; }
            string FeatureCouponEndPoint { get; }
            string SendReceiptEndPoint { get; }
            string PlansEndPoint { get; }
            string TokenEndPoint { get; }
            string UsernameAvailableEndPoint { get; }
        }

        /// <summary>
        /// Passed to StubUserService and to RequestBuilder in the token exchange; the
        /// ObservableWebRequest calls in this class are not given it.
        /// </summary>
        private readonly int timeout;

        private string AuthenticateEndPoint { get; set; }
        private string UserDataEndPoint { get; set; }
        private string FeatureCouponEndPoint { get; set; }
        private string SendReceiptEndPoint { get; set; }
        private string PlansEndPoint { get; set; }
        private string TokenEndPoint { get; set; }
        private string UsernameAvailableEndPoint { get; set; }
        /// <summary>
        /// Value sent as the tracking header on every request built here, copied once from the
        /// constructor argument.
        /// </summary>
        private string XRalvaniaTracking { get; set; }

        /// <summary>
        /// Only assigned when the provider raises OnAuthenticatorSet; the constructor does not read
        /// a current value, so AuthorizationHeader needs that event to have fired first.
        /// </summary>
        private IAuthenticator Authenticator { get; set; }
        private IAuthenticatorProvider AuthenticatorProvider { get; set; }
        private StubUserService StubUserService { get; set; }

        /// <summary>
        /// Event handler that replaces the current authenticator, so later requests pick up the new
        /// credentials without rebuilding the service.
        /// </summary>
        private void OnAuthenticatorSet(IAuthenticator authenticator)
        {
            Authenticator = authenticator;
        }

        /// <summary>
        /// The stub-user service receives the same user-data and token endpoints and timeout, so
        /// both talk to the same backend; subscribing to the provider here is paired with the
        /// unsubscribe in Dispose.
        /// </summary>
        public TellaRelServiceBackend(IEndPointSettings endPoints, IAuthenticatorProvider provider,
            string xRalvaniaTracking, OAuthSettings oAuthSettings, int timeout = 20)
        {
            this.timeout = timeout;
            StubUserService = new StubUserService(clientId: oAuthSettings.clientId,
                                                  redirectUri: oAuthSettings.redirectUri,
                                                  userDataEndpoint: endPoints.UserDataEndPoint,
                                                  tokenEndpoint: endPoints.TokenEndPoint,
                                                  timeout: timeout);

            AuthenticateEndPoint = endPoints.AuthenticateEndPoint;
            UserDataEndPoint = endPoints.UserDataEndPoint;
            FeatureCouponEndPoint = endPoints.FeatureCouponEndPoint;
            SendReceiptEndPoint = endPoints.SendReceiptEndPoint;
            PlansEndPoint = endPoints.PlansEndPoint;
            TokenEndPoint = endPoints.TokenEndPoint;
            UsernameAvailableEndPoint = endPoints.UsernameAvailableEndPoint;
            XRalvaniaTracking = xRalvaniaTracking;

            AuthenticatorProvider = provider;
            AuthenticatorProvider.OnAuthenticatorSet += OnAuthenticatorSet;
        }

        /// <summary>
        /// Requests the authenticate endpoint with the user's authorization header and returns only
        /// the email from the parsed body; errors are logged and re-emitted unchanged.
        /// </summary>
        public IObservable<string> GetEmail()
        {
            var headers = AuthorizationHeader();
            AddXRalvaniaTrackingToHeaders(headers);

            return ObservableWebRequest.Get(AuthenticateEndPoint, headers, null)
                .Catch((Exception exception) => HandleWebRequestException<string>(exception, "GetEmail"))
                .Select(x => ExtractEmailFromAuthenticateData(x));
        }

        /// <summary>
        /// Parses with JsonUtility, so the body must match the AuthenticateData field layout; a
        /// missing user object makes the .email access throw inside the Select.
        /// </summary>
        private string ExtractEmailFromAuthenticateData(string jsonString)
        {
            return JsonUtility.FromJson<AuthenticateData>(jsonString).user.email;
        }

        /// <summary>
        /// Forwarded unchanged to StubUserService, which was configured with the client id,
        /// redirect URI and endpoints from the constructor.
        /// </summary>
        public UniTask<AuthorizationToken> CreateStubUser(System.Threading.CancellationToken cancellationToken = default)
        {
            return StubUserService.CreateStubUser(cancellationToken);
        }

        /// <summary>
        /// Forwarded unchanged to StubUserService; all three ids and the token are passed by name
        /// to keep the argument order explicit.
        /// </summary>
        public UniTask MigrateStubUser(string sourceUserId, string sourceUserAccessToken, string destinationUserId,
            System.Threading.CancellationToken cancellationToken = default)
        {
            return StubUserService.MigrateStubUser(sourceUserId: sourceUserId,
                                                   sourceUserAccessToken: sourceUserAccessToken,
                                                   destinationUserId: destinationUserId,
                                                   cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Shared by VerifyIsSocialUserAndIsNotSubscriber and GetStudentPassFeatureCoupon, which
        /// both derive their results from the UserData emitted here.
        /// </summary>
        public IObservable<UserData> GetUserData(string userID)
        {
            Debug.Log("Fetching UserData...");

            var headers = AuthorizationHeader();
            AddXRalvaniaTrackingToHeaders(headers);

            // URL is built as UserDataEndPoint/userID/data, for example "base" and "42" give
            // "base/42/data".
            return ObservableWebRequest.Get(UrlFor(UserDataEndPoint, userID, "data"), headers, null)
                .Catch((Exception exception) => HandleWebRequestException<string>(exception, "GetUserData"))
                .Select(JsonUtility.FromJson<UserData>);
        }

        /// <summary>
        /// Unauthenticated check: the username travels in a request header rather than in the URL,
        /// and the result is read from the isUsernameAvailable field.
        /// </summary>
        public IObservable<bool> UsernameAvailable(string username, System.Threading.CancellationToken cancellationToken = default)
        {
            // Throws synchronously at the call, before any observable exists, so callers see blank
            // input as an exception rather than an OnError.
            if (string.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentException("username cannot be null or whitespace");
            }

            var headers = new Dictionary<string, string>();
            headers.Add("X-Ralvania-User-Identifier", username);
            AddXRalvaniaTrackingToHeaders(headers);

            return ObservableWebRequest.Get(UsernameAvailableEndPoint, headers, null)
                    .Catch((Exception exception) => HandleWebRequestException<string>(exception, "UsernameAvailable"))
                    .Select(json =>
                    {
                        // Newtonsoft parses into a JToken; a top-level value that is not an object
                        // makes this cast throw InvalidCastException inside the stream.
                        var response = (JObject) JsonConvert.DeserializeObject(json);

                        // A null parse or an object without isUsernameAvailable becomes a
                        // JsonException carrying the raw body, delivered as OnError.
                        if (response == null || !response.TryGetValue("isUsernameAvailable", out var value))
                        {
                            throw new JsonException("Failed to parse: " + json);
                        }

                        return value.Value<bool>();
                    })
                ;
        }

        /// <summary>
        /// Emits the user's uuid only when both checks in the private overload pass; a failed check
        /// throws inside Select and ends the stream with that error.
        /// </summary>
        public IObservable<string> VerifyIsSocialUserAndIsNotSubscriber(string userID)
        {
            return GetUserData(userID)
                .Select(VerifyIsSocialUserAndIsNotSubscriber);
        }

        /// <summary>
        /// Posts the raw JSON report with the user's authorization and emits the response body
        /// text.
        /// </summary>
        public IObservable<string> UploadAppReport(string userID, string profileId, string json)
        {
            var headers = AuthorizationHeader();
            AddXRalvaniaTrackingToHeaders(headers);

            // Route is UserDataEndPoint/userID/family/profileId/report/<application identifier>,
            // so reports are filed per app build identifier.
            var url = UrlFor(UserDataEndPoint, userID, "family", profileId, "report", Application.identifier);
            Debug.Log("Post : " + url);

            // The download handler is needed so the response body is available to return; the
            // upload handler sends the given JSON as UTF-8 with an application/json content type.
            var postRequest = new UnityWebRequest(url, "POST")
                              {
                                  uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json))
                                                  {
                                                      contentType = "application/json"
                                                  },
                                  downloadHandler = new DownloadHandlerBuffer()
                              }
            ;

            var result = ObservableWebRequest.Post(postRequest, headers, null)
                .Catch((Exception exception) => HandleWebRequestException<string>(exception, "UploadAppReport")
                );

            return result.Select((responseBody) => responseBody);
        }

        /// <summary>
        /// Redeems a student-pass token for the teacher account; the token goes into the URL path
        /// and the POST carries no body.
        /// </summary>
        public IObservable<RedeemFeatureCouponResponse> RedeemStudentPass(string teacherId, string token)
        {
            var headers = AuthorizationHeader();
            AddXRalvaniaTrackingToHeaders(headers);

            // Route is FeatureCouponEndPoint/teacherId/student_pass/redeem/token/token, built with
            // UrlFor without escaping the segments.
            var postRequest = new UnityWebRequest(
                    UrlFor(
                        FeatureCouponEndPoint, teacherId, "student_pass", "redeem", "token", token
                    ), "POST"
                )
                {
                    downloadHandler = new DownloadHandlerBuffer()
                }
            ;

            // Uses the student-pass error handler so backend error codes become
            // StudentPassException keys instead of raw web errors.
            var result = ObservableWebRequest.Post(postRequest, headers, null)
                .Catch((Exception exception) => HandleStudentPassWebRequestException<string>(exception, "RedeemStudentPass")
                );

            return result.Select(
                response => JsonUtility.FromJson<RedeemFeatureCouponResponse>(response)
            );
        }

        /// <summary>
        /// Reuses GetUserData and lets UserData pick the valid coupon, so no extra request is made.
        /// </summary>
        public IObservable<StudentPassFeatureCoupon> GetStudentPassFeatureCoupon(string userId)
        {
            return GetUserData(userId)
                .Select(
                    userdata => userdata.GetValidStudentPassFeatureCoupon()
                );
        }

        /// <summary>
        /// Runs both checks for their exceptions first and returns the uuid only if neither throws.
        /// </summary>
        private string VerifyIsSocialUserAndIsNotSubscriber(UserData userdata)
        {
            userdata.VerifyIsSocialUser();
            userdata.VerifyNotAlreadySubscribed();
            return userdata.user.uuid;
        }

        /// <summary>
        /// Plans are requested without an authorization header; featureName is appended to the
        /// error context so logs show which feature was being looked up.
        /// </summary>
        public IObservable<IapProduct[]> GetPlansContaining(string featureName)
        {
            var headers = new Dictionary<string, string>();
            AddXRalvaniaTrackingToHeaders(headers);
            return ObservableWebRequest
                .Get(PlansEndPoint, headers, null)
                .Catch((Exception exception) => HandleWebRequestException<string>(exception, "GetPlansContaining"+featureName))
                .Select(x=>ExtractPlansArray(x,featureName));
        }

        /// <summary>
        /// Turns the plans response into products for the current platform that include the named
        /// feature, with discounts applied; a JSON parse failure yields an empty array instead of
        /// an error.
        /// </summary>
        private IapProduct[] ExtractPlansArray(string jsonString, string featureName)
        {
            // JsonUtility maps keys to field names, and a C# field cannot contain a dot, so these
            // keys are renamed to match fields like mobile_family_plans; the replace runs over the
            // whole text, values included.
            jsonString = jsonString.Replace("mobile.family-plans", "mobile_family_plans");
            jsonString = jsonString.Replace("mobile.pricing", "mobile_pricing");
            
            PlansRequestResponse packages = null;
            try
            {
                // Only the ArgumentException from FromJson is caught here; later failures such as
                // a non-numeric discount in ApplyDiscountPricing still propagate.
                packages = JsonUtility.FromJson<PlansRequestResponse>(jsonString);
            }
            catch (ArgumentException e)
            {
                Debug.Log("ExtractPlansArray error parsing json:"+jsonString);
                Debug.LogException(e);
                return new IapProduct[0];
            }
           
            // Any platform that is not Android, including the editor, filters for the iOS plans.
            var platform = "iOS";
            if (Application.platform == RuntimePlatform.Android)
            {
                platform = "Android";
            }

            var downloadedProducts = packages.content.mobile_family_plans;
            ApplyDiscountPricing(downloadedProducts, packages.content.mobile_pricing);

            // A plan is kept when its platform matches exactly and at least one feature name
            // equals featureName, compared case-sensitively.
            return downloadedProducts.Where(
                    plan => plan.platform == platform
                            && plan.features.Any(feature => feature.name == featureName)
                )
                .ToArray();
        }

        /// <summary>
        /// Mutates the products in place by matching planCode; with several pricing entries for one
        /// plan, the last match wins. int.Parse throws on text that is not an integer.
        /// </summary>
        private void ApplyDiscountPricing(IapProduct[] products, IapProductPricing[] pricing)
        {
            foreach (var product in products)
            {
                foreach (var price in pricing)
                {
                    if (product.planCode == price.planCode)
                    {
                        product.discountPercent = int.Parse(price.discountPercent);
                    }
                }
            }
        }

        /// <summary>
        /// Maps redemption failures to StudentPassException: backend codes 41 and 47 give
        /// student_pass_error_invalid, 197 gives student_pass_error_used, and any other code gives
        /// student_pass_error_unexpected with that code.
        /// </summary>
        private IObservable<T> HandleStudentPassWebRequestException<T>(Exception exception, string context)
        {
            Debug.LogError($"HandleStudentPassWebRequestException:{exception}  type:{exception.GetType()}");

            if (exception is WebRequestErrorException wrce)
            {
                // Any parse failure, or a null parse result, falls through to the generic
                // unexpected error below with code 0.
                try
                {
                    var ralvaniaBackendException =
                        JsonConvert.DeserializeObject<RalvaniaBackendException>(wrce.Text);

                    if (ralvaniaBackendException != null)
                    {
                        switch (ralvaniaBackendException.errorCode)
                        {
                            case 41:
                            case 47:
                                return Observable.Throw<T>(
                                    new StudentPassException("student_pass_error_invalid",
                                        ralvaniaBackendException.errorCode, wrce)
                                );
                            case 197:
                                return Observable.Throw<T>(
                                    new StudentPassException("student_pass_error_used",
                                        ralvaniaBackendException.errorCode, wrce)
                                );
                            default:
                                return Observable.Throw<T>(
                                    new StudentPassException("student_pass_error_unexpected",
                                        ralvaniaBackendException.errorCode, wrce)
                                );
                        }
                    }
                }
                catch (Exception e)
                {
                    //Fall through
                }
            }

            // Reached for non-web exceptions and unparseable bodies; wraps the original exception
            // so its details are kept as the inner cause.
            return Observable.Throw<T>(
                new StudentPassException("student_pass_error_unexpected", 0, exception)
            );
        }

        /// <summary>
        /// Logs the request, response body and request body size, then always rethrows the original
        /// exception unchanged, so callers using it in Catch only gain logging.
        /// </summary>
        private IObservable<T> HandleWebRequestException<T>(Exception exception, string context)
        {
            if (exception is WebRequestErrorException wrce)
            {
                var statusCode = wrce.StatusCode;
                Debug.Log(
                    $"HandleWebRequestException-{context} for request with url: {wrce.WebRequest.url}    message:{wrce.Message}     StatusCode:{wrce.StatusCode}");
                
                if (wrce.WebRequest != null)
                {
                    try
                    {
                        // Serialising a UnityWebRequest can fail, so the failure is swallowed to
                        // keep the logging from replacing the original error.
                        Debug.LogError(JsonConvert.SerializeObject(wrce.WebRequest));
                    }
                    catch (Exception e)
                    {
                    }
                }

                if (!string.IsNullOrEmpty(wrce.WebRequest?.downloadHandler?.text))
                {
                    // LogSplitUtility is given Debug.Log as the sink for long bodies; only the
                    // upload's type and length are logged, not its content.
                    LogSplitUtility.Log("Response Body:\t\t" + wrce.WebRequest.downloadHandler.text, Debug.Log);
                }

                if (wrce.WebRequest?.uploadHandler?.data != null)
                {
                    LogSplitUtility.Log("Request Body:\t\tContent-Type: " + wrce.WebRequest.uploadHandler.contentType +
                                        "\t\tLength: " + wrce.WebRequest.uploadHandler.data.Length, Debug.Log);
                }

                // Wraps rather than replaces the exception so the context name appears in the log
                // while the stream still carries the original.
                Debug.LogException(new Exception("HandleWebRequestException-" + context, exception));

                return Observable.Throw<T>(exception);
            }

            Debug.LogException(new Exception("HandleWebRequestException2-" + context, exception));
            return Observable.Throw<T>(exception);
        }

        /// <summary>
        /// Logging-only counterpart for the RequestBuilder path used by the token exchange;
        /// exceptions of any other type are ignored here.
        /// </summary>
        private void LogUnityWebRequestException(Exception exception, string context)
        {
            if (exception is UnityWebRequestException uwre)
            {
                var statusCode = uwre.ResponseCode;
                Debug.Log(
                    $"HandleWebRequestException-{context} for request with url: {uwre.UnityWebRequest.url}    message:{uwre.Message}     StatusCode:{uwre.ResponseCode}");

                try
                {
                    Debug.LogError(JsonConvert.SerializeObject(uwre.UnityWebRequest));
                }
                catch
                {
                }

                if (!string.IsNullOrEmpty(uwre.UnityWebRequest?.downloadHandler?.text))
                {
                    LogSplitUtility.Log("Response Body:\t\t" + uwre.UnityWebRequest.downloadHandler.text, Debug.Log);
                }

                if (uwre.UnityWebRequest?.uploadHandler?.data != null)
                {
                    LogSplitUtility.Log("Request Body:\t\tContent-Type: " + uwre.UnityWebRequest.uploadHandler.contentType +
                                        "\t\tLength: " + uwre.UnityWebRequest.uploadHandler.data.Length, Debug.Log);
                }
            }
        }

        /// <summary>
        /// Builds the Android receipt body from the package name and purchase token that
        /// ReceiptUtility reads out of the store receipt string.
        /// </summary>
        private AndroidSubscriptionReceipt CreateAndroidSendSubscriptionPurchaseReceiptRequestBody(
            string productID,
            string receipt,
            string userID,
            bool isStub,
            bool nonConsumable
        )
        {
            var androidPayloadInformations = ReceiptUtility.GetAndroidPayloadInformations(receipt);
            // user_type is "stub" or "normal" from isStub, and the consumable field carries the
            // nonConsumable argument as passed.
            return new AndroidSubscriptionReceipt
            {
                user_type = isStub ? "stub" : "normal",
                consumable = nonConsumable,
                app_user_id = userID,
                product_id = productID,
                package_name = androidPayloadInformations.packageName,
                fetch_token = androidPayloadInformations.purchaseToken
            };
        }

        /// <summary>
        /// iOS body uses the receipt payload as the fetch token and the running app's identifier as
        /// the package name.
        /// </summary>
        private IOSSubscriptionReceipt CreateIOSSendSubscriptionPurchaseReceiptRequestBody(
            string productID,
            string receipt,
            string userID,
            bool isStub,
            bool nonConsumable
        )
        {
            var iosReceipt = ReceiptUtility.GetIOSPayloadInformations(receipt);
            return new IOSSubscriptionReceipt
            {
                user_type = isStub ? "stub" : "normal",
                consumable = nonConsumable,
                app_user_id = userID,
                package_name = Application.identifier,
                product_id = productID,
                fetch_token = iosReceipt.Payload
            };
        }

        /// <summary>
        /// Used on platforms other than Android and iPhone, returning an Android-shaped body built
        /// from fixed strings instead of the passed receipt.
        /// </summary>
        private SubscriptionReceipt CreateEditorSendSubscriptionPurchaseReceiptRequestBody(
            string productID,
            string receipt,
            string userID,
            bool isStub,
            bool nonConsumable
        )
        {
            string Token =
                "<PURCHASE_TOKEN>";
            string PackageName = "androidPayloadInformations.packageName";
            return new AndroidSubscriptionReceipt()
            {
                user_type = isStub ? "stub" : "normal",
                consumable = nonConsumable,
                app_user_id = userID,
                product_id = productID,
                package_name = PackageName,
                fetch_token = Token
            };
        }

        /// <summary>
        /// Picks a receipt body by platform, posts it as JSON with an X-Platform header and the
        /// tracking header, and emits the response body; no authorization header is added.
        /// </summary>
        public IObservable<string> SendReceiptToBackend(string productID, string receipt, string userID, bool isStub,
            bool nonConsumable)
        {
            Debug.Log("SendReceiptToBackend");
            // Stub users with one-time purchases skip the request entirely and get an empty
            // string, so callers still receive one value and completion.
            if (isStub && nonConsumable)
            {
                Debug.Log(
                    "Backend does not support saving one time purchases for stub users. This is not a problem.");
                return Observable.Return("");
            }

            SubscriptionReceipt subscriptionReceipt;
            string TAG;
            if (Application.platform == RuntimePlatform.Android)
            {
                subscriptionReceipt = CreateAndroidSendSubscriptionPurchaseReceiptRequestBody(productID,
                    receipt, userID, isStub, nonConsumable);
                TAG = "Android";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                subscriptionReceipt = CreateIOSSendSubscriptionPurchaseReceiptRequestBody(productID,
                    receipt, userID, isStub, nonConsumable);
                TAG = "iOS";
            }
            else
            {
                subscriptionReceipt = CreateEditorSendSubscriptionPurchaseReceiptRequestBody(productID,
                    receipt, userID, isStub, nonConsumable);
                // The fallback branch is tagged Android to match the Android-shaped body built for
                // it.
                TAG = "Android";
            }

            var request = new UnityWebRequest(SendReceiptEndPoint, "POST");


            // JsonUtility serialises the runtime type's fields, so the platform-specific subclass
            // fields are included in the body.
            var json = JsonUtility.ToJson(subscriptionReceipt);
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json))
            {
                contentType = "application/json"
            };
            request.downloadHandler = new DownloadHandlerBuffer();

            var headers = new Dictionary<string, string>();
            headers.Add("X-Platform", TAG);
            AddXRalvaniaTrackingToHeaders(headers);

            return ObservableWebRequest.Post(request, headers, null)
                .Catch((Exception exception) => HandleSendReceiptException<string>(exception, "SendReceiptToBackend"))
                .Select((response) => response)
                ;
        }


        /// <summary>
        /// Turns a 400 response with err_code 5 into SendReceiptException carrying the code and
        /// errid; anything else goes to the generic handler and is rethrown unchanged.
        /// </summary>
        private IObservable<T> HandleSendReceiptException<T>(Exception exception, string context)
        {
            Debug.LogError($"{"HandleSendReceiptException"}: {exception}  type:{exception.GetType()}");

            if (exception is WebRequestErrorException wrce)
            {
                // Anonymous object used only as a shape template for DeserializeAnonymousType,
                // describing the expected result block of the error body.
                var failedAction =
                    new
                    {
                        result = new
                        {
                            err_code = 0,
                            errid = "",
                            message = "",
                            serverRetrySecs = 0
                        }
                    };
                var errorResponseObject =
                    JsonConvert.DeserializeAnonymousType(wrce.Text, failedAction);
                // Both the status and the parsed code must match, so an err_code of 5 under
                // another status still falls through to the generic handler.
                if (wrce != null && (int)wrce.StatusCode == 400)
                {
                    if (errorResponseObject?.result.err_code == 5)
                    {
                        return Observable.Throw<T>(
                            new SendReceiptException("Receipt is already associated with a different account",
                                errorResponseObject.result.err_code, errorResponseObject.result.errid, wrce)
                        );
                    }
                }
            }

            return HandleWebRequestException<T>(exception, context);
        }

        /// <summary>
        /// Resolves a streaming link to its redirect target, reads the master playlist, finds the
        /// subtitle playlist for the language, finds the VTT file inside it and emits the VTT text.
        /// </summary>
        public IObservable<string> LoadSubtitles(string httpLiveStreamingLink, string language)
        {
            return Observable.Create<string>(
                (IObserver<string> observer) =>
                {
                    string actualyLoadLink = "";
                    try
                    {
                        // Redirects are turned off so the Location header of the first response
                        // can be read as the real playlist address.
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(httpLiveStreamingLink);
                        request.Credentials = CredentialCache.DefaultCredentials;
                        request.AllowAutoRedirect = false;
                        using (var myHttpWebResponse = (HttpWebResponse)request.GetResponse())
                        {
                            actualyLoadLink = myHttpWebResponse.GetResponseHeader("Location");
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(new Exception("Failed to load subtitles metadata from: " +
                                                         httpLiveStreamingLink + ". Error:" + e.ToString()));
                        observer.OnError(e);
                    }

                    // Chain: master playlist text, then the subtitle playlist URI for the
                    // language, then the absolute VTT URL, then the VTT file body, which is
                    // forwarded to the outer observer.
                    return ObservableWebRequest.Get(actualyLoadLink)
                        .Catch((Exception exception) => HandleWebRequestException<string>(exception, "LoadSubtitles"))
                        .Select(
                            streamMetadata => ExtractSubtitlesMetadataFromStreamMetadata(streamMetadata, language)
                        )
                        .SelectMany(subtitlesStreamUrl => ExtractVttUrlFromSubtitlesMetadata(subtitlesStreamUrl))
                        .SelectMany(vttURL => ObservableWebRequest.Get(vttURL))
                        .Subscribe((subtitleContent) => observer.OnNext(subtitleContent), observer.OnError);
                }
            );
        }

        /// <summary>
        /// Fetches the subtitle playlist and resolves its texttrack line against the playlist URL's
        /// folder; each leading "../" removes one more path segment.
        /// </summary>
        public IObservable<string> ExtractVttUrlFromSubtitlesMetadata(string subtitlesStreamUrl)
        {
            return Observable.Create<string>(
                (IObserver<string> observer) =>
                {
                    return ObservableWebRequest.Get(subtitlesStreamUrl)
                        .Subscribe((m3u8SubtitlesFile) =>
                        {
                            var vttRelativePath =
                                ExtractVttRelativePathFromMetadata(m3u8SubtitlesFile, subtitlesStreamUrl);
                            
                            //Remove any starting ../ in relative path and adjust the url accordingly.
                            while (vttRelativePath.StartsWith("../"))
                            {
                                vttRelativePath = vttRelativePath.Substring(3);
                                subtitlesStreamUrl =
                                    subtitlesStreamUrl.Substring(0, subtitlesStreamUrl.LastIndexOf("/"));
                            }
                            
                            // Trace: URL "host/a/b/sub.m3u8" with "../texttrack/1.vtt" leaves
                            // "texttrack/1.vtt" and "host/a/b" after the loop, then this drops
                            // "b", giving "host/a/texttrack/1.vtt".
                            subtitlesStreamUrl = subtitlesStreamUrl.Substring(0, subtitlesStreamUrl.LastIndexOf("/"));
                            observer.OnNext(subtitlesStreamUrl + "/" + vttRelativePath);
                        }, observer.OnError);
                }
            );
        }

        /// <summary>
        /// Finds the first subtitle media line whose LANGUAGE attribute equals the given code
        /// exactly and returns its URI value; throws if no line matches.
        /// </summary>
        private string ExtractSubtitlesMetadataFromStreamMetadata(string m3u8FileContent, string language)
        {
            var lines = m3u8FileContent.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; ++i)
            {
                if (lines[i].StartsWith("#EXT-X-MEDIA:TYPE=SUBTITLES") &&
                    lines[i].Contains("LANGUAGE=\"" + language + "\""))
                {
                    // The lazy group captures up to the first quote after URI=", so a line like
                    // URI="subs/en.m3u8" yields subs/en.m3u8; without a URI attribute the value is
                    // empty.
                    var match = Regex.Match(lines[i], ".*URI=\"(.*?)\".*");
                    return match.Groups[1].Value;
                }
            }

            throw new Exception("no subtitle for language:" + language);
        }

        /// <summary>
        /// Returns the first line containing "texttrack/", taken as the VTT path relative to the
        /// playlist, or null when no line has it.
        /// </summary>
        private string ExtractVttRelativePathFromMetadata(string m3u8SubtitlesFile, string httpLiveStreamingLink)
        {
            var lines = m3u8SubtitlesFile.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; ++i)
            {
                if (lines[i].Contains("texttrack/"))
                {
                    return lines[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new dictionary per call so headers from one request never leak into another; it
        /// relies on Authenticator having been set.
        /// </summary>
        private Dictionary<string, string> AuthorizationHeader()
        {
            var headers = new Dictionary<string, string>();
            Authenticator.AuthenticateRequestHeaders(headers);
            return headers;
        }

        /// <summary>
        /// Public entry that allows two retries after the first attempt, so at most three requests
        /// are made.
        /// </summary>
        public async UniTask<AuthorizationToken> SharedLoginTokenExchange(string idToken, string deviceSecret,
            string oauthClientId)
        {
            return await SharedLoginTokenExchange(idToken, deviceSecret, oauthClientId, retries: 2);
        }

        /// <summary>
        /// Exchanges an id token plus device secret for an authorization token, retrying after one
        /// second on failures other than the two handled error codes.
        /// </summary>
        private async UniTask<AuthorizationToken> SharedLoginTokenExchange(string idToken,
            string deviceSecret, string oauthClientId, int retries)
        {
            UnityWebRequest request = null;
            try
            {
                Debug.Log("SharedLoginTokenExchange");

                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("client_id", oauthClientId);
                wwwForm.AddField("grant_type", "urn:ietf:params:oauth:grant-type:token-exchange");
                wwwForm.AddField("subject_token", idToken);
                wwwForm.AddField("subject_token_type", "urn:ietf:params:oauth:token-type:id_token");
                wwwForm.AddField("actor_token", deviceSecret);
                wwwForm.AddField("actor_token_type", "urn:x-oath:params:oauth:token-type:device-secret");
                // The form follows the token-exchange grant: the id token is the subject, the
                // device secret is the actor, and the audience names the API the token is for.
                wwwForm.AddField("audience", "https://api.service.example/rest");

                request = RequestBuilder.BuildRequest("POST", TokenEndPoint, timeout);
                RequestBuilder.AppendFormData(request, wwwForm);

                // Awaiting the request surfaces failures as UnityWebRequestException, which the
                // first catch handles.
                await request.SendWebRequest();
                var responseWithToken =
                    RequestBuilder.DeserializeJsonResponse<AuthorizationToken>(request);

                return responseWithToken;
            }
            catch (UnityWebRequestException uwre)
            {
                var oauthError = JsonConvert.DeserializeObject<RalvaniaBackendException>(
                    uwre.UnityWebRequest.downloadHandler?.text ?? ""
                );
                if (oauthError != null)
                {
                    // Codes 91 and 214 throw LoginException at once; a throw from this catch is
                    // not handled by the sibling catch below, so these cases are never retried.
                    switch (oauthError.errorCode)
                    {
                        case 91:
                            throw new LoginException(
                                "SharedLoginTokenExchange failed with unknown OAuth error: " + oauthError.error, false, false);
                        case 214:
                            throw new LoginException("Login failed: Invalid device secret", true, false);
                    }
                }
                LogUnityWebRequestException(uwre, "SharedLoginTokenExchange");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            // Every other failure lands here; with retries at 2 the sequence is retry, retry, then
            // the final LoginException.
            Debug.Log($"Request failed - Remaining attempts: {retries}");

            if (retries > 0)
            {
                retries -= 1;
                // Waits 1000 milliseconds between attempts.
                await UniTask.Delay(1000);

                Debug.Log("Retrying... " + request.method + ": " + request.url);
                return await SharedLoginTokenExchange(idToken, deviceSecret, oauthClientId, retries: retries);
            }

            // Thrown only after all retries are used, with different flags from the two specific
            // error cases above.
            throw new LoginException("SharedLoginTokenExchange failed", false, true);
        }

        /// <summary>
        /// Dictionary.Add throws if the header is already present, so each header dictionary should
        /// get this only once.
        /// </summary>
        public void AddXRalvaniaTrackingToHeaders(Dictionary<string, string> headers)
        {
            headers.Add("X-Ralvania-Tracking", XRalvaniaTracking);
        }

        /// <summary>
        /// Joins segments with "/" without escaping, so callers pass raw ids; for example ("base",
        /// "7", "data") gives "base/7/data".
        /// </summary>
        private string UrlFor(params string[] route)
        {
            var list = new List<string>();
            list.AddRange(route);
            return string.Join("/", list.ToArray());
        }

        /// <summary>
        /// Removes the handler so the provider's event no longer references this instance or
        /// updates its authenticator after disposal.
        /// </summary>
        public void Dispose()
        {
            AuthenticatorProvider.OnAuthenticatorSet -= OnAuthenticatorSet;
        }
    }
}
