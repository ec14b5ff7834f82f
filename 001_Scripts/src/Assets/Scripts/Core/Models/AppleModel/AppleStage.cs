/*
 * Runs the apple stage as a singleton set in Awake, which also builds the tool manager; Start then
 * finds the generator manager among the children. LogicStart loads the generator layout from CSV
 * only when the save has not been initialised or editor parameters are used. LogicUpdate fills the
 * generators to their maximum during the first two logic ticks, then advances them. ManualUpdate
 * pins the camera for two frames after entering the stage and drives the generators and tools. The
 * nested Logic class holds the state that is saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Sound;
using UnityEngine;
using UnityEngine.Serialization;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Stages;
using Newtonsoft.Json;
using Assert = UnityEngine.Assertions.Assert;
using TalreLin.BigNumbers.App;

namespace TalreLin.BigNumbers.Core.Models.Apples
{
	public class AppleStage : Stage 
	{
		public static AppleStage Inst;

		[Serializable]
		public class Logic : PersistantData_Scene, ILogicContainer
		{
			public PersistantData_TsGeneratorMgr          m_DataGeneratorMgr = new PersistantData_TsGeneratorMgr();
			public PersistantData_ApToolMgr               m_DataApToolMgr = new PersistantData_ApToolMgr();
			public bool firstTime = true;

			/// <summary>
			/// JsonIgnore keeps this computed sequence out of the serialised data. It yields each
			/// generator's logic, then the accountant's logic, then the packer's.
			/// </summary>
			[JsonIgnore]
			public IEnumerable<GeneratorBase.Logic> Logics
			{
				get
				{
					foreach (var d in m_DataGeneratorMgr.m_LDataGenerator)
					{
						yield return d;
					}
					yield return m_DataApToolMgr.m_DataAccountant;
					yield return m_DataApToolMgr.m_DataPacker;
				}
			}
		}

		[SerializeField]
		public Logic m_Logic = new Logic();
		/// <summary>
		/// Countdown of logic ticks: starting at 2 it becomes 1 and then 0, so GenerateToMax runs
		/// on the first two ticks. On the third tick it reaches -1 and firstTime is cleared. The
		/// counter is not reset, so this happens once per stage instance.
		/// </summary>
		int m_WaitForGenerate = 2;
		/// <summary>
		/// Frames still to go during which the stored camera position is forced; it is reset to 2
		/// on each EnterStage.
		/// </summary>
		int m_WaitForCamera = 2;

		[FormerlySerializedAs("m_GeneratorMgr")]
		public AppleGeneratorManager        generatorManager;
		public AppleToolManager             appleToolManager;

		/// <summary>
		/// Camera position saved in LeaveStage and restored on EnterStage.
		/// </summary>
		Vector3                             m_CameraMemory = new Vector3 (20.0F, 0.0F, -20.0F);
		
		AudioSource m_MusicAudioSource;
		 
		public bool m_HasEnteredStage;

		void Awake () {
			Inst = this;
			appleToolManager = new AppleToolManager ();
		}
		void Start () {
			base.Start ();
			appleToolManager.Start ();
			generatorManager = GetComponentInChildren<AppleGeneratorManager> ();
		}

		public override void LogicStart() 
		{
			if (!ProfileContextManager.Instance.ProfileStatusManager.Status.m_SaveHasBeenInited|| ScTreasure.Inst.m_StartWithEditorParams)
			{
				generatorManager.DecodeCSV ("AppleGeneratorMgr");

			}
			generatorManager.m_LGenerator.ForEach (x => x.ShowStateVisual ());
		}

		public override void EnterStage () {
			m_HasEnteredStage = true;
			
			m_CameraPosition = m_CameraMemory;
			base.EnterStage ();
			generatorManager.EnterStage ();
			m_WaitForCamera = 2;
			BkCounterMgr.Inst.SetCounterVisible (Model.Apple, true);

			// The bees counter is shown only when owned plus unknown bees add up to more than
			// zero.
			if (BkCounterMgr.Inst.GetCounter (Model.Bees).GetNb () + BkCounterMgr.Inst.GetCounter (Model.Bees).GetTotalUnknown () > 0) {
				BkCounterMgr.Inst.SetCounterVisible (Model.Bees, true);
			}
		}

		public override void LeaveStage (ScTreasure.StageChoice _EnteredStage) {
			m_CameraMemory = Camera.main.transform.position;
        }

		public override void LogicUpdate (TimeSpan _TS) {
			base.LogicUpdate (_TS);
			if (generatorManager != null) {
				m_WaitForGenerate--;
				if (m_WaitForGenerate >= 0) {
					// firstTime is still true during the first two ticks on a fresh logic, so
					// GenerateToMax receives false there.
					generatorManager.GenerateToMax (!m_Logic.firstTime);
                }
				generatorManager.LogicUpdate (_TS);
				if (m_WaitForGenerate < 0) {
					m_Logic.firstTime = false;
				}
			}
		}

		public override void ManualUpdate () {
			if (!ScTreasure.Inst.m_GameIsStarted) {
				return;
			}

			if (generatorManager == null) {
				return;
			}

			m_WaitForCamera--;
			if (m_WaitForCamera >= 0) {
				// Applied again for two frames, presumably so that it is not overwritten by
				// whatever else moves the camera when the stage is entered.
				Camera.main.transform.localPosition = m_CameraMemory;
			}

			generatorManager.ManualUpdate ();
			
			appleToolManager.ManualUpdate (generatorManager);
		}
	}
}
