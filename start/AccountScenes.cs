// The scene stand-ins of the account services (012): the ProjectContext prefab, "ScLoginAccess" and "MainMenu", with the
// objects that the code names in them; the game's scenes, its first one with what the account services add to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalreLin.AccountServices.Accessibility;
using TalreLin.AccountServices.Analytics;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Legal;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.MainMenu;
using TalreLin.AccountServices.MainMenu.CanvasPager;
using TalreLin.AccountServices.MainMenu.Escape;
using TalreLin.AccountServices.ModeComponents;
using TalreLin.AccountServices.Profiles.Controller;
using TalreLin.AccountServices.Profiles.Installers;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.StatusMenu.Controllers;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.BigNumbers.App;
using TalreLin.BigNumbers.Menus.IntroPuzzle;
using TalreLin.BigNumbers.ModeComponents;
using TalreLin.BigNumbers.Utilities;
using TalreLin.Views.Spinners;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using VALROVIA.Glocalization;
using Zenject;

namespace Start
{
    public static partial class Scenes
    {
        /// <summary>
        /// The game's own registrations run first, and the resources and scenes below are
        /// registered after them. ScIntroPuzzle is built by the account version, which wraps the
        /// game's intro scene.
        /// </summary>
        public static void RegisterAccount()
        {
            RegisterGame();
            // Zenject loads its project context from a Resources prefab named ProjectContext, so
            // this name decides which container every scene inherits.
            Host.RegisterResource("ProjectContext", Host.Asset(AccountProjectContext));
            Host.RegisterScene("ScLoginAccess", LoginAccessScene);
            Host.RegisterScene("MainMenu", MainMenuScene);
            // Title_UI is an empty object holding just a RectTransform.
            Host.RegisterResource("Navigation/Title_UI", Host.Asset(() => new GameObject("Title_UI", typeof(RectTransform))));
            Host.RegisterScene("ScIntroPuzzle", AccountIntroPuzzleScene);
        }

        // The game's first scene as the account services need it: its scene context also installs their profile session
        // (it hands the scene's objects the profile and its session, and injects the reset command), and the scene holds
        // the profile session's menu, shown in their layer, whose button goes to the parent area (there: quits the session).
        static void AccountIntroPuzzleScene()
        {
            IntroPuzzleScene();
            // Relies on IntroPuzzleScene having made an object named SceneContext with a
            // SceneContext component; otherwise Find returns null and this line throws.
            var context = GameObject.Find("SceneContext").GetComponent<SceneContext>();
            // Set writes the named serialized field and returns the installer, so it can be
            // appended on the next line.
            var session = Set(context.gameObject.AddComponent<ProfileSessionMonoInstaller>(), "profileAvatarBundle",
                Resources.Load<ProfileAvatarBundle>("TalreLin/AccountServices/ProfileAvatarBundle"));
            // Append keeps the scene's existing installers and puts the profile session installer
            // after them; ToList turns the sequence back into a list.
            context.Installers = context.Installers.Append(session).ToList();
            var menu = Add<ProfileSessionMenuVisibilityComponent>("ProfileSessionMenu", null);
            // The parent area is a child of the menu, so deactivating the menu's object also
            // deactivates the area.
            var parentArea = Add<BubbleChildLoadParentsArea>("ParentArea", menu.transform);
            parentArea.transform.position = new Vector3(-7f, 4f, 0f);
            // The BoxCollider gives the area a physics shape at (-7, 4, 0), and the Touchable
            // added on the same object goes into its touchable field.
            parentArea.gameObject.AddComponent<BoxCollider>();
            Set(parentArea, "touchable", parentArea.gameObject.AddComponent<Touchable>());
        }

