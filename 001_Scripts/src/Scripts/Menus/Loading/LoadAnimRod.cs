/*
 * Plays the loading transition as a wall of rod blocks. Awake queues an entry animation in which a
 * grid of randomly valued blocks bounces into place over a fading-in background, then fires
 * m_ActFadeIn, which ScLoading uses to switch to the loading scene. StartFadeOut, which ScLoading
 * calls when its loading object is destroyed, queues the exit animation. That animation drops
 * every block downward, fades the background out, clears m_IsLoading and fires m_ActFadeOut. All
 * animations run through one ActionManager ticked from this class's own Update, and the exit
 * reuses the block list and end sound that the entry built.
 */
namespace TalreLin.BigNumbers.Menus.Loading
{
	using System;
	using UnityEngine;
	using System.Collections.Generic;
	using TalreLin.BigNumbers.Actions;
	using TalreLin.BigNumbers.Maths;
	using TalreLin.BigNumbers.Utilities;
	using TalreLin.BigNumbers.Sound;

	/// <summary>
	/// Load anim rod.
	/// </summary>
	public class LoadAnimRod : GOLoader
	{
		/// <summary>
		/// The m rod prefab.
		/// </summary>
		[SerializeField]
		private GameObject m_RodPrefab = null;

		/// <summary>
		/// The m background.
		/// </summary>
		[SerializeField]
		private GameObject m_Background = null;

		/// <summary>
		/// The m cam.
		/// </summary>
		[SerializeField]
		private Camera m_Cam = null;

		/// <summary>
		/// The m end sound.
		/// </summary>
		private AudioSource m_EndSound = null;

		/// <summary>
		/// The m  manager.
		/// </summary>
		private readonly ActionManager mActManager = new ActionManager ();

		/// <summary>
		/// The m l go.
		/// </summary>
		private readonly List<GameObject> m_LGo = new List<GameObject>();

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake()
		{
			// Keeps the loader alive across the scene switch that m_ActFadeIn triggers, so the
			// exit animation can still play afterwards.
			DontDestroyOnLoad(this.gameObject);

			mActManager.Start();

			StartFadeIn();
		}

		/// <summary>
		/// Computes the start anim.
		/// </summary>
		public ActionBase ComputeStartAnim()
		{
			// The end sound is created now, then stopped, deactivated and kept across scene loads,
			// so the exit animation only has to move it and reactivate it.
			m_EndSound = SoundMgr.PlaySound("Sound/LOAD_disappear", m_Cam.transform.position, 1.0f, false, 0.0f);
			DontDestroyOnLoad(m_EndSound.gameObject);
			m_EndSound.Stop();
			m_EndSound.gameObject.SetActive(false);

			ActionParallel AClear = new ActionParallel();

			ActionInterpolate ActInt = new ActionInterpolate(InterpolateFct.Equations.QuartEaseIn, 
			                                                           0.0f, 0.5f, 0.25f);
			ActInt.m_UpdateValue += delegate 
			{
				Color col = m_Background.GetComponent<Renderer>().material.GetColor("_TintColor");
				col.a = ActInt.GetValue();
				m_Background.GetComponent<Renderer>().material.SetColor("_TintColor", col);
			};
			AClear.AddAction(ActInt);

			// The grid has 10 rows and as many columns as the screen aspect needs: a 1920x1080
			// screen gives ceil(1.777 * 10) = 18 columns, which is 180 blocks.
			int iBlocSurH = 10;
			int iBlocSurW = Mathf.CeilToInt((Screen.width / (float)Screen.height) * iBlocSurH);

			for (int y = 0; y < iBlocSurH; ++y)
			{
				for (int x = 0; x < iBlocSurW; ++x)
				{
					GameObject go = CreateBloc();

					go.GetComponent<GUIAnchor>().m_ViewportPosition = new Vector3(50.0f, 50.0f, 0.0f);
					go.GetComponent<GUIAnchor>().RefreshPos();
					go.transform.parent = this.transform;

					// Integer Random.Range excludes its upper bound, so values run from 1 to 9.
					go.GetComponentInChildren<Menus.Common.RodSprite>().Value = UnityEngine.Random.Range(1, 10); 

					m_LGo.Add(go);
					AClear.AddAction(CreateStartAction_LL(x, y, go));
				}	
			}

			ActionDelegate ActDel = new ActionDelegate ();
			ActDel.StartActionEvent += delegate 
			{
				if (m_ActFadeIn != null)
				{
					m_ActFadeIn();
				}
			};

			// The fade-in callback fires only after the background fade and every block drop in
			// AClear have finished.
			ActionSerie ASS = new ActionSerie();
			ASS.AddAction(AClear);
			ASS.AddAction(ActDel);

			return ASS;
		}

