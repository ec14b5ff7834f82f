/*
 * Stage for the fish scene, kept in a static instance set in Awake. It forwards the logic start,
 * logic ticks, frame updates and stage entry to its FishGeneratorManager. Its Logic class holds
 * the saved generator data. Leaving the stage stores the camera position, and the first two
 * ManualUpdate calls after entering put it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Progression;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.App;

using UnityEngine.Serialization;

namespace TalreLin.BigNumbers.Core.Models.Fishes
{
public class FishStage : Stage
{
	/// <summary>
	/// Saved scene data. Logics exposes the generator list and is excluded from JSON, so that list
	/// is serialized only through m_DataGeneratorMgr.
	/// </summary>
	public class Logic : PersistantData_Scene, ILogicContainer
	{
		[Newtonsoft.Json.JsonIgnore]
		public IEnumerable<GeneratorBase.Logic> Logics
		{
			get { return this.m_DataGeneratorMgr.m_LDataGenerator; }
		}
		
		public PersistantData_TsGeneratorMgr m_DataGeneratorMgr = new PersistantData_TsGeneratorMgr();
	}

	public static FishStage Inst;

	[FormerlySerializedAs("m_GeneratorMgr")]
	public FishGeneratorManager generatorManager;

	[SerializeField]
	public Logic m_Logic = new Logic();
	
	private AudioSource m_MusicAudioSource;
	
	public bool m_HasEnteredStage;
	/// <summary>
	/// Frames left to force the camera position. EnterStage sets it to 2, and ManualUpdate writes
	/// the camera while the value after decrementing is still zero or more. That gives two frames
	/// (1 and 0), and the default (0, 0, -20) applies to the first two frames after load.
	/// </summary>
	private int m_SetCamera = 2;
	private Vector3 m_CameraMemory = new Vector3(0.0f,0.0f, -20.0f);

	private void Awake()
	{
		FishStage.Inst = this;
	}

	public override void Start()
	{
		base.Start();
		this.generatorManager = base.transform.GetComponentInChildren<FishGeneratorManager>();
	}

	public override void LogicStart()
	{
		if (ProfileContextManager.Instance.ProfileStatusManager.Status.m_SaveHasBeenInited == false || ScTreasure.Inst.m_StartWithEditorParams)
		{
			this.generatorManager.DecodeCSV("FishGeneratorMgr");
		}
		
		this.generatorManager.m_LGenerator.ForEach(delegate(GeneratorBase x) { x.ShowStateVisual(); });
	}

	public override void EnterStage()
	{
		m_HasEnteredStage = true;
		base.EnterStage();
		this.generatorManager.EnterStage();
		m_SetCamera = 2;
		
		BkCounterMgr.Inst.SetCounterVisible(Model.Fish, true);
	}

	public override void LeaveStage(ScTreasure.StageChoice _EnteredStage)
	{
		// Remembered here and written back by ManualUpdate for two frames after the next
		// EnterStage.
		m_CameraMemory =  UnityEngine.Camera.main.transform.position;
	}

	public override void LogicUpdate(TimeSpan _TS)
	{
		base.LogicUpdate(_TS);
		this.generatorManager.LogicUpdate(_TS);
	}

	public override void ManualUpdate()
	{
		// generatorManager is only found in Start, so nothing runs before then.
		if (this.generatorManager == null) return;
		m_SetCamera--;
		if (m_SetCamera >= 0) UnityEngine.Camera.main.transform.localPosition = m_CameraMemory;
		
		this.generatorManager.ManualUpdate();
	}
}
}