        // The ProjectContext prefab: the game's app context and the account services' installer assets (the app context
        // first: the storage that it binds is the one that the account services keep their data in), the spinner, the
        // accessibility plug-in and the dialogs.
        static GameObject AccountProjectContext()
        {
            // ProjectContext is added in the GameObject constructor, so GetComponent finds it on
            // the next line.
            var root = new GameObject("ProjectContext", typeof(ProjectContext));
            var context = root.GetComponent<ProjectContext>();
            // Resources.Load yields null for a missing asset, which would leave a null entry in
            // this array.
            context.ScriptableObjectInstallers = new ScriptableObjectInstaller[]
            {
                Resources.Load<AppContextScriptableInstaller>("BigNumbers/AppContextScriptableInstaller"),
                Resources.Load<AccountServicesScriptableInstaller>("TalreLin/AccountServices/AccountServicesScriptableInstaller"),
            };
            var spinner = Add<SpinnerView>("Spinner", root.transform);
            var accessibility = Add<UAP_AccessibilityManager>("Accessibility", root.transform);
            // ZenjectBinding binds the spinner and the accessibility manager into the project
            // container, where every scene context can resolve them.
            root.AddComponent<ZenjectBinding>().Components = new Component[] { spinner, accessibility };
            var dialogs = Add<UserDialogManager>("Dialogs", root.transform);
            // The choice provider sits under the dialog manager and gets the shared ChoiceDialog
            // asset as its userDialogPrefab.
            Set(Add<UserChoiceDialogProvider>("Choice", dialogs.transform), "userDialogPrefab", ChoiceDialog());
            // Replaces any installers on the context with just the dialog system installer, which
            // is handed the dialog manager built above.
            context.Installers = new MonoInstaller[] { Set(dialogs.gameObject.AddComponent<UserDialogSystemMonoInstaller>(), "userDialogManager", dialogs) };
            return root;
        }

        /// <summary>
        /// Built through Host.Asset; each serialized field of the dialog is filled by name with a
        /// child object made for it.
        /// </summary>
        static UserChoiceDialog ChoiceDialog() => Host.Asset(() =>
        {
            var dialog = new GameObject("ChoiceDialog").AddComponent<UserChoiceDialog>();
            Set(dialog, "title", Add<Text>("Title", dialog.transform));
            Set(dialog, "message", Add<Text>("Message", dialog.transform));
            Set(dialog, "okButton", Labelled(Add<Button>("Ok", dialog.transform)));
            Set(dialog, "cancelButton", Labelled(Add<Button>("Cancel", dialog.transform)));
            Set(dialog, "closeButton", Add<Button>("Close", dialog.transform));
            Set(dialog, "overlayButton", Add<Button>("Overlay", dialog.transform));
            Set(dialog, "progress", Add<View>("Progress", dialog.transform));
            return dialog;
        });

        // A button with the label that a dialog sets.
        static Button Labelled(Button button)
        {
            // The child is named Label, and the login scene relies on that name when it looks up
            // WrongUser/Label.
            Add<Text>("Label", button.transform);
            return button;
        }

