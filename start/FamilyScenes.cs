// The scene stand-ins of the family app (017): "TellaRelIntro" with the manager that the other scenes find (its spinner,
// dialogs and composition root) and the launch controller, and the scenes that the manager loads, each with the root
// component that the code names for it and the screens under it; the game's scenes and ProjectContext (created once the
// manager is there, by the first code that asks for it: the game then runs on the family app's layer).
using System;
using System.Collections.Generic;
using System.Linq;
using com.ralvania.familyapp.productdiscovery;
using TalreLin.BigNumbers.Menus.IntroPuzzle;
using TalreLin.BigNumbers.Utilities;
using TalreLin.Views.Spinners;
using TellaRel;
using TellaRel.BrowserDialog;
using TellaRel.GameProfiles;
using TellaRel.Launchpad;
using TellaRel.Login;
using TellaRel.Profiles.View;
using TellaRel.PurchaseMenu;
using TellaRel.RateApp;
using TellaRel.StudentPass;
using TellaRel.Testing;
using TellaRel.UserDialogSystem;
using UnityEngine;
using UnityEngine.Localization.Settings;
using valrovia.ViewSystem;

namespace Start
{
    public static partial class Scenes
    {
        public static void RegisterFamily()
        {
            // The game's scenes come first, so the family's registrations below take their place
            // where names are shared, such as ScIntroPuzzle.
            RegisterGame();
            // Index 0: this selector is asked before any selector already listed.
            LocalizationSettings.StartupLocaleSelectors.Insert(0, new TellaRelSystemLocaleSelector());
            Host.RegisterResource("SceneTransitioner", Host.Asset(() => Wire(new GameObject("SceneTransitioner").AddComponent<SceneTransitioner>())));
            Host.RegisterScene("TellaRelIntro", IntroScene);
            Host.RegisterScene("TellaRelLoginMenu", () => Root<TellaRelLoginMenuController>("LoginMenu"));
            Host.RegisterScene("TellaRelGameMenu", GameMenuScene);
            Host.RegisterScene("TellaRelQuickGameMenu", () => Root<TellaRelQuickGameMenuController>("QuickGameMenu"));
            Host.RegisterScene("TellaRelPurchaseMenu", PurchaseMenuScene);
            Host.RegisterScene("TellaRelLaunchpad", () =>
            {
                var launchpad = Root<TellaRelLaunchpadController>("Launchpad");
                List<LaunchpadAppItem> apps = Apps<LaunchpadAppItem>();
                // Each app gets an island object and no screenshots.
                apps.ForEach(app => (app.island, app.screenshotIds) = (Host.Asset(() => new GameObject("Island")), new string[0]));
                Set(launchpad.GetComponentInChildren<LaunchpadViewController>(true), "appItems", apps);
                Set(launchpad.GetComponentInChildren<LaunchpadAppReel>(true), "appPrefab", Prefab<LaunchpadAppElement>());
            });
            Host.RegisterScene("RalvaniaStudentPassMenu", () => Set(Root<RalvaniaStudentPassViewController>("StudentPassMenu"), "apps", Apps<AppStudentPassItem>()));
            Host.RegisterScene("TellaRelTestConfiguration", () => Set(Root<TestConfigurationView>("TestConfiguration"), "testSettings", ScriptableObject.CreateInstance<TestSettings>()));
            Host.RegisterScene("ScIntroPuzzle", FamilyIntroPuzzleScene);
        }

        // The game's first scene in the family app: the parents' bubble goes to the parent area (there: the family's profile
        // menu, behind its own parent gate) instead of the game's age gate and parent zone.
        static void FamilyIntroPuzzleScene()
        {
            IntroPuzzleScene();
            var parents = GameObject.Find("MenuBubble/BubbleParents").GetComponent<BubbleChild>();
            parents.UseAgeGate = false;
            Set(parents, "m_WinToOpen1", null);
            // The new component answers taps on the same Touchable as the bubble.
            Set(parents.gameObject.AddComponent<BubbleChildLoadParentsArea>(), "touchable", parents.GetComponent<Touchable>());
        }

