/*
 * Draws a QA overlay at the top of the safe area with the user id, username, access flags, app
 * identifier, version and backend environment. The first instance survives scene loads. Update
 * rebuilds the text every frame and OnGUI draws it, both only while the static Active flag, set
 * through SetActive, is true.
 */
using TellaRel;
using UnityEngine;

public class QAGUI : MonoBehaviour
{
    public static QAGUI instance;
    public static bool Active { get; private set; }

    private void Start()
    {
        // Any later copy, such as one from a reloaded scene, destroys its own object.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        instance = this;

        // Update reads manager without a null check, so TellaRelManager.Instance must already
        // exist when Start runs.
        manager = TellaRelManager.Instance;
    }

    private void Update()
    {
        if (!Active)
            return;

        // The null-conditionals turn missing login or session data into empty entries in the text.
        var uuid = manager.LoginAccessController?.CurrentUserID;
        var username = manager.Session?.Data?.userData?.user?.username;

        var premiumAccess = manager.AccessService.HasPremiumAccess.ToString();
        var studentPass = manager.AccessService.HasStudentPassAccessToCurrentApp.ToString();

        var version = TalreLin.Analytics.AppInfoUtility.GetFullVersion(); 
        var backend = manager.Settings.BackendEnvironment.ToString();
        
        text = $" uuid: {uuid}\n username: {username}\n hasPremiumAccessToCurrentApp: {premiumAccess}\n hasStudentPassWithAccessToCurrentApp: {studentPass}\n identifier: {Application.identifier} version: {version}\n backend: {backend}";
    }

    void OnGUI()
    {
        if (!Active)
        {
            return;
        }

        // The style is built lazily here because GUI.skin can only be read during OnGUI.
        if (style == null)
        {
            style = new GUIStyle(GUI.skin.box);
            style.fontSize = 22;
            style.alignment = TextAnchor.UpperLeft;
            style.normal.textColor = Color.white;
        }

        Rect rect = Screen.safeArea;
        // The box keeps the safe area's position and width, but its height is fixed at 130 pixels.
        rect.height = 130;
        GUI.Box(rect, text, style);
    }

    public void SetActive(bool active)
    {
        Active = active;
    }

    private string text = string.Empty;
    private GUIStyle style;
    private TellaRelManager manager;
}