        // The login scene: its context runs the installers that the account services name for it, over its screens, with
        // the language menu above them.
        static void LoginAccessScene()
        {
            var installer = Resources.Load<AccountServicesScriptableInstaller>("TalreLin/AccountServices/AccountServicesScriptableInstaller");
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            // Each entry whose scene name matches overwrites the installers, so with several
            // matches the last one wins, and with none the context keeps its defaults.
            foreach (AccountServicesScriptableInstaller.SceneInstaller scene in installer.SceneInstallers)
            {
                if (scene.sceneField.SceneName == "ScLoginAccess") context.ScriptableObjectInstallers = scene.installers;
            }
            MainCamera();
            Transform canvas = Object("Canvas").transform;

            // Each Screen call returns the controller and its hidden view, both named from the
            // given name, e.g. UserType and UserTypeController.
            var userType = Screen<UserTypeSelectionMenuController, UserTypeSelectionMenuView>("UserType", canvas);
            Set(userType.view, "studentButton", Add<Button>("Student", userType.view.transform));
            Set(userType.view, "teacherButton", Add<Button>("Teacher", userType.view.transform));
            Set(userType.view, "parentButton", Add<Button>("Parent", userType.view.transform));
            Set(userType.view, "spinner", Add<View>("Spinner", userType.view.transform));
            Set(userType.view, "overlay", Add<View>("Overlay", userType.view.transform));
            // The inner Set returns the outdated-app controller with its dialog assigned, and that
            // controller is what the user-type controller receives.
            var outdated = userType.controller.gameObject.AddComponent<OutdatedAppDialogController>();
            Set(userType.controller, "outdatedAppDialogController", Set(outdated, "dialog", SimpleDialog("OutdatedApp", canvas)));
            // The terms controller lives on the view's object, and its two buttons are children of
            // the view.
            var terms = userType.view.gameObject.AddComponent<TermsAndPrivacyController>();
            Set(terms, "privacyPolicyButton", Add<Button>("PrivacyPolicy", userType.view.transform));
            Set(terms, "termsAndConditionsButton", Add<Button>("TermsAndConditions", userType.view.transform));

            var welcome = Screen<WelcomeBackMenuController, WelcomeBackMenuView>("WelcomeBack", canvas);
            Set(welcome.view, "profileAvatarView", AvatarView("Avatar", welcome.view.transform));
            Set(welcome.view, "wrongUserButton", Labelled(Add<Button>("WrongUser", welcome.view.transform)));
            // Must follow Labelled above, which created the WrongUser/Label child that Find looks
            // up; without it Find returns null and GetComponent throws.
            Set(welcome.view, "wrongUserButtonText", welcome.view.transform.Find("WrongUser/Label").GetComponent<Text>());
            // The wrong-user parent is the view's own transform rather than a separate object.
            Set(welcome.view, "wrongUserParent", welcome.view.transform);
            Set(welcome.view, "welcomeBackMessage", Add<Text>("Message", welcome.view.transform));
            // The welcome shows the current profile, as the scene's profile-view refresher hands it on.
            context.Installers = new MonoInstaller[] { context.gameObject.AddComponent<ProfileViewRefresherInstaller>() };
            // With AllInterfaces, the welcome view is bound under each interface it implements,
            // not under its concrete type.
            var binding = context.gameObject.AddComponent<ZenjectBinding>();
            binding.Components = new Component[] { welcome.view };
            binding.BindType = ZenjectBinding.BindTypes.AllInterfaces;

            var avatar = Screen<AvatarSelectionMenuController, AvatarSelectionMenuView>("AvatarSelection", canvas);
            // The avatar selection screen gets a profile editor built by EditorView inside its
            // view.
            Set(avatar.view, "profileEditorView", EditorView("Editor", avatar.view.transform));

            var joinClass = Screen<JoinClassMenuController, JoinClassMenuView>("JoinClass", canvas);
            Set(joinClass.view, "classCode", Add<InputField>("Code", joinClass.view.transform));
            Set(joinClass.view, "joinButton", Add<Button>("Join", joinClass.view.transform));

            var onboarding = Screen<UnconventionalOnboardingMenuController, UnconventionalOnboardingMenuView>("Onboarding", canvas);
            Set(onboarding.view, "onboardingMessage", Add<Text>("Message", onboarding.view.transform));
            Set(onboarding.view, "goToTalreLinAccountButton", Add<Button>("GoToAccount", onboarding.view.transform));
            Set(onboarding.view, "spinner", Add<View>("Spinner", onboarding.view.transform));
            Set(onboarding.view, "noomAnimator", Add<Animator>("Noom", onboarding.view.transform));

            LocaleMenu(canvas);
        }

        // The language menu: its launcher, shown where the app has more than one locale, names the language and opens the
        // menu, whose buttons (one a locale) set the language of the screens; each choice is logged to analytics.
        static void LocaleMenu(Transform canvas)
        {
            // The launcher is a locale button built on the Language object itself, with the same
            // parts as the menu's per-locale buttons.
            var launcher = LocaleButton(Object("Language", canvas));
            // The menu gets the fading canvas group and starts invisible, while the launcher stays
            // as built.
            var menu = Hidden(Add<LocaleSelectionMenu>("LanguageMenu", canvas));
            // The per-locale button template comes from Host.Asset and is built on a fresh
            // RectTransform object.
            Set(menu, "localeSelectionButtonPrefab", Host.Asset(() => LocaleButton(new GameObject("Locale", typeof(RectTransform)))));
            Set(menu, "titleText", Add<Text>("Title", menu.transform));
            Set(menu, "container", Rect("Locales", menu.transform));
            Set(menu, "closeButton", Add<Button>("Close", menu.transform));
            var controller = Add<LocaleSelectionMenuController>("LanguageMenuController", canvas);
            // The controller gets both the menu and its launcher; the activator and the analytics
            // listener sit on the controller's object and reference that same launcher and menu.
            Set(controller, "myLocaleChoiceMenu", menu);
            Set(controller, "myLocaleChoiceMenuLauncher", launcher);
            Set(controller.gameObject.AddComponent<LocaleSelectionMenuActivator>(), "menuLauncher", launcher);
            Set(controller.gameObject.AddComponent<LocaleSelectionAnalyticsListener>(), "localeSelectionMenu", menu);
        }

