// Stand-in for the family app's (TellaRel's) backend on 127.0.0.1: OAuth (browser sign-in, refresh, shared-login token
// exchange, revoke), stub users, user data with subscriptions (one-time purchases among them) and student passes, family
// profiles, plans, receipts, student-pass redemption, app reports and video subtitles (HLS playlists and VTT). It keeps its
// state in memory and starts empty or from a seed file, which holds plans, users and videos only: no subscription, purchase
// or pass comes from a seed or a start, only from what a test adds with the public methods (a subscription, a purchase that
// the store knows, so that its receipt is valid, a teacher's student pass).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

namespace Servers.TellaRel
{
    public sealed class TellaRelServer : LoopbackServer
    {
        public class SeedUser
        {
            public string Uuid { get; set; }
            public string Username { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
        }

        public class Video
        {
            public string Id { get; set; }
            /// <summary>The VTT text of each language's subtitles, by language code.</summary>
            public Dictionary<string, string> Subtitles { get; set; } = new();
        }

        public class Seed
        {
            /// <summary>The plans' document as the plans endpoint serves it ("mobile.family-plans", "mobile.pricing").</summary>
            public JsonObject Plans { get; set; } = new();
            public List<SeedUser> Users { get; set; } = new();
            public List<Video> Videos { get; set; } = new();
        }

        record Subscription(string PlanCode, string PlanName, string ProductId, IReadOnlyList<string> Features, DateTimeOffset ExpiresAt);
        record StudentPass(string Id, string Teacher, string Token, IReadOnlyList<string> Features, int Redemptions, int Days, List<string> RedeemedBy);
        public record Receipt(string Platform, string UserId, string ProductId, string PackageName, string PurchaseToken, bool NonConsumable);
        public record AppReport(string UserId, string ProfileId, string BundleId, string Json);

        sealed class User
        {
            public string Uuid { get; set; }
            public string Username { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
            public bool Stub { get; set; }
            public List<Subscription> Subscriptions { get; } = new();
            /// <summary>The student passes this user redeemed, with the time each was redeemed.</summary>
            public List<(StudentPass Pass, DateTimeOffset RedeemedAt)> Passes { get; } = new();
            public List<JsonObject> Family { get; } = new();
        }

        record Grant(string RedirectUri, string Challenge, string Method, string Scope, string User);
        record Access(string RefreshToken, string User, DateTimeOffset ExpiresAt);

        sealed class HttpError : Exception
        {
            public HttpError(int status, string error, int errorCode = 0) : base(error)
            {
                Status = status;
                ErrorCode = errorCode;
            }

            public int Status { get; }
            public int ErrorCode { get; }
        }

        static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, PropertyNameCaseInsensitive = true };
        const int ExpiresIn = 3600;

        readonly HashSet<string> clientIds;
        readonly JsonObject plans;
        readonly List<User> users = new();
        readonly List<Video> videos;
        readonly List<StudentPass> passes = new();
        // The purchase tokens that the store (App Store, Google Play) knows, by product; and the user each receipt went to.
        readonly Dictionary<string, string> storePurchases = new();
        readonly Dictionary<string, string> purchaseOwners = new();
        readonly List<Receipt> receipts = new();
        readonly List<AppReport> appReports = new();
        readonly Dictionary<string, Grant> codes = new();
        readonly Dictionary<string, string> refreshTokens = new();
        readonly Dictionary<string, Access> accessTokens = new();
        readonly Dictionary<string, string> idTokens = new();
        readonly Dictionary<string, string> deviceSecrets = new();
        readonly object gate = new();

        /// <summary>Serves the OAuth clients <paramref name="clientIds"/> (the app's browser sign-in and its shared login may
        /// be two) on http://127.0.0.1:port/; the state is empty, or read from the seed file <paramref name="seedPath"/>.</summary>
        public TellaRelServer(int port, IEnumerable<string> clientIds, string seedPath = null)
            : base(port, Json)
        {
            this.clientIds = new HashSet<string>(clientIds);
            Seed seed = seedPath == null ? new Seed() : JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), Json);
            plans = seed.Plans ?? new JsonObject();
            users.AddRange(seed.Users.Select(u => new User { Uuid = u.Uuid, Username = u.Username, Name = u.Name, Email = u.Email }));
            videos = seed.Videos;
            Listen();
        }

