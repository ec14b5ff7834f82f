/*
 * Serializable id and nickname pair that the list views display and pass back on click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TellaRel.Profiles.View
{
    [Serializable]
    public class ProfileViewData
    {
        public string id;
        public string nickname;
    }
}