        // The manager (kept across scenes once the composition root has run) and the launch controller that drives it.
        static void IntroScene()
        {
            MainCamera();
            var managerObject = Object("TellaRelManager");
            var manager = managerObject.AddComponent<TellaRelManager>();
            Set(manager, "spinnerView", Add<SpinnerView>("Spinner", managerObject.transform));
            Set(manager, "userDialogManager", Wire(Add<UserDialogManager>("Dialogs", managerObject.transform), 4, Family));
            foreach (Type provider in new[] { typeof(UserChoiceDialogProvider), typeof(ParentsGateDialogProvider), typeof(BrowserDialogProvider), typeof(AuthenticationBenefitsDialogProvider),
                         typeof(AuthenticationChoicesSubscriberDialogProvider), typeof(AuthenticationChoicesNonSubscriberDialogProvider), typeof(RateAppDialogProvider) })
            {
                // Find("Dialogs") needs the Dialogs object added just above.
                Wire((Component)Object(provider.Name, managerObject.transform.Find("Dialogs")).AddComponent(provider), 3, Family);
            }
            var unaffected = ScriptableObject.CreateInstance<QuickMenuLauncherUnaffectedScenes>();
            // An empty list: no scene is excluded.
            unaffected.scenes = new List<string>();
            Set(managerObject.AddComponent<QuickGameProfileMenuLauncher>(), "tellaRelUnaffectedScenes", unaffected);
            // Unity runs Awake inside AddComponent on an active object, so the bootstrap comes
            // after the manager's fields and siblings are set.
            managerObject.AddComponent<TellaRelBootstrap>();
            // A null parent puts the launch controller at the scene's root.
            Add<TellaRelLaunchController>("LaunchController", null);
        }

        // The profile menu: the profile screen's creator, hidden until asked for, takes nicknames of up to 12 characters;
        // the list has six slots for the profile buttons and the create button; the account buttons' labels carry the email;
        // its controllers find the manager's dialogs.
        static void GameMenuScene()
        {
            var screen = Root<TellaRelProfileMenuController>("GameMenu").GetComponentInChildren<GameProfileScreenController>(true);
            var creator = Set(screen.GetComponentInChildren<GameProfileCreatorView>(true), "nicknameMaxLength", 12);
            creator.InvisibleOnStart = true;
            var list = screen.GetComponentInChildren<GameProfileListView>(true);
            // Slot0 to Slot5.
            Set(list, "slots", Enumerable.Range(0, 6).Select(i => Object($"Slot{i}", list.transform).transform).ToList());
            Set(list, "gameProfileLaunchButtonPrefab", Prefab<GameProfileButton>().GetComponent<GameProfileButton>());
            Set(list, "gameProfileCreateButtonPrefab", Prefab<UnityEngine.UI.Button>().GetComponent<UnityEngine.UI.Button>());
            // DestroyImmediate rather than Destroy, whose removal waits for the end of the frame,
            // so the screen's controllers find only the manager's dialogs.
            foreach (var dialogs in screen.GetComponentsInChildren<UserDialogManager>(true)) UnityEngine.Object.DestroyImmediate(dialogs.gameObject);
            foreach (var account in screen.GetComponentsInChildren<RalvaniaAccountManagementView>(true))
            {
                Set(account, "logoutButtonLocalizedString", new UnityEngine.Localization.LocalizedString("TellaRel", "account_logout_button"));
                Set(account, "deleteAccountButtonLocalizedString", new UnityEngine.Localization.LocalizedString("TellaRel", "account_delete_button"));
            }
        }

        // The paywall, with the selling points that it shows for this app and the feature list wide enough for a feature's text
        // on one line.
        static void PurchaseMenuScene()
        {
            var menu = Root<TellaRelPurchaseController>("PurchaseMenu");
            var choosePlan = Set(menu.GetComponentInChildren<ChoosePlanView>(true), "PurchaseOptionPrefab", Prefab<PurchaseOption>());
            Boxed(choosePlan.transform.Find("CancelAnytimeText"), "CancelAnytime");
            var comparison = Set(menu.GetComponentInChildren<FeatureComparisonView>(true), "featurePrefab", FeatureRow());
            ((RectTransform)comparison.transform.Find("FeatureList")).sizeDelta = new Vector2(1000, 1000);
            // One icon, this app's.
            Set(menu.GetComponentInChildren<PurchaseFlowController>(true), "Icons", new List<AppIcon> { new() { bundleId = Application.identifier } });
            var sellingPoints = menu.GetComponentInChildren<SellingPointsView>(true);
            Boxed(sellingPoints.transform.Find("EntryPointFeatureLabel"), "EntryPointFeature");
            Set(sellingPoints, "Apps", new List<SellingPointsView.AppInfo>
            {
                new()
                {
                    // Keys into the localization tables, not display text.
                    bundleId = Application.identifier, HeroText = "purchase_menu_hero_bignumbers",
                    USPs = new() { new() { Header = "purchase_menu_usp_count_header", Text = "purchase_menu_usp_count_text" }, new() { Header = "purchase_menu_usp_profiles_header", Text = "purchase_menu_usp_profiles_text" } },
                },
            });
            Set(sellingPoints, "USPPrefab", Prefab<USPElement>());
        }

