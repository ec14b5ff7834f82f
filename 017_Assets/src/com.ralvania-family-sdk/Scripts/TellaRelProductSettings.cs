/*
 * A project-wide settings asset, loaded from Resources, that gathers backend, login,
 * purchase-flow, orientation, analytics and diagnostics configuration and exposes it mostly
 * through read-only properties. A few values are derived rather than stored. The analytics key is
 * picked by backend environment. The tracking string is assembled and cached on first read from
 * inspector pairs plus platform, version, app name and a phone/tablet guess from screen size.
 * OnEnable seeds a default feature comparison list when none is configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using TalreLin.Commands;
using TalreLin.Diagnostics.Logs;
using TalreLin.Diagnostics.Reports;
using TellaRel.Profiles;

namespace TellaRel
{
    /// <summary>
    /// Adds a Create menu entry; Load only finds the asset if it is named by ResourcePath and sits
    /// inside a Resources folder.
    /// </summary>
    [CreateAssetMenu(fileName = "TellaRelProductSettings", menuName = "Ralvania/TellaRelProductSettings", order = 1)]
    public class TellaRelProductSettings : ScriptableObject
    {
        /// <summary>
        /// Unity cannot serialize dictionaries, so key/value tracking parameters are kept as a list
        /// of these pairs.
        /// </summary>
        [Serializable]
        public class SerializableKeyValueStringPair
        {
            public string Key;
            public string Value;
        }

        public const string ResourcePath = "TellaRelProductSettings";

        /// <summary>
        /// ralvaniaAppName is also written into the AppName entry of the tracking string.
        /// </summary>
        [Header("Project-Specific Settings")]
        [SerializeField] string ralvaniaAppName;
        /// <summary>
        /// BackendEnvironment, and through it AmplitudeAPIKey, read from this object, so it has to
        /// be assigned.
        /// </summary>
        [SerializeField] Backend.BackendSettings backendSettings;
        [SerializeField] ProfileSystemInstaller profileSystemInstaller;
        [SerializeField] List<string> quickMenuLauncherUnaffectedScenes = new List<string>();
        [SerializeField] CommandScriptableObject clearGameDataCommand;
        [SerializeField] CommandScriptableObject clearDataCommand;
        [SerializeField] CommandScriptableObject logoutCommand;
        [SerializeField] bool supportsFreeplay;
        [SerializeField] bool showAppsHubAtStart;
        [SerializeField] bool logoutEnabled;
        [SerializeField] bool deleteAccountEnabled;
        [SerializeField] bool sharedLogInEnabled;
        [SerializeField] int sessionsBeforeShowingAppsHub;
        /// <summary>
        /// If this is left empty in the inspector, OnEnable replaces it with the default feature
        /// rows.
        /// </summary>
        [SerializeField] List<Feature> features;

        [Header("Purchase Flow")]
        [Tooltip("Algebra 5, 12 and Geometry is unable to display Ralvania UI on top of game.")]
        [SerializeField]
        CommandScriptableObject beforeShowUIModalCommand;

        [SerializeField] CommandScriptableObject afterClosingUIModalCommand;
        /// <summary>
        /// Field initializers give new assets a non-null default instance here and for the
        /// diagnostics and logger settings below.
        /// </summary>
        [SerializeField] NonConsumablesSettings nonConsumablesSettings = new NonConsumablesSettings();
        [SerializeField] string featureName;
        [SerializeField] OrientationSettings orientationSettings;
        [SerializeField] LegacyAppsInstallInstructions legacyAppsInstallInstructions;
        /// <summary>
        /// Only one of these two keys is ever returned, chosen by AmplitudeAPIKey.
        /// </summary>
        [SerializeField] string amplitudeProductionAPIKey;
        [SerializeField] string amplitudeExperimentalAPIKey;
        /// <summary>
        /// Entries set here come first in the tracking string; reading XRalvaniaTracking appends
        /// four more to this same list.
        /// </summary>
        [SerializeField] List<SerializableKeyValueStringPair> xRalvaniaTrackingParameters;

        [Header("Oauth Settings")]
        [SerializeField] string oauthClientIdMobile;
        [SerializeField] string oauthRedirectUriMobile;

        [SerializeField] bool quickGameProfileOnFocusEnabled;
        [SerializeField] string googleAuthIOSReverseClientId;
        [SerializeField] string googleAuthIOSClientId;
        [SerializeField] string googleAuthWebClientId;

        [Header("Diagnostics Settings")]
        [SerializeField] DiagnosticsReporter.Settings diagnosticsReporterSettings = new DiagnosticsReporter.Settings
        {
            endPoint = "https://diagnostics.example/diagnostics",
        };

        [SerializeField] DiagnosticsFolderReportBuilder.Settings diagnosticsFolderReportBuilderSettings =
            new DiagnosticsFolderReportBuilder.Settings();

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name, so existing assets
        /// keep their setting.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("fileLoggerEnabled")]
        bool loggerEnabled;

        [SerializeField] ApplicationLogger.Settings applicationLoggerSettings = new ApplicationLogger.Settings();

        /// <summary>
        /// File logger defaults: a size limit and a relative file path.
        /// </summary>
        [SerializeField] FileLogger.Settings fileLoggerSettings = new FileLogger.Settings
        {
            maxSize = 8388608,
            filePath = "data",
        };

        /// <summary>
        /// Private without SerializeField, so Unity does not save it, and the cache is rebuilt once
        /// per loaded instance.
        /// </summary>
        string xRalvaniaTracking;

        /// <summary>
        /// Resources.Load returns null when no asset exists at ResourcePath, so callers get null
        /// rather than an exception.
        /// </summary>
        public static TellaRelProductSettings Load()
        {
            return Resources.Load<TellaRelProductSettings>(ResourcePath);
        }

        public string RalvaniaAppName => ralvaniaAppName;
        public string FeatureName => featureName;
        /// <summary>
        /// The setter is internal, so only code in this assembly can swap the installer.
        /// </summary>
        public ProfileSystemInstaller ProfileSystemInstaller { get => profileSystemInstaller; 
            internal set => profileSystemInstaller = value; }
        public bool LogoutEnabled => logoutEnabled;
        public bool DeleteAccountEnabled => deleteAccountEnabled;
        public bool SupportsFreeplay => supportsFreeplay;
        public bool ShowAppsHubAtStart => showAppsHubAtStart;
        public int SessionsBeforeShowingAppsHub => sessionsBeforeShowingAppsHub;
        public LegacyAppsInstallInstructions LegacyAppsInstallInstructions => legacyAppsInstallInstructions;
        public OrientationSettings OrientationSettings => orientationSettings;
        public string OauthClientIdMobile => oauthClientIdMobile;
        public string OauthRedirectUriMobile => oauthRedirectUriMobile;
        public string GoogleAuthIOSClientId => googleAuthIOSClientId;
        public string GoogleAuthWebClientId => googleAuthWebClientId;
        /// <summary>
        /// Reads and writes straight through to backendSettings; no copy is kept here.
        /// </summary>
        public BackendEnvironment BackendEnvironment { 
            get => backendSettings.BackendEnvironment;
            internal set => backendSettings.BackendEnvironment = value;
        }
        public string GoogleAuthIOSReverseClientId => googleAuthIOSReverseClientId;
        /// <summary>
        /// Any environment other than production, including a default value, gets the experimental
        /// key.
        /// </summary>
        public string AmplitudeAPIKey => BackendEnvironment == BackendEnvironment.production
            ? amplitudeProductionAPIKey
            : amplitudeExperimentalAPIKey;
        public bool QuickGameProfileOnFocusEnabled => quickGameProfileOnFocusEnabled;
        public List<string> QuickMenuLauncherUnaffectedScenes => quickMenuLauncherUnaffectedScenes;
        public NonConsumablesSettings NonConsumablesSettings => nonConsumablesSettings;
        public DiagnosticsReporter.Settings DiagnosticsReporterSettings => diagnosticsReporterSettings;
        public DiagnosticsFolderReportBuilder.Settings DiagnosticsFolderReportBuilderSettings => diagnosticsFolderReportBuilderSettings;
        public bool LoggerEnabled => loggerEnabled;
        public ApplicationLogger.Settings ApplicationLoggerSettings => applicationLoggerSettings;
        public FileLogger.Settings FileLoggerSettings => fileLoggerSettings;
        public List<Feature> Features => features;
        public CommandScriptableObject LogoutCommand => logoutCommand;
        public CommandScriptableObject ClearDataCommand => clearDataCommand;
        public CommandScriptableObject ClearGameDataCommand => clearGameDataCommand;
        public CommandScriptableObject BeforeShowUIModalCommand => beforeShowUIModalCommand;
        public CommandScriptableObject AfterClosingUIModalCommand => afterClosingUIModalCommand;

        /// <summary>
        /// Returns the cached string once it is built. Otherwise it appends Platform, AppVersion,
        /// AppName and DeviceType pairs after any inspector pairs and joins each as Key/Value with
        /// semicolons. For example, with no inspector pairs on an Android tablet at version 1.0
        /// with app name Demo, the result is
        /// Platform/Android;AppVersion/1.0;AppName/Demo;DeviceType/tablet.
        /// </summary>
        public string XRalvaniaTracking
        {
            get
            {
                if (!string.IsNullOrEmpty(xRalvaniaTracking))
                {
                    return xRalvaniaTracking;
                }

                // Any platform other than Android or iOS, desktop players included, reports
                // Editor.
                var platform = Application.platform == RuntimePlatform.Android
                    ? "Android"
                    : (Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Editor");
                // The pairs are added to the serialized list itself, so the list still holds them
                // after the first read.
                xRalvaniaTrackingParameters.Add(new SerializableKeyValueStringPair()
                    { Key = "Platform", Value = platform });
                var appVersion = Application.version;
                xRalvaniaTrackingParameters.Add(new SerializableKeyValueStringPair()
                    { Key = "AppVersion", Value = appVersion });
                xRalvaniaTrackingParameters.Add(new SerializableKeyValueStringPair()
                    { Key = "AppName", Value = ralvaniaAppName });
                var deviceType = GetDeviceType();
                xRalvaniaTrackingParameters.Add(new SerializableKeyValueStringPair()
                    { Key = "DeviceType", Value = deviceType });

                xRalvaniaTracking = string.Join(";", xRalvaniaTrackingParameters.Select(x => $"{x.Key}/{x.Value}"));
                return xRalvaniaTracking;
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter is public.
        /// </summary>
        public Backend.BackendSettings BackendSettings { 
            get => backendSettings;
            set => backendSettings = value; 
        }

        /// <summary>
        /// Converts pixel sizes to inches via Screen.dpi and applies Pythagoras. For example,
        /// 2048x1536 at 264 dpi gives about 7.76 by 5.82 inches, a diagonal near 9.7.
        /// </summary>
        private static float DeviceDiagonalSizeInInches()
        {
            return Mathf.Sqrt(Mathf.Pow(Screen.width / Screen.dpi, 2) + Mathf.Pow(Screen.height / Screen.dpi, 2));
        }

        /// <summary>
        /// Calls a device a tablet when its diagonal exceeds 6.5 inches and its long side is less
        /// than twice its short side. The 2048x1536 example at 264 dpi (9.7 in, ratio below 2) is a
        /// tablet. A 2340x1080 screen at 400 dpi gives about 6.44 in and is a phone whatever its
        /// ratio.
        /// </summary>
        public string GetDeviceType()
        {
            var maxToMinRelation = Mathf.Max(Screen.width, Screen.height)/Mathf.Min(Screen.width, Screen.height);
            var isTablet = DeviceDiagonalSizeInInches() > 6.5f && maxToMinRelation < 2f;
            return isTablet ? "tablet" : "phone";
        }
        
        /// <summary>
        /// Runs whenever Unity enables the asset, so a null or emptied list is refilled each time,
        /// while a list set in the inspector is left alone. Icons are looked up from AppIconLibrary
        /// by identifier at that moment.
        /// </summary>
        void OnEnable()
        {
            if (features == null || features.Count == 0)
            {
                features = new List<Feature>
                {
                    new Feature
                    {
                        // Only this row has numbers on both sides; the second row pairs a left
                        // number with rightInfinity, and the rest show icons with a right
                        // checkmark.
                        text = "purchase_menu_feature_comp_feature_child_profiles", leftNumber = 1, rightNumber = 6
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_daily_learning_challenge",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("com.ralvania.multiplication"),
                            AppIconLibrary.Get("com.ralvania.read"),
                            AppIconLibrary.Get("com.ralvania.numbers")
                        },
                        leftNumber = 3,
                        rightInfinity = true,
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_cognitive_skills",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("com.ralvania.kids.quiz"),
                        },
                        rightCheckmark = true,
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_social_and_emotional_learning",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("com.ralvania.kids.quiz"),
                        },
                        rightCheckmark = true,
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_learn_to_read",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("com.ralvania.read"),
                        },
                        rightCheckmark = true,
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_addition_and_subtraction",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("com.ralvania.numbers"),
                            AppIconLibrary.Get("com.ralvania.bignumbers")
                        },
                        rightCheckmark = true,
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_algebra",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("com.ralvania.algebra5"),
                            AppIconLibrary.Get("com.ralvania.algebra12")
                        },
                        rightCheckmark = true,
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_geometry",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("com.ralvania.geometry"),
                        },
                        rightCheckmark = true,
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_chess",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("com.ralvania.chess"),
                        },
                        rightCheckmark = true,
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_multiplication",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("com.ralvania.multiplication"),
                        },
                        rightCheckmark = true,
                    },
                    new Feature
                    {
                        text = "purchase_menu_feature_comp_feature_create_family_games",
                        appIcons = new[]
                        {
                            AppIconLibrary.Get("no.brinotia.ralvania.controller"),
                        },
                        rightCheckmark = true,
                    }
                };
            }
        }
    }
}
