using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// A button that switches a view, by the button of its object when none is given.
    /// </summary>
    public abstract class ViewSwitcher : MonoBehaviour
    {
        [SerializeField] private Button button;

        protected abstract void SwitchView();

        protected virtual void Start()
        {
            button = button ? button : GetComponent<Button>();
            if (!button)
            {
                button = gameObject.AddComponent<Button>();
            }
            button.onClick.AddListener(SwitchView);
        }

        protected virtual void OnDestroy()
        {
            if (button) button.onClick.RemoveListener(SwitchView);
        }
    }
}
