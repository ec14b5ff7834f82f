/*
 * Copies the session's user profile, device secret, id token and token expiry into a
 * SharedLoginUser for the given environment. The current-session overload just reads those values
 * from the Session and delegates.
 */
using System;
using TalreLin.Commands;
using TalreLin.Diagnostics;
using TalreLin.Net;
using TellaRel.Login;
using TellaRel.Service.HttpClients;
using Ralvania.Profiles.Models;
using OAuth = Ralvania.OAuth;
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace TellaRel
{
	public static class GetSharedLoginUserExtension
	{
		public static SharedLoginUser GetSharedLoginUserFromCurrentSession(this Session session, string environment)
		{
			return session.Data.userData.GetSharedLoginUserFromUserData(session.AuthorizationToken, session.IdToken, session.DeviceSecret, environment);
		}

		public static SharedLoginUser GetSharedLoginUserFromUserData(this Service.UserData userData, OAuth.AuthorizationToken authorizationToken, string idToken, string deviceSecret, string environment)
		{
			var sharedUser = new SharedLoginUser
			{
				name = userData.user.name,
				username = userData.user.username,
				uuid = userData.user.uuid,
				avatar = userData.user.avatar,
				environment = environment
			};

			sharedUser.oauth = new SharedLoginOauthData();
			sharedUser.oauth.device_secret = deviceSecret;

			var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Expiry becomes Unix milliseconds in UTC, floored: an expiry 1.5 s after the epoch
			// yields 1500.
			sharedUser.oauth.expires = (long)Math.Floor((authorizationToken.ExpiresAt.ToUniversalTime() - epoch).TotalMilliseconds);

			sharedUser.oauth.id_token = idToken;
			return sharedUser;
		}
	}
}