        // A locale's button: its flag and its name.
        static LocaleSelectionMenuButton LocaleButton(GameObject go)
        {
            var button = go.AddComponent<LocaleSelectionMenuButton>();
            // The button and image go on the given object and the text on its Label child, so one
            // builder serves both the scene launcher and the template.
            Set(button, "button", go.AddComponent<Button>());
            Set(button, "image", go.AddComponent<Image>());
            Set(button, "text", Add<Text>("Label", go.transform));
            return button;
        }

        /// <summary>
        /// The MainCamera tag is what Camera.main looks up.
        /// </summary>
        static void MainCamera() => Add<Camera>("Main Camera", null).gameObject.tag = "MainCamera";

        // A screen: its controller, and its view on a canvas of its own, faded out until the flow shows it.
        static (TController controller, TView view) Screen<TController, TView>(string name, Transform canvas) where TController : ScreenController where TView : View
        {
            // The view is hidden before its controller exists, and the controller is linked to it
            // through its screen field.
            var view = Hidden(Add<TView>(name, canvas));
            var controller = Add<TController>(name + "Controller", canvas);
            Set(controller, "screen", view);
            return (controller, view);
        }

        // A view that a canvas group fades in and out, invisible on start.
        static T Hidden<T>(T view) where T : View
        {
            // Its own Canvas and a CanvasGroup give the view something to fade; the animator
            // drives the fade, and InvisibleOnStart keeps the view unseen until it is shown.
            view.gameObject.AddComponent<Canvas>();
            view.gameObject.AddComponent<CanvasGroup>();
            view.gameObject.AddComponent<CanvasGroupViewAnimator>();
            view.InvisibleOnStart = true;
            return view;
        }

        /// <summary>
        /// Serves both the OutdatedApp and Logout dialogs: a hidden view with validate, cancel and
        /// close buttons and a spinner.
        /// </summary>
        static LoginAccessSimpleDialogView SimpleDialog(string name, Transform parent)
        {
            var dialog = Hidden(Add<LoginAccessSimpleDialogView>(name, parent));
            Set(dialog, "validateButton", Add<Button>("Validate", dialog.transform));
            Set(dialog, "cancelButton", Add<Button>("Cancel", dialog.transform));
            Set(dialog, "closeButton", Add<Button>("Close", dialog.transform));
            Set(dialog, "spinner", Add<View>("Spinner", dialog.transform));
            return dialog;
        }

        static ProfileAvatarView AvatarView(string name, Transform parent)
        {
            // The Image and the Button sit on the view's own object, so the whole avatar acts as
            // the button.
            var view = Add<ProfileAvatarView>(name, parent);
            Set(view, "image", view.gameObject.AddComponent<Image>());
            Set(view, "launch", view.gameObject.AddComponent<Button>());
            return view;
        }

        static ProfileEditorView EditorView(string name, Transform parent)
        {
            var view = Add<ProfileEditorView>(name, parent);
            Set(view, "profileName", Add<InputField>("Name", view.transform));
            Set(view, "overlay", Add<Button>("Overlay", view.transform));
            Set(view, "validate", Add<Button>("Validate", view.transform));
            Set(view, "close", Add<Button>("Close", view.transform));
            var avatar = Add<ProfileAvatarEditorView>("Avatar", view.transform);
            Set(avatar, "next", Add<Button>("Next", avatar.transform));
            Set(avatar, "previous", Add<Button>("Previous", avatar.transform));
            Set(avatar, "avatar", avatar.gameObject.AddComponent<Image>());
            // 4410 samples at 44100 Hz in one channel make a 0.1 s clip; false means it is not
            // streamed.
            Set(avatar, "switchAvatarAudioClip", AudioClip.Create("SwitchAvatar", 4410, 1, 44100, false));
            Set(view, "avatarEditor", avatar);
            Set(view, "spinner", Add<View>("Spinner", view.transform));
            Set(view, "inline", view.transform);
            return view;
        }

