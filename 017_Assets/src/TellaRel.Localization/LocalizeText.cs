using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using UnityEngine.Localization;

namespace TellaRel.Localization
{
    /// <summary>
    /// Keeps a Text in sync with a LocalizedString and rewrites it whenever the string changes
    /// while the component is enabled.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizeText : MonoBehaviour
    {
        [SerializeField]
        private LocalizedString m_StringReference = new LocalizedString();

        // Enables developers to pass additional formatting to the final displayed string.
        // For example: passing a date as an argument and automatically getting a localized date in the string.
        [SerializeField]
        private List<UnityEngine.Object> m_FormatArguments = new List<UnityEngine.Object>();

        private Text text;
        public Text Text
        {
            get
            {
                // Unity's implicit bool is false for an unset or destroyed component, so the Text
                // is looked up again in that case.
                if (!text)
                {
                    text = GetComponent<Text>();
                    return text;
                }

                return text;
            }
        }

        /// <summary>
        /// Active LocalizedString reference to auto updates when a Locale changes.
        /// </summary>
        public LocalizedString StringReference
        {
            get
            {
                return m_StringReference;
            }
            set
            {
                // The handler moves from the old reference to the new one, so a replaced string no
                // longer writes to this Text.
                ClearChangeHandler();
                m_StringReference = value;
                RegisterChangeHandler();
            }
        }

        protected virtual void OnEnable()
        {
            RegisterChangeHandler();
        }

        protected virtual void OnDisable()
        {
            ClearChangeHandler();
        }

        protected virtual void UpdateString(string value)
        {
            Text.text = value;
        }

        void RegisterChangeHandler()
        {
            // A non-empty inspector list replaces any argument set by UpdateArgument each time the
            // component is enabled. An empty list leaves the arguments as they are.
            if (m_FormatArguments.Count > 0)
            {
                // Expanding out to array for performance, see: https://github.com/Unity-Technologies/Localization-Package/pull/279
                StringReference.Arguments = m_FormatArguments.ToArray();
            }
            StringReference.StringChanged += UpdateString;
        }

        void ClearChangeHandler()
        {
            StringReference.StringChanged -= UpdateString;
        }

        /// <summary>
        /// Replaces all arguments with the single value and refreshes at once, without waiting for
        /// a locale change.
        /// </summary>
        public void UpdateArgument(object argument)
        {
            m_StringReference.Arguments = new object[] { argument };
            m_StringReference.RefreshString();
        }
    }
}