		/// <summary>
		/// Computes the end anim.
		/// </summary>
		public ActionBase ComputeEndAnim()
		{
			ActionParallel AClear = new ActionParallel();

			ActionSerie ASerieSound = new ActionSerie();
			ActionDelegate ASound = new ActionDelegate();
			ASound.StartActionEvent += delegate 
			{
				m_EndSound.transform.position = m_Cam.transform.position;
				m_EndSound.gameObject.SetActive(true);
			};
			ASerieSound.AddAction(new ActionWait(0.25f));
			ASerieSound.AddAction(ASound);

			ActionInterpolate ActInt = new ActionInterpolate(InterpolateFct.Equations.Linear,
			                                                 0.5f, 0.0f, 0.5f);
			ActInt.m_UpdateValue += delegate 
			{
				Color col = m_Background.GetComponent<Renderer>().material.GetColor("_TintColor");
				col.a = ActInt.GetValue();
				m_Background.GetComponent<Renderer>().material.SetColor("_TintColor", col);
			};
			AClear.AddAction(ActInt);
			AClear.AddAction(ASerieSound);

			// Create Movement
			for (int i = 0; i < m_LGo.Count; ++i)
			{
				ActionSerie ASerie = new ActionSerie();
				
				// Each block waits i / 100 seconds before it falls, so with 180 blocks the last
				// one starts at 1.79 s and ADel runs about 2.29 s in.
				ASerie.AddAction(new ActionWait(i / 100.0f));
				ASerie.AddAction(CreateEndAction_LL(m_LGo[i]));
				
				AClear.AddAction(ASerie);
			}

			ActionDelegate ADel = new ActionDelegate ();
			ADel.StartActionEvent += delegate 
			{
				m_IsLoading = false;

				if (m_ActFadeOut != null)
				{
					m_ActFadeOut();
				}	
			};

			ActionSerie ASerieEnd = new ActionSerie();
			ASerieEnd.AddAction(AClear);
			ASerieEnd.AddAction(ADel);

			return ASerieEnd;
		}

		/// <summary>
		/// Creates the end action L.
		/// </summary>
		private ActionBase CreateEndAction_LL(GameObject _go)
		{
			Vector3 vStart = _go.GetComponent<GUIAnchor>().m_ViewportPosition;
			Vector3 vEnd = vStart + new Vector3(0.0f, -1.2f, 0.0f);


			ActionInterpolateVec ActInt = new ActionInterpolateVec(InterpolateFct.Equations.QuadEaseIn,
			                                                       vStart, vEnd, 0.5f);
			ActInt.m_UpdateValue += delegate 
			{
				Vector3 v = ActInt.GetValue();
				v.z = 0.35f;
				_go.GetComponent<GUIAnchor>().m_ViewportPosition = v; 
			};

			return ActInt;
		}

		/// <summary>
		/// Creates the start action.
		/// </summary>
		private ActionBase CreateStartAction_LL(int _x, int _y, GameObject _go)
		{
			// Column x maps to x / aspect * 0.1, so on a 1.777 screen column 17 lands near 0.96,
			// and row y lands at y * 0.1.
			float ScreenPos = (float)_x / Camera.main.aspect * 0.1f;
			float ScreenPos2 = (float)_y * 0.1f;
			Vector3 vStart = new Vector3 (ScreenPos, 1.2f, 10.0f);
			Vector3 vEnd = new Vector3 (ScreenPos, ScreenPos2, 10.0f);

			float StartingCameraAspect = Camera.main.aspect;
			
			ActionInterpolateVec ActInt = new ActionInterpolateVec(InterpolateFct.Equations.BounceEaseOut,
			                                                       vStart, vEnd, 0.25f);
			ActInt.m_UpdateValue += delegate 
			{
				Vector3 v = ActInt.GetValue();
				v.z = 0.35f;
				// Scales x by the starting aspect over the current aspect, so columns keep fitting
				// if the aspect changes mid-drop; going from 1.777 to 1.333 multiplies x by 1.333.
				v.x *= StartingCameraAspect / Camera.main.aspect;
				_go.GetComponent<GUIAnchor>().m_ViewportPosition = v; 
			};
			
			ActionSerie ASerie = new ActionSerie();
			// The delay reduces to 0.01125 * (x + 9y) seconds, so blocks cascade row by row; x=2,
			// y=3 waits 0.01125 * 29 = 0.326 s.
			ASerie.AddAction(new ActionWait((0.045f * 1.0f * (_y + _x + 8 * _y)) * 0.25f ));
			ASerie.AddAction(ActInt);

			return ASerie;
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			mActManager.Update();

			// The blocks are anchored to m_Cam, so each frame it copies the main camera's zoom and
			// sits one unit ahead of it in z.
			m_Cam.orthographicSize = Camera.main.orthographicSize;
			m_Cam.transform.position = Camera.main.transform.position + new Vector3(0.0f, 0.0f, 1.0f);
		}

		/// <summary>
		/// Creates the bloc.
		/// </summary>
		private GameObject CreateBloc()
		{
			GameObject goAnchor = new GameObject();

			GameObject goRod = Instantiate(m_RodPrefab) as GameObject;
			goRod.transform.parent = goAnchor.transform;
			goRod.transform.localPosition = new Vector3(0.25f, 0.5f, 0.0f);
			goRod.transform.localScale = Vector3.one;

			GUIAnchor GA = goAnchor.AddComponent<GUIAnchor>();
			GA.m_Cam = m_Cam;

			goAnchor.AddComponent<CamOrthoSync>().m_ForcedOri = 5.0f; // Magic number
			// Passing true includes inactive children, so the whole bloc hierarchy goes on the
			// Load layer.
			SetLayerRecursively(goAnchor, LayerMask.NameToLayer("Load"));

			return goAnchor;
		}

		/// <summary>
		/// Starts the fade in.
		/// </summary>
		public override void StartFadeIn()
		{
			m_IsLoading = true;

			mActManager.Add(ComputeStartAnim());
			SoundMgr.PlaySoundOnCam("Sound/LOAD_appear", 1.0f, false, 0.0f);
		}

		/// <summary>
		/// Starts the fade out.
		/// </summary>
		public override void StartFadeOut()
		{
			// Relies on ComputeStartAnim having run first, since that method fills m_LGo and
			// creates m_EndSound, both of which are used here.
			mActManager.Add(ComputeEndAnim());
		}

		/// <summary>
		/// Sets the layer recursively.
		/// </summary>
		private void SetLayerRecursively(GameObject go, int layerNumber)
		{ 
			foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
			{
				trans.gameObject.layer = layerNumber;
			}
		}
	}
}
