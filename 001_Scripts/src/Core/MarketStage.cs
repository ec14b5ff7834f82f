/*
 * A stage that forwards its lifecycle to the MarketGeneratorManager found among its children.
 * LogicStart refreshes every generator's state visual, while EnterStage and LogicUpdate call the
 * base first and then the manager. The first ManualUpdate places the main camera once at the
 * stage's x and y. Start must run first, since it fetches the manager.
 */
using System;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Core.Translation;
using TalreLin.BigNumbers.Story;
using TalreLin.ScTracking;
//using TalreLin.Settings;
using Newtonsoft.Json;
//using Settings;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.BigNumbers.Core
{
    public class MarketStage : Stage
    {
        public GameObject m_InstanceDir;

        [SerializeField]
        public Logic m_Logic = new();

        [System.Serializable] // Peut être envoyé comme JSON.
        public class Logic : PersistantData_Scene, ILogicContainer
        {
            /// <summary>
            /// JsonIgnore keeps this view of m_DataGeneratorMgr's list out of the JSON, so the
            /// generator data is written once.
            /// </summary>
            [JsonIgnore]
            public IEnumerable<GeneratorBase.Logic> Logics => m_DataGeneratorMgr.m_LDataGenerator;
            public PersistantData_TsGeneratorMgr m_DataGeneratorMgr = new();
        }

        /// <summary>
        /// Lets data saved under the old field name still load into this field.
        /// </summary>
        [FormerlySerializedAs("m_GeneratorMgr")]
        public MarketGeneratorManager generatorManager;

        private bool m_SetCamera = true;

        private AudioSource m_MusicAudioSource;

        public override void Start()
        {
            base.Start();
            // Overwrites any inspector value with the first manager found in the children.
            generatorManager = GetComponentInChildren<MarketGeneratorManager>();
        }

        public override void LogicStart()
        {
            generatorManager.m_LGenerator.ForEach(x => { x.ShowStateVisual(); });
        }

        public override void EnterStage()
        {
            base.EnterStage();
            generatorManager.EnterStage();
        }

        public override void LeaveStage(ScTreasure.StageChoice _EnteredStage)
        {
        }

        public override void LogicUpdate(TimeSpan _TS)
        {
            base.LogicUpdate(_TS);
            generatorManager.LogicUpdate(_TS);
        }

        public override void ManualUpdate()
        {
            // The flag makes the camera placement a one-time step on the first update.
            if (m_SetCamera)
            {
                m_SetCamera = false;
                Vector3 camPos = transform.position;
                // The camera keeps the stage's x and y and is pulled back to z -20.
                camPos.z = -20;
                Camera.main.transform.localPosition = camPos;
            }
        }

        public override bool ShowUnknownInCounter()
            => true;
    }
}