        /// <summary>An access token (token, user id) was issued: the profiles' cloud storage takes the same bearer tokens.</summary>
        public event Action<string, string> TokenIssued;

        /// <summary>The user (uuid or username) who signs in at the authorize endpoint, as if they typed their password in the
        /// browser; at the sign-up page (authorize?mode=signup) a new user of that username is made. Null refuses the sign-in.</summary>
        public string SignInUser { get; set; }

        /// <summary>The uuid of the user with this username, or null.</summary>
        public string UserId(string username)
        {
            lock (gate) return users.FirstOrDefault(u => u.Username == username)?.Uuid;
        }

        public IReadOnlyList<Receipt> Receipts
        {
            get { lock (gate) return receipts.ToList(); }
        }

        public IReadOnlyList<AppReport> AppReports
        {
            get { lock (gate) return appReports.ToList(); }
        }

        /// <summary>For a test: the user buys the plan that has the product <paramref name="planCode"/> (a valid subscription
        /// for <paramref name="days"/> days, with the plan's features).</summary>
        public void GrantSubscription(string userId, string planCode, int days = 30)
        {
            lock (gate)
            {
                User user = UserById(userId);
                JsonObject plan = Plan(planCode) ?? throw new ArgumentException($"No plan {planCode}");
                user.Subscriptions.Add(SubscriptionOf(plan, planCode, days));
            }
        }

        /// <summary>For a test: the store (App Store, Google Play) has sold <paramref name="productId"/> with this purchase
        /// token, so a receipt that names both is valid.</summary>
        public void AddStorePurchase(string productId, string purchaseToken)
        {
            lock (gate) storePurchases[purchaseToken] = productId;
        }

        /// <summary>For a test: the teacher hands out a student pass with this token, good for <paramref name="redemptions"/>
        /// students, each getting the features for <paramref name="days"/> days.</summary>
        public void AddStudentPass(string teacher, string token, IEnumerable<string> features, int redemptions = 30, int days = 365)
        {
            lock (gate) passes.Add(new StudentPass(NewToken(), teacher, token, features.ToList(), redemptions, days, new List<string>()));
        }

        /// <summary>For a test: the subtitles (VTT) of a video in a language, served through the video's HLS link
        /// (<see cref="HlsLink"/>).</summary>
        public void AddSubtitles(string videoId, string language, string vtt)
        {
            lock (gate)
            {
                Video video = videos.FirstOrDefault(v => v.Id == videoId);
                if (video == null)
                    videos.Add(video = new Video { Id = videoId });
                video.Subtitles[language] = vtt;
            }
        }

        /// <summary>The HTTP live streaming link of a video: it redirects to the video's master playlist.</summary>
        public string HlsLink(string videoId) => $"{Url}videos/{Uri.EscapeDataString(videoId)}/hls";

        // One request at a time under the gate, with the test's calls.
        protected override object Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            try
            {
                lock (gate) return Route(request, response);
            }
            catch (HttpError e)
            {
                response.StatusCode = e.Status;
                return new { error = e.Message, errorCode = e.ErrorCode, errorId = Guid.NewGuid().ToString(), timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            }
            catch (JsonException e)
            {
                response.StatusCode = 400;
                return new { error = e.Message };
            }
        }

        object Route(HttpListenerRequest request, HttpListenerResponse response)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            string[] id = null;
            bool Is(string route) => Matches(request.HttpMethod + " " + string.Join("/", path), route, out id);

            if (Is("GET oauth/authorize"))
                return Authorize(request.QueryString, response);
            if (Is("POST oauth/token"))
                return Token(Form(request));
            if (Is("POST oauth/revoke"))
                return Revoke(Form(request));
            if (Is("GET plans"))
                return new { content = plans };
            if (Is("POST users/stub"))
                return CreateStubUser(Form(request));
            if (Is("GET users/available"))
                return UsernameAvailable(request.Headers["X-Ralvania-User-Identifier"]);
            if (Is("POST receipts"))
                return SaveReceipt(request, response);
            if (Is("GET videos/*/hls"))
            {
                VideoById(id[0]);
                response.Redirect($"{Url}videos/{Uri.EscapeDataString(id[0])}/master.m3u8");
                return "";
            }
            if (Is("GET videos/*/master.m3u8"))
                return MasterPlaylist(VideoById(id[0]));
            if (Is("GET videos/*/subtitles/*") && id[1].EndsWith(".m3u8"))
                return SubtitlesPlaylist(VideoById(id[0]), id[1].Substring(0, id[1].Length - ".m3u8".Length));
            if (Is("GET videos/*/subtitles/texttrack/*"))
                return Vtt(VideoById(id[0]), id[1]);

