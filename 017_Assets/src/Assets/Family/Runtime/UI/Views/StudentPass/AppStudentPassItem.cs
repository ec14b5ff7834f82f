/*
 * Serializable app entry that adds an icon, display name, creator, new flag and grid layout
 * reference to AppItem.
 */
using System;
using com.ralvania.familyapp.productdiscovery;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.StudentPass
{
    [Serializable]
    public class AppStudentPassItem : AppItem
    {
        public Sprite Icon;
        public string Name;
        public string Creator;
        public bool IsNew;
        public GridLayoutGroup GridLayoutGroup;
    }
}
