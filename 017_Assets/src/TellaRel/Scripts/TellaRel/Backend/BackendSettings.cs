/*
 * Asset holding backend endpoint URLs and OAuth settings, exposed through IEndPointSettings.
 * Setting BackendEnvironment to anything other than production rewrites each covered URL in place,
 * changing the host "ralvania.it" into "ralvania-<environment>.it". The rewrite changes the stored
 * strings themselves. Setting production later does not restore them, and a second non-production
 * value finds nothing left to replace.
 */
using System;
using UnityEngine;
using OAuth = Ralvania.OAuth;

namespace TellaRel.Backend
{
    [CreateAssetMenu(fileName = "BackendSettings", menuName = "Contoso Tools/BackendSettings", order = 1)]
    public class BackendSettings : ScriptableObject, Service.TellaRelServiceBackend.IEndPointSettings
    {
        [SerializeField]  private BackendEnvironment backendEnvironment;
        
        [SerializeField]  private string loginEndPoint;
        
        [SerializeField]  private string signupEndPoint;
        
        [SerializeField]  private string userDataEndPoint;
        
        [SerializeField]  private string featureCouponEndPoint;
        
        [SerializeField]  private string authenticateEndPoint;

        [SerializeField]  private string sendReceiptEndPoint;
        
        [SerializeField]  private string plansEndPoint;

        [SerializeField]  private string ralvaniaEventEndPoint;
        
        [SerializeField]  private string deleteAccountEndpoint;
        
        [SerializeField]  private string usernameAvailableEndPoint;
        
        /// <summary>
        /// Must be non-null: TokenEndPoint and UpdateEndPoints read and write its fields directly.
        /// </summary>
        [SerializeField] private OAuth.OAuthSettings oauthSettings;

        [SerializeField] private string cdnEndpoint;
        
        [SerializeField] private bool useAnalytics;
        
        public string LoginEndPoint
        {
            get { return loginEndPoint; }
            set { loginEndPoint = value; }
        }

        public string SignupEndPoint
        {
            get { return signupEndPoint; }
            set { signupEndPoint = value; }
        }

        public string UserDataEndPoint
        {
            get { return userDataEndPoint; }
            set { userDataEndPoint = value; }  
        }

        public string FeatureCouponEndPoint
        {
            get { return featureCouponEndPoint; }
            set { featureCouponEndPoint = value; }
        }

        public string AuthenticateEndPoint
        {
            get { return authenticateEndPoint; }
            set { authenticateEndPoint = value; }
        }
        
        public string SendReceiptEndPoint
        {
            get { return sendReceiptEndPoint; }
            set { sendReceiptEndPoint = value; }
        }

        public string PlansEndPoint
        {
            get { return plansEndPoint; }
            set{ plansEndPoint = value; }
        }

        /// <summary>
        /// Has no field of its own and reads and writes the token endpoint inside the OAuth
        /// settings.
        /// </summary>
        public string TokenEndPoint
        {
            get { return oauthSettings.tokenEndpoint; }
            set{ oauthSettings.tokenEndpoint = value; }
        }

        public string UsernameAvailableEndPoint
        {
            get { return usernameAvailableEndPoint; }
            set{ usernameAvailableEndPoint = value;  }
        }

        public string RalvaniaEventEndpoint
        {
            get{ return ralvaniaEventEndPoint; }
            set{ ralvaniaEventEndPoint = value; }
        }

        public string DeleteAccountEndpoint
        {
            get{ return deleteAccountEndpoint; }
            set{ deleteAccountEndpoint = value; }
        }

        public string CDNEndpoint
        {
            get { return cdnEndpoint; }
            set { cdnEndpoint = value; }
        }

        /// <summary>
        /// Getter only, yet UpdateEndPoints assigns fields through it. Those assignments change the
        /// stored settings object itself.
        /// </summary>
        public OAuth.OAuthSettings OAuthSettings
        {
            get { return oauthSettings;}
        }

        public bool UseAnalytics
        {
            get { return useAnalytics; }
        }

        public BackendEnvironment BackendEnvironment
        {
            get { return backendEnvironment; }
            set
            {
                backendEnvironment = value;
                // Production keeps the URLs exactly as configured.
                if (backendEnvironment != BackendEnvironment.production)
                {
                    UpdateEndPoints(backendEnvironment);
                }
            }
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool UseFullScreenBrowser()
        {
            return true;
        }

        /// <summary>
        /// UsernameAvailableEndPoint is not in this list, so its host is never rewritten.
        /// </summary>
        private void UpdateEndPoints(BackendEnvironment environment)
        {
            LoginEndPoint = ConvertEndpoint(LoginEndPoint, environment);
            SignupEndPoint = ConvertEndpoint(SignupEndPoint, environment);
            AuthenticateEndPoint = ConvertEndpoint(AuthenticateEndPoint, environment);
            UserDataEndPoint = ConvertEndpoint(UserDataEndPoint, environment);
            FeatureCouponEndPoint = ConvertEndpoint(FeatureCouponEndPoint, environment);
            SendReceiptEndPoint = ConvertEndpoint(SendReceiptEndPoint, environment);
            PlansEndPoint = ConvertEndpoint(PlansEndPoint, environment);
            RalvaniaEventEndpoint = ConvertEndpoint(RalvaniaEventEndpoint, environment);
            DeleteAccountEndpoint = ConvertEndpoint(DeleteAccountEndpoint, environment);
            OAuthSettings.authorizationEndpoint = ConvertEndpoint(OAuthSettings.authorizationEndpoint, environment);
            OAuthSettings.tokenEndpoint = ConvertEndpoint(OAuthSettings.tokenEndpoint, environment);
            OAuthSettings.revokeTokenEndpoint = ConvertEndpoint(OAuthSettings.revokeTokenEndpoint, environment);
            
            // The CDN URL is rewritten only for stage. Other non-production environments keep the
            // configured CDN host.
            if (environment == BackendEnvironment.stage)
            {
                CDNEndpoint = ConvertEndpoint(CDNEndpoint, environment);
            }
        }

        /// <summary>
        /// Replaces every occurrence of "ralvania.it" and embeds the enum member name. For example,
        /// stage turns "api.ralvania.it/login" into "api.ralvania-stage.it/login". A null setting
        /// would throw.
        /// </summary>
        private static string ConvertEndpoint(string setting, BackendEnvironment backendEnvironment)
        {
            return setting.Replace("ralvania.it", $"ralvania-{backendEnvironment}.it");
        }
    }     
}
