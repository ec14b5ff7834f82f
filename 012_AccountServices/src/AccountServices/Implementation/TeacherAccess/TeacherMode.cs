/*
 * Holds the teacher-mode flag and the index of the current access code in a State, and writes that
 * State to IFullDataStorage under a fixed key each time either value is set. The codes come from
 * Settings. CheckCode accepts the current code, the last code (which resets the index to 0), or
 * any later code (which moves the index forward to it). TryToActivate and ForceActivation turn the
 * flag on, and Quit turns it off. The change events fire only when a value really differs, but the
 * save happens every time. GetState and SetState expose the State to outside callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvania.Profiles;
using VALROVIA.Core;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    public partial class TeacherMode : IInitializable, IDisposable, IStateable<TeacherMode.State>
    {
        /// <summary>
        /// Key under which SaveState stores MyState.
        /// </summary>
        public const string storageKey = "TeacherMode";

        public event TeacherModeEvent onTeacherModeChanged;

        public event TeacherCodeEvent onTeacherCodeChanged;

        public bool AllowSeeHand = true;
        public bool AllowSeeHandMenu;

        public TeacherMode(IFullDataStorage dataStorage, Settings settings = null)
        {
            this.settings    = settings ?? new Settings();
            this.dataStorage = dataStorage;
        }

        public bool TesterMode => false;

        public State MyState
        {
            // Lazily creates a default State (inactive, index 0), so callers never see null.
            get => this.state ?? (this.state = new State());
            private set => this.state = value;
        }

        private IEnumerable<int> Codes => this.settings.codes;

        /// <summary>
        /// The reset code is the final entry of Settings.codes, and Last() throws on an empty list.
        /// </summary>
        private int CodeReset => this.Codes.Last();

        public bool Active
        {
            get => this.MyState.active;
            // Goes through SetActive, so every assignment saves and may raise
            // onTeacherModeChanged.
            set => this.SetActive(value);
        }

        public void Dispose()
        {

        }

        public State GetState()
        {
            return this.MyState;
        }

        public void SetState(State state)
        {
            // Assigning Active saves and may raise the event. The index is written straight into
            // MyState afterwards, with no onTeacherCodeChanged and no save of its own.
            this.Active = state.active;
            this.MyState.currentCodeIndex    = state.currentCodeIndex;
        }

        private void SaveState()
        {
            // Stores the State under storageKey, then calls Save right away.
            this.dataStorage.Set(TeacherMode.storageKey, this.MyState); this.dataStorage.Save();
        }

        private void SetActive(bool active)
        {
            // The value is saved even when it is unchanged; only the event depends on wasUpdated.
            var wasUpdated = active != this.MyState.active;
            this.MyState.active = active;
            this.SaveState();

            if(wasUpdated)
                this.onTeacherModeChanged?.Invoke(active);
        }

        private void SetCurrentCode(int codeIndex)
        {
            var wasUpdated = codeIndex != this.MyState.currentCodeIndex;
            this.MyState.currentCodeIndex = codeIndex;
            this.SaveState();

            if(wasUpdated)
                this.onTeacherCodeChanged?.Invoke();
        }

        public bool CheckCode(int code)
        {
            // Example with codes [11, 22, 33] and index 0: 11 matches here; 33 is the reset code
            // and sets the index to 0; 22 is found by the loop and moves the index to 1. After
            // that, 11 returns false, because the loop only scans the indices after the current
            // one.
            if(code == this.Codes.ElementAt(this.MyState.currentCodeIndex))
                return true;

            // The reset check comes before the forward scan, so the last code always resets and is
            // never matched by the loop as a forward step.
            if(code == this.CodeReset) {
                this.SetCurrentCode(0);
                return true;
            }

            for(var codeIndex = this.MyState.currentCodeIndex + 1; codeIndex < Codes.Count(); codeIndex++)
                if(code == this.Codes.ElementAt(codeIndex)) {
                    this.SetCurrentCode(codeIndex);
                    return true;
                }

            return false;
        }

        public string GetHumanizedCodeIndex()
        {
            // Shows a one-based position, for example index 2 gives ": 3". Index 0 gives an empty
            // string.
            if(this.MyState.currentCodeIndex != 0)
                return ": " + (this.MyState.currentCodeIndex + 1);

            return string.Empty;
        }

        private readonly IFullDataStorage dataStorage;

        private readonly Settings settings;

        public bool TryToActivate(int code)
        {
            // Returns Active rather than the result of the check, so when teacher mode is already
            // on, a wrong code still returns true.
            if(this.CheckCode(code))
                this.Active = true;

            return this.Active;
        }

        public void Quit()
        {
            this.Active = false;
        }

        public void ForceActivation()
        {
            this.Active = true;
        }

        private State state;

        public delegate void TeacherCodeEvent();

        public delegate void TeacherModeEvent(bool _activated);

        [Serializable]
        public class Settings
        {
            public List<int> codes;
        }

        [Serializable]
        public class State : IEquatable<State>
        {
            #region IEquatable
            public bool Equals(State other)
            {
                if(other == null) return false;
                if(ReferenceEquals(this, other)) return true;
                return active == other.active && currentCodeIndex == other.currentCodeIndex;
            }

            public override bool Equals(object obj)
            {
                if(obj == null) return false;
                if(ReferenceEquals(this, obj)) return true;
                if(obj.GetType() != this.GetType()) return false;
                return this.Equals((State)obj);
            }

            public override int GetHashCode()
            {
                unchecked {
                    // Mixes both fields. unchecked lets the multiplication wrap around instead of
                    // throwing on overflow.
                    return (this.active.GetHashCode() * 397) ^ this.currentCodeIndex;
                }
            }
            #endregion

            public bool active;

            public int currentCodeIndex;
        }
    }
}
