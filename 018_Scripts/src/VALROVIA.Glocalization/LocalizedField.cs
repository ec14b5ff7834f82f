/*
 * Writes a localized value into one member of a component by reflection. The serialized member
 * type chooses between a field and a property, and the name chooses which one, public or not.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace VALROVIA.Glocalization
{
    /// <summary>
    /// A field or property of a component that takes the localization of a key.
    /// </summary>
    [Serializable]
    public class LocalizedField
    {
        [SerializeField] Component component = null;
        [SerializeField] LocalizedFieldMemberType memberType = LocalizedFieldMemberType.None;
        [SerializeField] string memberName = null;
        [SerializeField] string key = null;

        public string Key { get { return key; } }

        public void SetValue(object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // With memberType None, SetValue does nothing.
            switch (memberType)
            {
                case LocalizedFieldMemberType.Field:
                    // If no member has that name, the lookup yields null and the call throws; the
                    // value must also be assignable to the member's type.
                    component.GetType().GetField(memberName, flags).SetValue(component, value);
                    break;
                case LocalizedFieldMemberType.Property:
                    component.GetType().GetProperty(memberName, flags).SetValue(component, value);
                    break;
            }
        }
    }
}
