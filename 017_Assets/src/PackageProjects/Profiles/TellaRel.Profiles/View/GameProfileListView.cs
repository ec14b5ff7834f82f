/*
 * Fills a fixed list of slot transforms from the Profiles list. Slot i gets a profile button when
 * profile i exists. The first slot after the last profile gets a create button when
 * CreationEnabled is set. Any later slots are emptied. Refresh runs whenever Profiles is assigned
 * and, if refreshOnStart is set, on Start. Clicks from profile buttons and the create button are
 * forwarded as OnGameProfileClicked and OnGameProfileCreationRequest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace TellaRel.Profiles.View {
    public class GameProfileListView : valrovia.ViewSystem.View {
        public event GameProfileViewEventHandler OnGameProfileClicked;
        public event Action OnGameProfileCreationRequest;

        /// <summary>
        /// Only read during Refresh, so a change shows up the next time Profiles is assigned.
        /// </summary>
        public bool CreationEnabled {
            get => creationEnabled;
            set => creationEnabled = value;
        }

        public List<ProfileViewData> Profiles {
            get {
                return this.profiles;
            }
            set {
                this.profiles = value;
                this.Refresh();
            }
        }

        [SerializeField]
        private bool creationEnabled = true;

        [SerializeField]
        private GameProfileButton gameProfileLaunchButtonPrefab;

        [SerializeField]
        private Button gameProfileCreateButtonPrefab;

        [SerializeField]
        private List<Transform> slots;

        [SerializeField]
        private List<ProfileViewData> profiles;

        [SerializeField]
        private bool refreshOnStart;

        public override void Start() {
            base.Start();
            if (this.refreshOnStart) {
                this.Refresh();
            }
        }

        private void Refresh() {
            // Extra profiles are logged rather than thrown, and the loop shows only as many as
            // there are slots; with 5 profiles and 4 slots, profile 4 and the create button get no
            // slot.
            if (this.Profiles.Count > this.slots.Count) {
                Debug.LogException(new InvalidOperationException(
                                       $"More profiles ({this.Profiles.Count}) than slots ({this.slots.Count})"));
            }
            for (int i = 0; i < this.slots.Count; i++) {
                Transform slot = this.slots[i];
                if (i < this.Profiles.Count) {
                    ProfileViewData profile = this.Profiles[i];
                    // A button already in the slot is reused and only receives the new profile, so
                    // the OnClicked handler added when it was instantiated is not added a second
                    // time.
                    GameProfileButton gameProfileButton = this.ClearSlotContentExcept<GameProfileButton>(slot);
                    if (gameProfileButton) {
                        gameProfileButton.Profile = profile;
                    } else {
                        gameProfileButton = Instantiate(this.gameProfileLaunchButtonPrefab, slot);
                        gameProfileButton.Profile = profile;
                        gameProfileButton.OnClicked += this.OnGameProfileButtonClicked;
                    }
                } else if (i == this.Profiles.Count) {
                    this.ClearSlotContent(slot);
                    if (CreationEnabled) {
                        Button button = Instantiate(this.gameProfileCreateButtonPrefab, slot);
                        button.onClick.AddListener(this.OnGameProfileCreationButtonClicked);
                    }
                } else {
                    this.ClearSlotContent(slot);
                }
            }
        }

        private void OnGameProfileCreationButtonClicked() {
            OnGameProfileCreationRequest?.Invoke();
        }

        private void OnGameProfileButtonClicked(ProfileViewData profile) {
            OnGameProfileClicked?.Invoke(profile);
        }

        /// <summary>
        /// Destroys each child that has no T and returns the T taken from the last child visited,
        /// or default when the slot has no children.
        /// </summary>
        private T ClearSlotContentExcept<T>(Transform slot) {
            T found = default(T);
            foreach (Transform child in slot) {
                found = child.GetComponent<T>();
                if (found == null) {
                    Destroy(child.gameObject);
                }
            }

            return found;
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so the children are still there while the
        /// loop runs.
        /// </summary>
        private void ClearSlotContent(Transform slot) {
            foreach (Transform child in slot) {
                Destroy(child.gameObject);
            }
        }
    }
}