        // The profiles' menu: the profile selector and its launch, the logged-in user with their status menu (profiles'
        // management, accessibility settings, legal information, logout, each logged as navigation), exploration mode, and
        // quit on Escape.
        static void MainMenuScene()
        {
            var installer = Resources.Load<AccountServicesScriptableInstaller>("TalreLin/AccountServices/AccountServicesScriptableInstaller");
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            var installers = new List<ScriptableObjectInstaller>();
            foreach (AccountServicesScriptableInstaller.SceneInstaller scene in installer.SceneInstallers)
            {
                // Unlike the login scene, every matching entry is added, so several matches all
                // install, in asset order.
                if (scene.sceneField.SceneName == "MainMenu") installers.AddRange(scene.installers);
            }
            // The quit-on-Escape installer is made at runtime with CreateInstance and added after
            // the account services' installers.
            installers.Add(ScriptableObject.CreateInstance<QuitApplicationOnEscapeControllerInstaller>());
            context.ScriptableObjectInstallers = installers;
            // Loaded once and used twice: for the user view controller installer, and as the only
            // mode in the user view's enable mask.
            var fullLogin = Resources.Load<LoginAccessMode>("TalreLin/AccountServices/FullLogin");
            context.Installers = new MonoInstaller[]
            {
                Set(context.gameObject.AddComponent<ProfileSessionMonoInstaller>(), "profileAvatarBundle", Resources.Load<ProfileAvatarBundle>("TalreLin/AccountServices/ProfileAvatarBundle")),
                Set(context.gameObject.AddComponent<LoginAccessUserViewControllerInstaller>(), "fullLogin", fullLogin),
            };
            MainCamera();
            Transform canvas = Object("Canvas").transform;

            var title = Object("Title", canvas);
            var decor = Object("Decor", canvas);
            // The pedestal is an Image, unlike the title, decor and tutor arrow, which are plain
            // objects.
            var pedestal = Add<Image>("Pedestal", canvas);
            var tutorArrow = Object("TutorArrow", canvas);
            var selector = Add<ProfileSelectorView>("ProfileSelector", canvas);
            Set(selector, "profilePrefab", SelectorItem());
            // The main menu controller gets the title, tutor arrow, selector, pedestal and decor
            // transform; the profile selector controller is linked to the same selector view.
            var menu = Add<MainMenuController>("MainMenuController", canvas);
            Set(menu, "titleContainer", title);
            Set(menu, "tutorArrow", tutorArrow);
            Set(menu, "profileSelector", selector);
            Set(menu, "pedestal", pedestal);
            Set(menu, "customDecorContainer", decor.transform);
            // 22050 samples at 44100 Hz mono make a 0.5 s clip.
            Set(menu, "start", AudioClip.Create("Start", 22050, 1, 44100, false));
            Set(Add<ProfileSelectorController>("ProfileSelectorController", canvas), "profileSelectorView", selector);

            // The panels are built before the status menu so that its click handlers below can
            // capture them.
            var management = ProfileManagement(canvas);
            var accessibility = AccessibilitySettings(canvas);
            var legal = Legal(canvas);
            var logout = SimpleDialog("Logout", canvas);

            var statusMenu = Hidden(Add<LoginAccessStatusMenuView>("StatusMenu", canvas));
            var profiles = Add<Button>("Profiles", statusMenu.transform);
            profiles.onClick.AddListener(() => management.SetVisible(true));
            // The Profiles button's mode component gets Teacher, Educator, Foundation and
            // Schoolbag as its enable mask.
            Set(profiles.gameObject.AddComponent<UserTypeModeComponent>(), "enableMask", new List<UserType> { UserType.Teacher, UserType.Educator, UserType.Foundation, UserType.Schoolbag });
            var accessibilityButton = Add<Button>("Accessibility", statusMenu.transform);
            // The accessibility button opens the settings view through its switcher, and it also
            // carries an accessibility mode component.
            Set(accessibilityButton.gameObject.AddComponent<AccessibilitySettingMenuViewSwitcher>(), "settingMenuView", accessibility);
            accessibilityButton.gameObject.AddComponent<AccessibilityModeComponent>();
            var legalButton = Add<Button>("Legal", statusMenu.transform);
            // Listeners run in the order they are added: the legal panel is shown, then the
            // viewer's header is set.
            legalButton.onClick.AddListener(() => legal.panel.SetVisible(true));
            legalButton.onClick.AddListener(() => legal.viewer.Header = "This application uses the following third-party components:");
            Add<Button>("Logout", statusMenu.transform).onClick.AddListener(() => logout.SetVisible(true));
            var navigation = Add<NavigationAnalyticsController>("NavigationAnalytics", canvas);
            Set(navigation, "sceneName", "MainMenu");
            // NavigationElement`1 is the CLR name of a private nested generic type with one type
            // parameter; MakeGenericType closes it over Button.
            Type element = typeof(NavigationAnalyticsController).GetNestedType("NavigationElement`1", BindingFlags.NonPublic).MakeGenericType(typeof(Button));
            // The private buttons field is read as IList so that items of that closed type can be
            // added without naming it.
            var buttons = (IList)typeof(NavigationAnalyticsController).GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(navigation);
            // GetComponentsInChildren finds the four buttons added above: Profiles, Accessibility,
            // Legal and Logout.
            foreach (Button button in statusMenu.GetComponentsInChildren<Button>())
            {
                // Activator.CreateInstance needs a parameterless constructor. Each Set returns the
                // element, so name, groupName and component are set in turn before the element is
                // added.
                buttons.Add(Set(Set(Set(Activator.CreateInstance(element), "name", "StatusMenu"), "groupName", "StatusMenu"), "component", button));
            }

            Exploration(canvas);

            var user = Add<LoginAccessUserView>("User", canvas);
            // The status view is a child of the user view, with progress, error and ok objects
            // under it, and goes into the user view's status field.
            var status = Add<LoginAccessStatusView>("Status", user.transform);
            Set(status, "progress", Object("Progress", status.transform));
            Set(status, "error", Object("Error", status.transform));
            Set(status, "ok", Object("Ok", status.transform));
            Set(user, "status", status);
            // The ViewToggler links the Menu toggle to the status menu view.
            var toggler = user.gameObject.AddComponent<ViewToggler>();
            Set(toggler, "target", statusMenu);
            Set(toggler, "toggle", Add<Toggle>("Menu", user.transform));
            Set(user.gameObject.AddComponent<LoginAccessModeComponent>(), "enableMask", new List<LoginAccessMode> { fullLogin });

            // Binds the user view, the logout dialog and the status menu into the scene container.
            context.gameObject.AddComponent<ZenjectBinding>().Components = new Component[] { user, logout, statusMenu };
        }

