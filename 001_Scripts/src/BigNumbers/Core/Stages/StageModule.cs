/*
 * On Awake, registers this component with the StageModuleManager singleton, or logs an error when
 * none exists. Here deactivateOnStart and subModules are only serialized settings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Stages
{
    public class StageModule : MonoBehaviour
    {
        public bool deactivateOnStart;
        public List<SceneField> subModules;

        public void Awake()
        {
            if (StageModuleManager.Instance)
                StageModuleManager.Instance.RegisterModule(this);
            else
                Debug.LogError("No module system found");
        }
    }
}