        // The feature comparison's row: its text on one line or two, the app icons' prefab, and each number in a box of its own.
        static FeatureElement FeatureRow() => Host.Asset(() =>
        {
            var row = Prefab<FeatureElement>().GetComponent<FeatureElement>();
            Set(row, "AppIconPrefab", Prefab<UnityEngine.UI.Image>());
            Set(row, "labels", new[] { Add<UnityEngine.UI.Text>("Line1", row.transform), Add<UnityEngine.UI.Text>("Line2", row.transform) });
            Boxed(row.transform.Find("LeftLabel"), "LeftNumber");
            Boxed(row.transform.Find("RightLabel"), "RightNumber");
            return row;
        });

        // A text that the code shows or hides by its parent: the scene file holds it in a box of its own.
        static void Boxed(Transform text, string box) => text.SetParent(Object(box, text.parent).transform, false);

        // A prefab that the scene names by its object: the component that the code takes from its copies.
        static GameObject Prefab<T>() where T : Component => Host.Asset(() => Wire(new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>())).gameObject;

        // A scene's root component on its canvas, with what it references.
        static T Root<T>(string name) where T : Component
        {
            MainCamera();
            return Wire(Add<T>(name, Object("Canvas").transform), 5, Family);
        }

        // What a family scene holds where a field names an abstract type or a screen: a screen controller gets the view
        // of the type it is made for, faded out until the flow shows it; a dialog template, the dialog that its provider shows.
        static Component Family(Type type, Transform at)
        {
            if (typeof(TellaRel.ScreenController).IsAssignableFrom(type))
            {
                // The base ScreenController picks its concrete screen by the object's name.
                Type concrete = type == typeof(TellaRel.ScreenController) ? ScreenFor(at.name) : type;
                var controller = (TellaRel.ScreenController)at.gameObject.AddComponent(concrete);
                Type viewType = typeof(View);
                // Walks the base types, each match replacing the last, so the match furthest up
                // the chain wins. With no match the view stays a plain View.
                for (Type t = concrete; t != null; t = t.BaseType)
                {
                    if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(TellaRel.ScreenController<>) || t.GetGenericTypeDefinition() == typeof(BaseLoginScreenViewController<>))) viewType = t.GetGenericArguments()[0];
                }
                var view = (View)Object("Screen", at).AddComponent(viewType);
                // The canvas group lets the animator fade the view in and out.
                view.gameObject.AddComponent<Canvas>();
                view.gameObject.AddComponent<CanvasGroup>();
                view.gameObject.AddComponent<CanvasGroupViewAnimator>();
                view.InvisibleOnStart = true;
                Set(controller, "screen", Wire(view, 4, Family));
                return controller;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(UserDialog<>))
            {
                // Single throws unless exactly one concrete type in UserChoiceDialog's assembly
                // fits.
                Type dialog = typeof(UserChoiceDialog).Assembly.GetTypes().Single(t => !t.IsAbstract && type.IsAssignableFrom(t));
                return at.gameObject.AddComponent(dialog);
            }
            return null;
        }

        // The screens that the scenes name by field: loading, login and the profile screen.
        static Type ScreenFor(string field) => field switch
        {
            "LoadingScreen" => typeof(LoadingScreenViewController),
            "LoginScreen" => typeof(LoginScreenViewController),
            _ => typeof(GameProfileScreenController),
        };

        // The apps that the launchpad and the student-pass menu list: this one and the reading app.
        static List<T> Apps<T>() where T : AppItem, new() => new()
        {
            // The launchpad compares these ids with Application.identifier to put the running app
            // first.
            new T { IOSBundleId = "com.talrelin.bignumbers", AndroidPackageName = "com.talrelin.bignumbers", DeepLink = "bignumbers://", FeatureName = "bignumbers" },
            new T { IOSBundleId = "com.ralvania.read", AndroidPackageName = "com.ralvania.read", DeepLink = "ralvaniaread://", FeatureName = "read" },
        };
    }
}