        // Exploration mode: a teacher with the exploration claim sees its notice, which opens its dialog: the contact form and,
        // where the teacher guide is enabled, the exploration teacher guide. The claim is refreshed when the app comes back.
        static void Exploration(Transform canvas)
        {
            // The exploration dialog is a plain hidden view; its controller, on the same object,
            // is handed that view and its buttons.
            var dialog = Hidden(Add<View>("Exploration", canvas));
            var controller = dialog.gameObject.AddComponent<ExplorationModeDialogController>();
            Set(controller, "view", dialog);
            Set(controller, "contactButton", Add<Button>("Contact", dialog.transform));
            var guide = Add<Button>("TeacherGuide", dialog.transform);
            // Only the guide button carries the teacher-guide mode component.
            guide.gameObject.AddComponent<TeacherGuideModeComponent>();
            Set(controller, "teacherGuideButton", guide);
            Set(dialog.gameObject.AddComponent<ViewOverlay>(), "overlay", Add<Button>("Close", dialog.transform));
            var notice = Add<Button>("ExplorationMode", canvas);
            notice.gameObject.AddComponent<ExplorationModeComponent>();
            // The notice sits on the canvas outside the dialog and calls the dialog controller
            // directly when clicked.
            notice.onClick.AddListener(controller.OnExplorationModeVisibleComponentSelection);
            Add<ExplorationClaimRefreshController>("ExplorationClaimRefresh", canvas);
        }

        // A button of the profile selector: the profile's avatar, its name and a mark while it is selected.
        static Button SelectorItem() => Host.Asset(() =>
        {
            // The Image sits on the button's own object; Name and Selected are its children.
            var item = new GameObject("Profile", typeof(RectTransform), typeof(Image)).AddComponent<Button>();
            Add<Text>("Name", item.transform);
            Object("Selected", item.transform);
            return item;
        });

