/*
 * Packer generator that collects items, apples or stones, and bundles them ten at a time.
 * AddOneItem stores each arriving item under the opened visual. On the tenth item it throws one
 * new item of the same model out of the tube, destroys the stored ones and plays a sound. While
 * opened, ManualUpdate alternates between a moving phase (random shaking and a sound) and an idle
 * phase. CreateActionGoToPacker queues the flight animation, which finishes by calling AddOneItem.
 */
using UnityEngine;
using TalreLin.BigNumbers.Actions;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models.Stones;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Apples {
	public class ApplePacker : GeneratorBase 
	{
		/// <summary>
		/// Phase length in seconds: 8 for the first phase, then 3 for a moving phase and a random 3
		/// to 6 for an idle phase.
		/// </summary>
		float m_StateLength = 8;
		float m_PackerIdleSound;
		bool m_IsMoving;

		float m_StartTime;
		public float m_ItemZ;

		public override void Start () {
			base.Start ();
			m_StartTime = Time.time;
		}

		public override void ManualUpdate ()
		{
			if (!ScTreasure.Inst.m_GameIsStarted) {
				return;
			}
			base.ManualUpdate ();

			if (m_Logic.m_State == GeneratorBase.State.Opened) {
				if (m_IsMoving) {
					// The integer Random.Range excludes its upper bound, so each frame picks a
					// tilt from -4 to 3 degrees.
					m_GOOpened.transform.eulerAngles = new Vector3 (0, 0, Random.Range (-4, 4));
				}

				if (Time.time - m_StartTime >= m_StateLength) {
					m_IsMoving = !m_IsMoving;
					// If the basket is open when the phase flips to moving, the else branch runs.
					// The packer then shakes silently for 3 to 6 s instead of 3.
					if (m_IsMoving && !BkBasket.Inst.m_IsOpen) {
						SoundMgr.PlaySoundOnCam ("Sound/Packer", 0.2F);
                        m_StateLength = 3; // time sound
                    }
					else {
						m_StateLength = Random.Range (3f, 6f);
						m_GOOpened.transform.eulerAngles = new Vector3 (0, 0, 0);
					}
					m_StartTime = Time.time;
				}
			}
		}

		public ItemBase ManualCreateOne<T>()
		{
			GameObject target = null;
			ItemBase itemBase = null;

			// The type argument only chooses the stage. Apples start at the first source of the
			// first apple tree and go to the apple stage's packer; any other type creates a stone
			// aimed at the stone stage's packer.
			if (typeof(T) == typeof(AppleStage)) {
				target = (AppleStage.Inst.generatorManager.m_LGenerator [0] as AppleTree).GetSources () [0].gameObject;
				itemBase = ModelBank.GetModel (Model.Apple).CreateItem (target, base.transform.position, 0, ItemBase.ModelType.Positiv);
				(itemBase as AppleItem).m_State = AppleItem.State.Falling;
				AppleStage.Inst.appleToolManager.m_Packer.CreateActionGoToPacker (itemBase as AppleItem);
			} else {
				target = StStage.Inst.m_ToolMgr.m_Packer.gameObject;
				itemBase = ModelBank.GetModel (Model.Stone).CreateItem (target, base.transform.position, 0, ItemBase.ModelType.Positiv);
				(itemBase as StItemStone).m_State = StItemStone.State.Falling;
				StStage.Inst.m_ToolMgr.m_Packer.CreateActionGoToPacker (itemBase as StItemStone);
			}

			return itemBase;
		}

		public void AddOneItem (ItemBase _it)
		{
			_it.m_ParentGenerator = this;
			_it.transform.parent = m_GOOpened.transform;
			m_LItem.Add (_it);

			// Bundles on reaching ten items. The new item uses the model of the item that just
			// arrived.
			if (m_LItem.Count >= 10) {
				Vector3 pos = gameObject.transform.Find ("Opened/PackerTube").gameObject.transform.localPosition;
				// Mirrors the tube's x position and adds the item depth, giving the spot the
				// bundled item is thrown from.
				pos.x = -pos.x;
				pos.z += GetItemZ ();
				ItemBase it = ModelBank.GetModel (_it.GetModelName ()).CreateItem (gameObject, pos, 1, ItemBase.ModelType.Positiv);
				// The throw velocity lies between (-12, 2.7) and (-10.8, 3.3), that is, leftwards
				// and slightly upwards.
				it.ThrowIt (new Vector2 (-2, 0.45f) * 6, new Vector2 (-1.8f, 0.55f) * 6);

				for (int i = 0; i < m_LItem.Count; i++) {
					// Stored items may already have been destroyed, so each one is checked before
					// it is destroyed.
					if (m_LItem [i] != null && m_LItem [i].gameObject != null) {
						GameObject.Destroy (m_LItem [i].gameObject);
					}
				}
				m_LItem.Clear ();
				SoundMgr.PlaySoundOnCam ("Sound/TransfoDoTen", 1);
			}
		}

		public float GetItemZ()
		{
			return m_ItemZ;
		}

		public void CreateActionGoToPacker(ItemBase _it)
		{
			ActionGoToApplePacker act = new ActionGoToApplePacker (_it, this);
			MActionManager.Add (act);
		}
	}
}
