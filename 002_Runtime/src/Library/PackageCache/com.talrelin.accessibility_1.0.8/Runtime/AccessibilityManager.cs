/*
 * Wraps the static UAP_AccessibilityManager API and configures one scene instance of it when
 * constructed. Most properties read and write the plugin's static state, so they reflect global
 * values rather than fields of this object. Only UseStub, IsTouchBlockerEnabled and Manager are
 * fixed at construction. The constructor resets the plugin first, then applies the flags. In stub
 * mode it hides the scene manager's GameObject; otherwise it prepares that instance's editor
 * override, touch blocker and default enabled state.
 */
namespace TalreLin.Accessibility
{
    public class AccessibilityManager
    {
        public bool UseStub { get; }
        public bool IsEnabled => UAP_AccessibilityManager.IsEnabled();
        public bool IsActived => UAP_AccessibilityManager.IsActive();

        public bool IsTouchBlockerEnabled { get; }

        public bool IsReaderEnabled
        {
            get => UAP_AccessibilityManager.IsReaderEnabled;
            set => UAP_AccessibilityManager.IsReaderEnabled = value;
        }

        public int SpeechRate
        {
            get => UAP_AccessibilityManager.GetSpeechRate();
            set => UAP_AccessibilityManager.SetSpeechRate(value);
        }

        public UAP_AccessibilityManager Manager { get; }

        public AccessibilityManager(
            UAP_AccessibilityManager manager,
            bool useStub,
            bool isEnabled,
            bool isReaderEnabled,
            bool isTouchBlockerEnabled = false,
            bool saveEnabledState = false
        )
        {
            UAP_AccessibilityManager.ReInitialize();
            Manager = manager;
            UseStub = useStub;
            // Writes through to static plugin state, so it must come after ReInitialize or the
            // reset would discard it.
            IsReaderEnabled = isReaderEnabled;
            IsTouchBlockerEnabled = isTouchBlockerEnabled;

            UAP_AccessibilityManager.UseStub = useStub;
            Manager.m_SaveEnabledState = saveEnabledState;
            
            if(UseStub)
            {
                manager.gameObject.SetActive(false);
            }
            else
            {
                Manager.m_EditorOverride = false;

                Manager.IsTouchBlockerEnabled = IsTouchBlockerEnabled;
                // Enabled by default when either flag holds: with isEnabled false but a Windows
                // screen reader detected, the default state is still true.
                Manager.m_DefaultState = WindowsTTS.IsScreenReaderDetected() || isEnabled;
            }
        }

        public void SetEnable(bool value)
        {
            // Calls the plugin only when the requested state differs from the current one, so
            // repeated calls with the same value do nothing.
            if (UAP_AccessibilityManager.IsEnabled() == value)
            {
                return;
            }

            UAP_AccessibilityManager.EnableAccessibility(value, true);
        }

        public void SetReaderEnabled(bool value)
        {
            // Same effect as setting the IsReaderEnabled property.
            IsReaderEnabled = value;
        }
    }
}