        // The profiles' management panel, shown by the status menu's button: the list of profiles with their actions, the
        // creator and the editor, the import; back reloads the menu.
        static View ProfileManagement(Transform canvas)
        {
            var panel = Add<View>("ProfileManagement", canvas);
            // The panel starts hidden twice over: its visible field is false and its object is
            // inactive, without the canvas group that Hidden adds.
            Set(panel, "visible", false);
            panel.gameObject.SetActive(false);
            var controller = panel.gameObject.AddComponent<ProfileManagementController>();
            Set(controller, "settings", new ProfileManagementController.Settings { localProfilesEnabled = true });
            Set(controller, "backButton", Add<Button>("Back", panel.transform));
            Set(controller, "createProfileButton", Add<Button>("Create", panel.transform));
            // Each item of the list offers edit, delete and synchronize actions, in that order.
            Set(controller, "profileList", ProfileList("List", panel.transform, ProfileItem("ProfileItem", false, "edit", "delete", "synchronize")));
            // Creator and editor are two separate editor views; only the creator randomizes the
            // avatar when opened.
            var creator = Hidden(EditorView("Creator", panel.transform));
            Set(creator, "randomizeAvatarOnOpen", true);
            Set(controller, "creatorView", creator);
            Set(controller, "editorView", Hidden(EditorView("Editor", panel.transform)));
            // 11025 samples at 44100 Hz mono make a 0.25 s clip.
            Set(controller, "removeProfileAudioClip", AudioClip.Create("RemoveProfile", 11025, 1, 44100, false));

            var importView = Hidden(Add<ProfileImportView>("Import", panel.transform));
            var tabs = Add<ToggleGroup>("Tabs", importView.transform);
            var importList = Add<ProfileMultiList>("Profiles", importView.transform);
            // The import list's inner list is given no item prefab.
            Set(importList, "profileList", ProfileList("List", importList.transform, null));
            Set(importList, "toggleGroup", tabs);
            // Tabs come from the Tab asset and share the ToggleGroup set just above.
            Set(importList, "settings", new ProfileMultiList.Settings { tabPrefab = Tab(), listSettings = new ProfileListView.Settings() });
            Set(importView, "profileList", importList);
            // Both prefabs are named ImportItem but are built by separate Host.Asset calls: the
            // single one has an import action, the multiple one a selection toggle and no actions.
            Set(importView, "viewSettings", new ProfileImportViewSettings { importSingleItemPrefab = ProfileItem("ImportItem", false, "import"), importMultipleItemPrefab = ProfileItem("ImportItem", true) });
            Set(importView, "importMultiple", Add<Button>("ImportSelected", importView.transform));
            Set(importView, "waiting", Add<View>("Waiting", importView.transform));
            Set(importView, "link", Add<Button>("Link", importView.transform));
            Set(importView, "linkDisplay", Add<Text>("Address", importView.transform));
            // The overlay is added first, then fetched with GetComponent to receive its button.
            importView.gameObject.AddComponent<ViewOverlay>();
            Set(importView.GetComponent<ViewOverlay>(), "overlay", Add<Button>("Overlay", importView.transform));
            // The import controller on the panel gets its own ImportProfiles button and the import
            // view, and is then handed to the management controller.
            var import = Add<ProfileImportController>("ImportController", panel.transform);
            Set(import, "importButton", Add<Button>("ImportProfiles", panel.transform));
            Set(import, "importView", importView);
            Set(controller, "importController", import);
            return panel;
        }

        // A tab of the import list: a class, by its name.
        static Toggle Tab() => Host.Asset(() =>
        {
            var tab = new GameObject("Tab", typeof(RectTransform)).AddComponent<Toggle>();
            Add<Text>("Label", tab.transform);
            return tab;
        });

        // A list of profiles: a scroll view whose content lays the items out in a grid, and a message (art) when it is empty.
        static ProfileListView ProfileList(string name, Transform parent, ProfileListItemView itemPrefab)
        {
            var list = Add<ProfileListView>(name, parent);
            // The content is a grid-laid child set as the ScrollRect's content, so the items
            // scroll; separate canvas groups fade the content and the Empty message.
            var scroll = list.gameObject.AddComponent<ScrollRect>();
            var content = Rect("Content", list.transform).gameObject.AddComponent<GridLayoutGroup>();
            scroll.content = (RectTransform)content.transform;
            Set(list, "scrollRect", scroll);
            Set(list, "fadeContent", content.gameObject.AddComponent<CanvasGroup>());
            Set(list, "fadeEmptyMessage", Add<CanvasGroup>("Empty", list.transform));
            // emptyMessageEnabled is on for every list built here; a null item prefab is passed
            // through as it is.
            Set(list, "settings", new ProfileListView.Settings { profileListItemPrefab = itemPrefab, emptyMessageEnabled = true });
            return list;
        }

