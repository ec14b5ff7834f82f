/*
 * A class-code entry with a join button; at Start it builds a bare child object for either
 * reference left unset. A click sends the trimmed, non-empty code through OnJoin and locks both
 * controls, and ReInitializeView clears the field and unlocks them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Asks for the code of the class to join. Once a code is sent, the view waits until it is initialized again.
    /// </summary>
    public class JoinClassMenuView : View
    {
        [SerializeField] private InputField classCode;
        [SerializeField] private Button joinButton;

        public event Action<string> OnJoin;

        public override void Start()
        {
            base.Start();
            if (!classCode)
            {
                classCode = CreateChild("ClassCode").AddComponent<InputField>();
            }
            if (!joinButton)
            {
                joinButton = CreateChild("Join").AddComponent<Button>();
            }
            joinButton.onClick.AddListener(OnJoinClicked);
        }

        private void OnDestroy()
        {
            if (joinButton) joinButton.onClick.RemoveListener(OnJoinClicked);
        }

        private GameObject CreateChild(string childName)
        {
            var child = new GameObject(childName, typeof(RectTransform));
            child.transform.SetParent(transform, false);
            return child;
        }

        private void OnJoinClicked()
        {
            var code = classCode.text.Trim();
            // Whitespace-only input trims to empty and does nothing, leaving the controls enabled.
            if (code.Length == 0) return;

            // The controls are locked before OnJoin is raised, so a handler that calls
            // ReInitializeView synchronously still leaves them enabled.
            classCode.interactable = false;
            joinButton.interactable = false;
            OnJoin?.Invoke(code);
        }

        public void ReInitializeView()
        {
            classCode.text = string.Empty;
            classCode.interactable = true;
            joinButton.interactable = true;
        }
    }
}
