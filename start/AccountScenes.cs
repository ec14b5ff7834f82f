// The scene stand-ins of the account services (012): the ProjectContext prefab, "ScLoginAccess" and "MainMenu", with the
// objects that the code names in them; the game's first scene stays empty until the game comes in.
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Login.Controllers;
using TalreLin.AccountServices.Login.Views;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.StatusMenu.Controllers;
using TalreLin.AccountServices.StatusMenu.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.Views.Spinners;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace Start
{
    public static partial class Scenes
    {
        public static void RegisterAccount()
        {
            GameHost.Register();
            Host.RegisterResource("ProjectContext", Host.Asset(AccountProjectContext));
            Host.RegisterScene("ScLoginAccess", LoginAccessScene);
            Host.RegisterScene("MainMenu", MainMenuScene);
            Host.RegisterScene("ScIntroPuzzle", () => { });
        }

        // The ProjectContext prefab: the account services' installer asset, the spinner, the accessibility plug-in and the dialogs.
        static GameObject AccountProjectContext()
        {
            var root = new GameObject("ProjectContext", typeof(ProjectContext));
            var context = root.GetComponent<ProjectContext>();
            context.ScriptableObjectInstallers = new ScriptableObjectInstaller[] { Resources.Load<AccountServicesScriptableInstaller>("TalreLin/AccountServices/AccountServicesScriptableInstaller") };
            var spinner = Add<SpinnerView>("Spinner", root.transform);
            var accessibility = Add<UAP_AccessibilityManager>("Accessibility", root.transform);
            root.AddComponent<ZenjectBinding>().Components = new Component[] { spinner, accessibility };
            var dialogs = Add<UserDialogManager>("Dialogs", root.transform);
            Set(Add<UserChoiceDialogProvider>("Choice", dialogs.transform), "userDialogPrefab", ChoiceDialog());
            context.Installers = new MonoInstaller[] { Set(dialogs.gameObject.AddComponent<UserDialogSystemMonoInstaller>(), "userDialogManager", dialogs) };
            return root;
        }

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
            Add<Text>("Label", button.transform);
            return button;
        }

        // The login scene: its context runs the installers that the account services name for it, over its screens.
        static void LoginAccessScene()
        {
            var installer = Resources.Load<AccountServicesScriptableInstaller>("TalreLin/AccountServices/AccountServicesScriptableInstaller");
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            foreach (AccountServicesScriptableInstaller.SceneInstaller scene in installer.SceneInstallers)
            {
                if (scene.sceneField.SceneName == "ScLoginAccess") context.ScriptableObjectInstallers = scene.installers;
            }
            MainCamera();
            Transform canvas = Object("Canvas").transform;

            var userType = Screen<UserTypeSelectionMenuController, UserTypeSelectionMenuView>("UserType", canvas);
            Set(userType.view, "studentButton", Add<Button>("Student", userType.view.transform));
            Set(userType.view, "teacherButton", Add<Button>("Teacher", userType.view.transform));
            Set(userType.view, "parentButton", Add<Button>("Parent", userType.view.transform));
            Set(userType.view, "spinner", Add<View>("Spinner", userType.view.transform));
            Set(userType.view, "overlay", Add<View>("Overlay", userType.view.transform));
            var outdated = userType.controller.gameObject.AddComponent<OutdatedAppDialogController>();
            Set(userType.controller, "outdatedAppDialogController", Set(outdated, "dialog", SimpleDialog("OutdatedApp", canvas)));

            var welcome = Screen<WelcomeBackMenuController, WelcomeBackMenuView>("WelcomeBack", canvas);
            Set(welcome.view, "profileAvatarView", AvatarView("Avatar", welcome.view.transform));
            Set(welcome.view, "wrongUserButton", Labelled(Add<Button>("WrongUser", welcome.view.transform)));
            Set(welcome.view, "wrongUserButtonText", welcome.view.transform.Find("WrongUser/Label").GetComponent<Text>());
            Set(welcome.view, "wrongUserParent", welcome.view.transform);
            Set(welcome.view, "welcomeBackMessage", Add<Text>("Message", welcome.view.transform));

            var avatar = Screen<AvatarSelectionMenuController, AvatarSelectionMenuView>("AvatarSelection", canvas);
            Set(avatar.view, "profileEditorView", EditorView("Editor", avatar.view.transform));

            var joinClass = Screen<JoinClassMenuController, JoinClassMenuView>("JoinClass", canvas);
            Set(joinClass.view, "classCode", Add<InputField>("Code", joinClass.view.transform));
            Set(joinClass.view, "joinButton", Add<Button>("Join", joinClass.view.transform));

            var onboarding = Screen<UnconventionalOnboardingMenuController, UnconventionalOnboardingMenuView>("Onboarding", canvas);
            Set(onboarding.view, "onboardingMessage", Add<Text>("Message", onboarding.view.transform));
            Set(onboarding.view, "goToTalreLinAccountButton", Add<Button>("GoToAccount", onboarding.view.transform));
            Set(onboarding.view, "spinner", Add<View>("Spinner", onboarding.view.transform));
            Set(onboarding.view, "noomAnimator", Add<Animator>("Noom", onboarding.view.transform));
        }

        static void MainCamera() => Add<Camera>("Main Camera", null).gameObject.tag = "MainCamera";

        // A screen: its controller, and its view on a canvas of its own, faded out until the flow shows it.
        static (TController controller, TView view) Screen<TController, TView>(string name, Transform canvas) where TController : ScreenController where TView : View
        {
            var view = Hidden(Add<TView>(name, canvas));
            var controller = Add<TController>(name + "Controller", canvas);
            Set(controller, "screen", view);
            return (controller, view);
        }

        // A view that a canvas group fades in and out, invisible on start.
        static T Hidden<T>(T view) where T : View
        {
            view.gameObject.AddComponent<Canvas>();
            view.gameObject.AddComponent<CanvasGroup>();
            view.gameObject.AddComponent<CanvasGroupViewAnimator>();
            view.InvisibleOnStart = true;
            return view;
        }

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
            Set(avatar, "switchAvatarAudioClip", AudioClip.Create("SwitchAvatar", 4410, 1, 44100, false));
            Set(view, "avatarEditor", avatar);
            Set(view, "spinner", Add<View>("Spinner", view.transform));
            Set(view, "inline", view.transform);
            return view;
        }

        static void MainMenuScene()
        {
        }
    }
}