        // A profile of a list: its avatar, name and classes, its actions (by name), and a selection toggle if asked.
        static ProfileListItemView ProfileItem(string name, bool selectable, params string[] actions) => Host.Asset(() =>
        {
            var item = new GameObject(name, typeof(RectTransform)).AddComponent<ProfileListItemView>();
            Set(item, "canvasGroup", item.gameObject.AddComponent<CanvasGroup>());
            Set(item, "background", item.gameObject.AddComponent<Image>());
            Set(item, "profileAvatar", Add<Image>("Avatar", item.transform));
            Set(item, "profileName", Add<Text>("Name", item.transform));
            Set(item, "groupContainer", Rect("Classes", item.transform));
            Set(item, "groupViewPrefab", Host.Asset(() => new GameObject("Class", typeof(RectTransform)).AddComponent<GroupView>()));
            var container = Rect("Actions", item.transform);
            foreach (string action in actions)
            {
                // The child is named after the action with its first letter upper-cased, e.g. edit
                // gives Edit; an empty action name would throw on action[0].
                var view = Add<ProfileListItemActionView>(char.ToUpper(action[0]) + action.Substring(1), container);
                Set(view, "action", action);
                Set(view, "button", view.gameObject.AddComponent<Button>());
                Set(view, "icon", view.gameObject.AddComponent<Image>());
            }
            Set(item, "actionContainer", container);
            // Only selectable items get the Selection toggle; the others leave that field unset.
            if (selectable) Set(item, "selection", Add<Toggle>("Selection", item.transform));
            return item;
        });

        static RectTransform Rect(string name, Transform parent)
        {
            var rect = new GameObject(name, typeof(RectTransform));
            // With worldPositionStays false, the new object keeps its local position, rotation and
            // scale relative to the parent.
            rect.transform.SetParent(parent, false);
            return (RectTransform)rect.transform;
        }

        // The accessibility settings: navigation on or off, the screen reader on or off, the speech rate.
        static AccessibilitySettingMenuView AccessibilitySettings(Transform canvas)
        {
            var view = Hidden(Add<AccessibilitySettingMenuView>("AccessibilitySettings", canvas));
            Set(view, "accessibilityToggler", Add<Toggle>("Navigation", view.transform));
            Set(view, "accessibilityReaderToggler", Add<Toggle>("Reader", view.transform));
            Set(view, "speechRatioSlider", Add<Slider>("SpeechRate", view.transform));
            Set(view.gameObject.AddComponent<ViewOverlay>(), "overlay", Add<Button>("Close", view.transform));
            return view;
        }

        // The legal information: the third-party components' licences, cut into pages that the pager turns.
        static (View panel, LegalInfoViewer viewer) Legal(Transform canvas)
        {
            // Like the management panel, this one starts hidden through its visible field and an
            // inactive object.
            var panel = Add<View>("Legal", canvas);
            Set(panel, "visible", false);
            panel.gameObject.SetActive(false);
            Set(panel.gameObject.AddComponent<ViewOverlay>(), "overlay", Add<Button>("Close", panel.transform));
            var text = Rect("Text", panel.transform).gameObject.AddComponent<Text>();
            // The pager sits on the panel and fills the Text; the viewer and the pager view both
            // reference this same pager.
            var pager = panel.gameObject.AddComponent<CanvasPager>();
            Set(pager, "textContainer", text);
            var viewer = Add<LegalInfoViewer>("Pages", panel.transform);
            Set(viewer, "canvasPager", pager);
            // verticalLayoutGroup receives the text's RectTransform, not a layout group component.
            Set(viewer, "verticalLayoutGroup", (RectTransform)text.transform);
            Set(viewer, "legalInformation", Resources.Load<LegalInformation>("TalreLin/AccountServices/Legal/LegalInformation"));
            var pagerView = Add<CanvasPagerView>("Pager", viewer.transform);
            Set(pagerView, "canvasPager", pager);
            Set(pagerView, "pageIndex", Add<Text>("Index", pagerView.transform));
            // Previous and Next move the page by -1 and +1 through the pager view.
            Add<Button>("Previous", pagerView.transform).onClick.AddListener(() => pagerView.IncrementPage(-1));
            Add<Button>("Next", pagerView.transform).onClick.AddListener(() => pagerView.IncrementPage(1));
            return (panel, viewer);
        }
    }
}