            User caller = Caller(request);
            if (Is("GET authenticate"))
                return new { user = UserOf(caller) };
            if (Is("GET users/*/data"))
                return UserData(Self(caller, id[0]));
            if (Is("POST users/*/migrate/*"))
                return Migrate(Self(caller, id[0]), id[1]);
            if (Is("GET users/*/family"))
                return new { profiles = Self(caller, id[0]).Family };
            if (Is("POST users/*/family"))
                return CreateProfile(Self(caller, id[0]), Read<ProfileRequest>(request));
            if (Is("GET users/*/family/*"))
                return ProfileById(Self(caller, id[0]), id[1]);
            if (Is("PUT users/*/family/*"))
                return UpdateProfile(ProfileById(Self(caller, id[0]), id[1]), Read<ProfileRequest>(request));
            if (Is("DELETE users/*/family/*"))
                return DeleteProfile(Self(caller, id[0]), id[1]);
            if (Is("POST users/*/family/*/report/*"))
                return SaveAppReport(Self(caller, id[0]), id[1], id[2], new StreamReader(request.InputStream).ReadToEnd());
            if (Is("POST featurecoupons/*/student_pass/redeem/token/*"))
                return Redeem(caller, id[0], id[1]);
            throw new HttpError(404, $"No route {request.HttpMethod} {request.Url.AbsolutePath}");
        }

        class ProfileRequest
        {
            public string Nickname { get; set; }
        }

        // The code goes back to the client's loopback redirect URI, any port (RFC 8252 §7.3), with its state.
        object Authorize(NameValueCollection query, HttpListenerResponse response)
        {
            string redirectUri = query["redirect_uri"];
            if (!clientIds.Contains(query["client_id"] ?? "") || query["response_type"] != "code" || !Uri.TryCreate(redirectUri, UriKind.Absolute, out Uri uri) || uri.Scheme != "http" || !uri.IsLoopback)
                throw new HttpError(400, "invalid_request");
            string state = Uri.EscapeDataString(query["state"] ?? "");
            string separator = redirectUri.Contains('?') ? "&" : "?";
            User user = SignInUser == null ? null : users.FirstOrDefault(u => !u.Stub && (u.Uuid == SignInUser || u.Username == SignInUser));
            if (query["mode"] == "signup" && SignInUser != null)
            {
                if (user != null)
                {
                    response.Redirect($"{redirectUri}{separator}error=access_denied&error_description={Uri.EscapeDataString("The username is taken")}&state={state}");
                    return "";
                }
                users.Add(user = new User { Uuid = Guid.NewGuid().ToString(), Username = SignInUser, Name = SignInUser, Email = SignInUser + "@family.example" });
            }
            if (user == null)
            {
                response.Redirect($"{redirectUri}{separator}error=access_denied&state={state}");
                return "";
            }
            string code = NewToken();
            codes[code] = new Grant(redirectUri, query["code_challenge"], query["code_challenge_method"] ?? "plain", query["scope"], user.Uuid);
            response.Redirect($"{redirectUri}{separator}code={code}&state={state}");
            return "";
        }

        object Token(NameValueCollection form)
        {
            if (!clientIds.Contains(form["client_id"] ?? ""))
                throw new HttpError(401, "invalid_client", 91);
            string user, refreshToken = null;
            switch (form["grant_type"])
            {
                // A code is good once, for the redirect URI it went to, with the verifier of its challenge (RFC 7636 §4.6).
                case "authorization_code":
                    if (!codes.Remove(form["code"] ?? "", out Grant grant) || grant.RedirectUri != form["redirect_uri"] || !Verifies(grant, form["code_verifier"]))
                        throw new HttpError(400, "invalid_grant", 91);
                    user = grant.User;
                    break;
                case "refresh_token":
                    if (!refreshTokens.TryGetValue(refreshToken = form["refresh_token"] ?? "", out user))
                        throw new HttpError(400, "invalid_grant", 91);
                    break;
                // The shared login: another app's id token for the user, with the device secret it was issued with (RFC 8693).
                case "urn:ietf:params:oauth:grant-type:token-exchange":
                    if (form["subject_token_type"] != "urn:ietf:params:oauth:token-type:id_token" || !idTokens.TryGetValue(form["subject_token"] ?? "", out user))
                        throw new HttpError(400, "invalid_grant", 91);
                    if (!deviceSecrets.TryGetValue(form["actor_token"] ?? "", out string owner) || owner != user)
                        throw new HttpError(400, "invalid_grant", 214);
                    break;
                default:
                    throw new HttpError(400, "unsupported_grant_type", 91);
            }
            return Tokens(user, refreshToken, form["client_id"]);
        }

        // A new stub user (an account of the device alone, with no access) and a code for its tokens, as the browser would get.
        object CreateStubUser(NameValueCollection form)
        {
            if (!clientIds.Contains(form["client_id"] ?? ""))
                throw new HttpError(401, "invalid_client", 91);
            var stub = new User { Uuid = Guid.NewGuid().ToString(), Stub = true };
            users.Add(stub);
            string code = NewToken();
            codes[code] = new Grant(form["redirect_uri"], null, null, "public", stub.Uuid);
            return new { uuid = stub.Uuid, code };
        }

        object Tokens(string user, string refreshToken, string client)
        {
            if (refreshToken == null)
                refreshTokens[refreshToken = NewToken()] = user;
            string accessToken = NewToken();
            accessTokens[accessToken] = new Access(refreshToken, user, DateTimeOffset.UtcNow.AddSeconds(ExpiresIn));
            TokenIssued?.Invoke(accessToken, user);
            string idToken = IdToken(user, client);
            string deviceSecret = NewToken();
            idTokens[idToken] = user;
            deviceSecrets[deviceSecret] = user;
            return new Dictionary<string, object>
            {
                ["access_token"] = accessToken,
                ["token_type"] = "Bearer",
                ["expires_in"] = ExpiresIn,
                ["refresh_token"] = refreshToken,
                ["scope"] = "public",
                ["id_token"] = idToken,
                ["device_secret"] = deviceSecret,
            };
        }

        // An unsigned JWT (RFC 7519 §6) that names the user.
        string IdToken(string user, string client)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string header = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "none", typ = "JWT" }));
            string payload = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { iss = Url, sub = user, aud = client, iat = now, exp = now + ExpiresIn, jti = NewToken() }));
            return header + "." + payload + ".";
        }

        // Known or not, the answer is 200 (RFC 7009 §2.2); a refresh token takes its access tokens with it (§2.1).
        object Revoke(NameValueCollection form)
        {
            string token = form["token"] ?? "";
            if (refreshTokens.Remove(token))
            {
                foreach (var access in accessTokens.Where(a => a.Value.RefreshToken == token).ToList())
                    accessTokens.Remove(access.Key);
            }
            accessTokens.Remove(token);
            return new { };
        }

        static bool Verifies(Grant grant, string verifier)
        {
            if (grant.Challenge == null) return true;
            if (verifier == null) return false;
            string expected = grant.Method == "S256" ? Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) : verifier;
            return expected == grant.Challenge;
        }

        // The bearer of an access token issued here and not expired nor revoked.
        User Caller(HttpListenerRequest request)
        {
            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer "))
                throw new HttpError(401, "No bearer token");
            if (!accessTokens.TryGetValue(authorization.Substring("Bearer ".Length), out Access access) || access.ExpiresAt <= DateTimeOffset.UtcNow)
                throw new HttpError(401, "The token is not active");
            return UserById(access.User);
        }

        static User Self(User caller, string id) =>
            caller.Uuid == id ? caller : throw new HttpError(403, $"{caller.Uuid} may not act for {id}");

        User UserById(string id) => users.FirstOrDefault(u => u.Uuid == id) ?? throw new HttpError(404, $"No user {id}");

        object UsernameAvailable(string username)
        {
            if (string.IsNullOrWhiteSpace(username))
                throw new HttpError(400, "No X-Ralvania-User-Identifier");
            return new { isUsernameAvailable = !users.Any(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase)) };
        }

        static object UserOf(User user) => new
        {
            uuid = user.Uuid,
            username = user.Username,
            name = user.Name,
            email = user.Email,
            type = user.Stub ? "stub" : "normal",
        };

        object UserData(User user)
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            return new
            {
                user = UserOf(user),
                subscriptions = user.Subscriptions.Select(s => new
                {
                    planName = s.PlanName,
                    planCode = s.PlanCode,
                    valid = s.ExpiresAt > now,
                    free = false,
                    features = Features(s.Features),
                }).ToArray(),
                featureCoupons = user.Passes.Select(p => new
                {
                    featureCoupon = Coupon(p.Pass),
                    redeemedAt = p.RedeemedAt.ToUnixTimeMilliseconds(),
                    validUntil = p.RedeemedAt.AddDays(p.Pass.Days).ToUnixTimeMilliseconds(),
                }).ToArray(),
            };
        }

        static object[] Features(IEnumerable<string> names) => names.Select(name => (object)new { name }).ToArray();

        static object Coupon(StudentPass pass) => new
        {
            id = pass.Id,
            type = "STUDENT_PASS",
            features = Features(pass.Features),
            remainingRedemptions = pass.Redemptions - pass.RedeemedBy.Count,
            redemptionLength = pass.Days,
            redemptionUnit = "DAYS",
            trial = false,
        };

        // A stub user's subscriptions (one-time purchases among them) move to the account they signed up or in with.
        object Migrate(User stub, string destinationUserId)
        {
            if (!stub.Stub)
                throw new HttpError(400, $"{stub.Uuid} is not a stub user");
            User destination = UserById(destinationUserId ?? "");
            if (destination.Stub)
                throw new HttpError(400, $"{destination.Uuid} is a stub user");
            destination.Subscriptions.AddRange(stub.Subscriptions);
            foreach (var owner in purchaseOwners.Where(o => o.Value == stub.Uuid).ToList())
                purchaseOwners[owner.Key] = destination.Uuid;
            stub.Subscriptions.Clear();
            return UserData(destination);
        }

        static object CreateProfile(User user, ProfileRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.Nickname))
                throw new HttpError(400, "No nickname");
            var profile = new JsonObject { ["id"] = Guid.NewGuid().ToString(), ["nickname"] = request.Nickname, ["metadata"] = new JsonArray() };
            user.Family.Add(profile);
            return profile;
        }

        static JsonObject ProfileById(User user, string id) =>
            user.Family.FirstOrDefault(p => (string)p["id"] == id) ?? throw new HttpError(404, $"No profile {id}");

        static object UpdateProfile(JsonObject profile, ProfileRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.Nickname))
                throw new HttpError(400, "No nickname");
            profile["nickname"] = request.Nickname;
            return profile;
        }

        static object DeleteProfile(User user, string id)
        {
            JsonObject profile = ProfileById(user, id);
            user.Family.Remove(profile);
            return profile;
        }

        object SaveAppReport(User user, string profileId, string bundleId, string json)
        {
            ProfileById(user, profileId);
            try { JsonNode.Parse(json); }
            catch (JsonException) { throw new HttpError(400, "The report is not JSON"); }
            appReports.Add(new AppReport(user.Uuid, profileId, bundleId, json));
            return new { id = appReports.Count };
        }

        object Redeem(User caller, string teacher, string token)
        {
            StudentPass pass = passes.FirstOrDefault(p => p.Token == token) ?? throw new HttpError(404, $"No student pass {token}", 41);
            if (pass.Teacher != teacher)
                throw new HttpError(400, $"The student pass {token} is not {teacher}'s", 47);
            if (!pass.RedeemedBy.Contains(caller.Uuid))
            {
                if (pass.RedeemedBy.Count >= pass.Redemptions)
                    throw new HttpError(400, $"The student pass {token} is used up", 197);
                pass.RedeemedBy.Add(caller.Uuid);
                caller.Passes.Add((pass, DateTimeOffset.UtcNow));
            }
            return new { featureCoupon = Coupon(pass) };
        }

        // The client's body names the user and the product; the store must know the purchase token, and a token belongs
        // to the first user it came with (err_code 5 for another).
        object SaveReceipt(HttpListenerRequest request, HttpListenerResponse response)
        {
            JsonObject body = JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd()) as JsonObject ?? throw new HttpError(400, "No body");
            string userId = (string)body["app_user_id"], productId = (string)body["product_id"], purchaseToken = (string)body["fetch_token"];
            bool nonConsumable = (bool?)body["consumable"] ?? false;
            User user = users.FirstOrDefault(u => u.Uuid == userId);
            if (user == null)
                return ReceiptResult(response, 2, $"No user {userId}");
            if (purchaseToken == null || !storePurchases.TryGetValue(purchaseToken, out string sold) || sold != productId)
                return ReceiptResult(response, 3, "The store does not know this purchase");
            if (purchaseOwners.TryGetValue(purchaseToken, out string owner) && owner != user.Uuid)
                return ReceiptResult(response, 5, "Receipt is already associated with a different account");
            receipts.Add(new Receipt(request.Headers["X-Platform"], user.Uuid, productId, (string)body["package_name"], purchaseToken, nonConsumable));
            if (owner == null)
            {
                purchaseOwners[purchaseToken] = user.Uuid;
                JsonObject plan = Plan(productId);
                if (nonConsumable)
                    user.Subscriptions.Add(new Subscription(productId, productId, productId, plan == null ? new List<string>() : FeatureNames(plan), DateTimeOffset.MaxValue));
                else if (plan != null)
                    user.Subscriptions.Add(SubscriptionOf(plan, productId, Days(plan)));
                else
                    return ReceiptResult(response, 4, $"No plan has the product {productId}");
            }
            return new { result = new { err_code = 0, errid = "", message = "ok", serverRetrySecs = 0 } };
        }

        static object ReceiptResult(HttpListenerResponse response, int code, string message)
        {
            response.StatusCode = 400;
            return new { result = new { err_code = code, errid = Guid.NewGuid().ToString(), message, serverRetrySecs = 0 } };
        }

        // The plans of a product: the client prefixes the plan codes to make the store's product ids.
        JsonObject Plan(string productId) =>
            (plans["mobile.family-plans"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .FirstOrDefault(p => (string)p["planCode"] is string code && (productId == code || productId.EndsWith("." + code) || productId.EndsWith("_" + code)));

        static List<string> FeatureNames(JsonObject plan) =>
            (plan["features"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(f => (string)f["name"]).ToList();

        static Subscription SubscriptionOf(JsonObject plan, string productId, int days) =>
            new Subscription((string)plan["planCode"], (string)plan["planName"] ?? (string)plan["planCode"], productId, FeatureNames(plan), DateTimeOffset.UtcNow.AddDays(days));

        static int Days(JsonObject plan)
        {
            int length = (int?)plan["planIntervalLength"] ?? 1;
            return ((string)plan["planIntervalUnit"] ?? "month").ToLowerInvariant() switch
            {
                "day" => length,
                "week" => 7 * length,
                "year" => 365 * length,
                _ => 30 * length,
            };
        }

        Video VideoById(string id) => videos.FirstOrDefault(v => v.Id == id) ?? throw new HttpError(404, $"No video {id}");

        // The master playlist names each subtitles playlist by its full URL.
        string MasterPlaylist(Video video)
        {
            var text = new StringBuilder("#EXTM3U\n");
            foreach (string language in video.Subtitles.Keys)
                text.Append($"#EXT-X-MEDIA:TYPE=SUBTITLES,GROUP-ID=\"subs\",NAME=\"{language}\",LANGUAGE=\"{language}\",URI=\"{Url}videos/{Uri.EscapeDataString(video.Id)}/subtitles/{language}.m3u8\"\n");
            text.Append("#EXT-X-STREAM-INF:BANDWIDTH=1280000,SUBTITLES=\"subs\"\nvideo.m3u8\n");
            return text.ToString();
        }

        static string SubtitlesPlaylist(Video video, string language)
        {
            if (!video.Subtitles.ContainsKey(language))
                throw new HttpError(404, $"No {language} subtitles for {video.Id}");
            return $"#EXTM3U\n#EXT-X-TARGETDURATION:3600\n#EXTINF:3600.0,\ntexttrack/{language}.vtt\n#EXT-X-ENDLIST\n";
        }

        static string Vtt(Video video, string file)
        {
            string language = file.EndsWith(".vtt") ? file.Substring(0, file.Length - 4) : file;
            return video.Subtitles.TryGetValue(language, out string vtt) ? vtt : throw new HttpError(404, $"No {language} subtitles for {video.Id}");
        }

        static NameValueCollection Form(HttpListenerRequest request) => HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());

        static T Read<T>(HttpListenerRequest request) =>
            JsonSerializer.Deserialize<T>(new StreamReader(request.InputStream).ReadToEnd(), Json) ?? throw new HttpError(400, "No body");

        static string NewToken() => Base64Url(RandomNumberGenerator.GetBytes(24));

        static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
