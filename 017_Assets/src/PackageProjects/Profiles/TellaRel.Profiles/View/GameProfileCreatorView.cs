/*
 * Lets the user type a new profile nickname, raising OnGameProfileValidated with a new
 * ProfileViewData or OnGameProfileCancelled. The validate button is interactable only while the
 * text passes IsValidNickName. Update reruns that check only when the text has changed. Return or
 * keypad Enter submits whenever the button is interactable. Showing the view clears the input and
 * focuses it after a delay.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Profiles.View {
    public class GameProfileCreatorView : valrovia.ViewSystem.View {
        public event GameProfileViewEventHandler OnGameProfileValidated;
        public event Action OnGameProfileCancelled;

        /// <summary>
        /// Accepts only letters, space separators, punctuation and digits, checked to the very end
        /// of the string, so "Ana 2" matches while "ab$" fails because $ is a symbol.
        /// </summary>
        private static readonly string nickNameValidationPattern = "^[\\p{L}\\p{Zs}\\p{P}\\p{N}]+\\z";

        [SerializeField]
        private InputField input;

        [SerializeField]
        private Button validate;

        [SerializeField]
        private Button cancel;

        [SerializeField]
        private int nicknameMaxLength;

        [SerializeField]
        private bool testFocus;

        private string lastInputText;

        /// <summary>
        /// Unity calls this when an inspector value changes, so ticking testFocus clears and
        /// focuses the input once and then unticks itself.
        /// </summary>
        private void OnValidate() {
            if (this.testFocus) {
                this.testFocus = false;
                this.ClearInput();
                this.FocusInput();
            }

        }

        private void OnEnable() {
            this.validate.onClick.AddListener(this.OnValidateClicked);
            this.cancel.onClick.AddListener(this.OnCancelClicked);
        }

        private void OnDisable() {
            this.validate.onClick.RemoveListener(this.OnValidateClicked);
            this.cancel.onClick.RemoveListener(this.OnCancelClicked);
        }

        private void Update() {
            // Comparing against the last seen text limits the regex check to frames where the
            // input actually changed.
            if (this.lastInputText != this.input.text) {
                this.lastInputText = this.input.text;
                bool valid = this.IsValidNickName(this.input.text);
                this.validate.interactable = valid;
            }
            if (this.validate.interactable) {
                if (Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return)) {
                    this.NotifyGameProfileValidation();
                }
            }
        }

        private bool IsValidNickName(string nickname) {
            Match match = Regex.Match(nickname, nickNameValidationPattern);
            // The text must be non-empty, within nicknameMaxLength and match the pattern; with
            // nicknameMaxLength at 0 every nickname is rejected.
            return !string.IsNullOrEmpty(nickname) && nickname.Length <= this.nicknameMaxLength && match.Success;
        }

        private void OnCancelClicked() {
            OnGameProfileCancelled?.Invoke();
        }

        public override IEnumerator SetVisibleAnimation(bool visible) {
            yield return base.SetVisibleAnimation(visible);
            if (visible) {
                this.ClearInput();
                // FocusInput is scheduled by name after 1.5 seconds, so renaming that method
                // breaks this call.
                this.Invoke("FocusInput", 1.5f);
            }
        }

        private void ClearInput() {
            this.input.text = string.Empty;
        }

        private void FocusInput() {
            this.input.ActivateInputField();
            this.input.Select();
        }

        private void OnValidateClicked() {
            this.NotifyGameProfileValidation();
        }

        private void NotifyGameProfileValidation() {
            // The nickname is read from the input at the moment of submission; no other field of
            // the data is set here.
            OnGameProfileValidated?.Invoke(new ProfileViewData {nickname = this.input.text});
        }
    }
}
