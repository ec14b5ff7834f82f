/*
 * Runs the stone stage as a row of mini scenes laid along x, one every m_MiniSceneSize +
 * m_MiniSceneGap units. Start collects the rock generator templates, the tool blocker template and
 * the ParallaxMgr. LogicStart then builds the mini scenes unless loading is in progress. Each
 * CreateNextMiniScene builds a GameObject holding cloned rocks and one priced tool blocker, then
 * destroys the object three entries back. It appends the scene to m_LMiniScene and widens the
 * camera range in ParallaxMgr. StToolBlocker advances m_CurrentMiniScene and asks for the next
 * scene, and StToolMgr places tools through PlaceToolnMiniScene.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.SceneFieldUtility;
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Models.Stones;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Core.Models.Meteors;
using TalreLin.BigNumbers.Core.Stages;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Parallax;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Stones
{
    public class StStage : Stage
    {
        /// <summary>
        /// Saved progress; m_CurrentMiniScene sets each new scene's name, x offset and whether it
        /// uses the tutorial layout.
        /// </summary>
        [SerializeField]
        public Logic m_Logic = new Logic();

        /// <summary>
        /// Entries are appended in creation order, with null marking a finished scene;
        /// CountLeftRocksInMiniScene looks up the entry at index m_CurrentMiniScene.
        /// </summary>
        public List<StMiniScene> m_LMiniScene = new List<StMiniScene>();

        public List<GameObject> m_LFissurePrefabs;
        public GameObject m_LeftWall;
        public GameObject m_RightWall;

        AudioSource m_MusicAudioSource;

        public static StStage Inst;

        private StGeneratorRock[] m_AModel;

        private StToolBlocker m_ToolModel;

        [SerializeField]
        public StToolMgr m_ToolMgr;

        ParallaxMgr m_ParallaxMgr;

        private int m_LastModelChoosen = -1; // Use this to avoid to have twice in a row the same model

        public bool m_Loading = false;

        /// <summary>
        /// Creates the tool manager here so it exists before any Start runs; StToolMgr.Inst is only
        /// set when Start calls m_ToolMgr.Start.
        /// </summary>
        public void Awake()
        {
            Inst = this;
            m_ToolMgr = new StToolMgr();
        }

        public override void Start()
        {
            base.Start();
            m_ToolMgr.Start();

            GameObject Generators = GameObject.Find("TypeModel/Stone/Generators");
            // Passing true includes inactive templates; AddOneRockToMiniScene clones them and
            // activates the clones.
            m_AModel = Generators.transform.GetComponentsInChildren<StGeneratorRock>(true);

            GameObject ToolBlockerObj = GameObject.Find("TypeModel/Stone/Generators/ToolBlocker");
            m_ToolModel = ToolBlockerObj.transform.GetComponent<StToolBlocker>();
            // The template is hidden once found; each mini scene gets an activated clone.
            ToolBlockerObj.SetActive(false);
            m_ParallaxMgr = this.gameObject.GetComponent<ParallaxMgr>();

            // Lets the camera overrun by one and a half scene steps: 1.5 × (1.3 + 2.0) = 4.95
            // units.
            m_ParallaxMgr.XDepassementMax = 1.5f * (m_MiniSceneSize + m_MiniSceneGap);
        }

        public override void LogicStart()
        {
            // While m_Loading is set, the scenes are left for the loading code to build from saved
            // data.
            if (!m_Loading)
            {
                m_LMiniScene.Clear();
                
                // Runs m_CurrentMiniScene + 1 times, for example three calls when the saved value
                // is 2; passing false makes the camera XMin follow each new scene.
                for (int i = 0; i < m_Logic.m_CurrentMiniScene + 1; i++)
                {
                    CreateNextMiniScene(false);
                }
            }
        }

        #region ManualUpdate
        public override void ManualUpdate()
        {
            base.ManualUpdate();
            
            //Toolmgr
            m_ToolMgr.ManualUpdate(m_Logic.m_CurrentMiniScene);

            Vector3 WallPos = Camera.main.transform.localPosition;
            WallPos.z = 0.0f;
            WallPos.y = 7.0f;

            // Half the visible width is orthographicSize × aspect. For example, with size 5,
            // aspect 1.6 and camera x 10, the walls sit at x 1 and x 19, one unit outside each
            // screen edge.
            WallPos.x = Camera.main.transform.localPosition.x - Camera.main.orthographicSize * Camera.main.aspect - 1.0f;
            m_LeftWall.transform.localPosition = WallPos;
            WallPos.x = Camera.main.transform.localPosition.x + Camera.main.orthographicSize * Camera.main.aspect + 1.0f;
            m_RightWall.transform.localPosition = WallPos;
        }
        #endregion

        #region AddStoneToMiniScene
        StGeneratorRock AddOneRockToMiniScene(StMiniScene _MiniS, GameObject _Parent, StGeneratorRock[] _AModel, int _NbStone)
        {
            int count = UnityEngine.Random.Range(0, _AModel.Length);

            // Rerolls so the same template is not used twice in a row; the Length check stops an
            // endless loop when there is only one template.
            while (count == m_LastModelChoosen && _AModel.Length > 1)
                count = UnityEngine.Random.Range(0, _AModel.Length);

            m_LastModelChoosen = count;

            var rock = Instantiate(_AModel[count].gameObject);
            rock.SetActive(true);

            var rockScript = rock.GetComponent<StGeneratorRock>();
            rockScript.m_Logic.m_State = GeneratorBase.State.Opened;
            rockScript.m_Logic.m_MaxItem = _NbStone;
            rock.transform.parent = _Parent.transform;

            var stoneScript = rock.GetComponent<ParallaxScript>();
            // Each further rock in the scene sits 0.01 lower and nearer. The fourth rock (three
            // already added) gets -0.03, so y = -3.53 and its parallax factor is 5 + 0.015 =
            // 5.015.
            float _ZIncrement = _MiniS.m_LGenerator.Count * -0.01f;
            stoneScript.m_OriPos.y = -3.5f + _ZIncrement;
            stoneScript.m_OriPos.z = _ZIncrement;
            float Effect = m_ParallaxEffect - _ZIncrement * 0.5f;
            float m_Middle = ((_MiniS.m_XMax + _MiniS.m_XMin) * 0.5f) * Effect;

            // Half width of the random x band, scaled by the same parallax factor and by the
            // aspect: 1.3 × 0.5 × 5 × 1.6 ≈ 5.2 for the first rock on a 16:10 view.
            float m_MiniSceneSizeReal = m_MiniSceneSize * 0.5f * Effect * UnityEngine.Camera.main.aspect;

            stoneScript.m_OriPos.x = UnityEngine.Random.Range(m_Middle - m_MiniSceneSizeReal, m_Middle + m_MiniSceneSizeReal);

            // Size grows with the square root of the stone count, so area roughly follows the
            // count: 4 stones gives m_ScaleForOne × 2 × 0.71 = 1.42 × m_ScaleForOne.
            float _Scale = rockScript.m_ScaleForOne * Mathf.Sqrt((float)(_NbStone)) * 0.71f;
            rockScript.transform.localScale = new Vector3(_Scale, _Scale, 1.0f);

            // The on-screen position comes from ParallaxMgr, computed from the parallax origin and
            // camera origin.
            rockScript.transform.localPosition = m_ParallaxMgr.ComputePosFromCam(stoneScript.m_OriPos, stoneScript.m_OriCamPos);

            _MiniS.m_LGenerator.Add(rockScript);

            return rockScript;
        }

        void AddOneToolBlockerToMiniScene(StMiniScene _MiniS, GameObject _Parent, StToolBlocker _ToolModel)
        {
            var tool = Instantiate(_ToolModel.gameObject);
            tool.SetActive(true);
            _MiniS.m_ToolBlocker = tool.GetComponent<StToolBlocker>();
            _MiniS.m_ToolBlocker.m_Logic.m_State = GeneratorBase.State.Opened;
            tool.transform.parent = _Parent.transform;

            var toolScript = tool.GetComponent<ParallaxScript>();

            float m_Middle = ((_MiniS.m_XMax + _MiniS.m_XMin) * 0.5f) * m_ParallaxEffect;
            float m_MiniSceneSize1 = m_MiniSceneSize * 0.5f * m_ParallaxEffect;

            // The blocker sits 3 units left of the right end of the scene's parallax band: middle
            // + 1.3 × 0.5 × 5 − 3 = middle + 0.25.
            toolScript.m_OriPos.x = m_Middle + m_MiniSceneSize1 - 3.0f;
            toolScript.m_OriPos.y = -2.42f;
            toolScript.m_OriPos.z = 0.0f;
        }
        #endregion

        StMiniScene CreateNextMiniScene_LL()
        {
            // Create the MiniScene
            GameObject _MiniSceneGO = new GameObject("MiniScene" + m_Logic.m_CurrentMiniScene.ToString());
            _MiniSceneGO.transform.parent = this.transform;
            _MiniSceneGO.transform.localPosition = Vector3.zero;

            // Create the data of the model
            StMiniScene _MiniS = new StMiniScene();
            // The scene's camera range is a band around its centre. On a 1920×1080 screen, 0.25 ×
            // 1.778 × 0.75 ≈ 0.333, giving a band from −0.333 to 0.333.
            _MiniS.m_XMin = -0.25f * UnityEngine.Screen.width / UnityEngine.Screen.height * 3.0f / 4.0f;
            _MiniS.m_XMax = 0.25f * UnityEngine.Screen.width / UnityEngine.Screen.height * 3.0f / 4.0f;

            float _Gap = m_MiniSceneSize + m_MiniSceneGap;
            // Each scene is offset by its number times 3.3; scene 2 spans roughly 6.267 to 6.933.
            _MiniS.m_XMin += m_Logic.m_CurrentMiniScene * _Gap;
            _MiniS.m_XMax += m_Logic.m_CurrentMiniScene * _Gap;

            // Stones
            if (m_Logic.m_CurrentMiniScene <= 1)
            { // Always the same, tuto
                // Tutorial layout for scenes 0 and 1: four rocks holding 5, 4, 3 and 2 stones, 14
                // in all.
                for (int i = 0; i < 4; ++i)
                {
                    AddOneRockToMiniScene(_MiniS, _MiniSceneGO, m_AModel, 5 - i);
                }

                AddOneToolBlockerToMiniScene(_MiniS, _MiniSceneGO, m_ToolModel);

            }
            else
            { // Not the same, NIt
                // The int maximum is excluded, so the scene holds 25 to 35 stones in total.
                int _Nb = UnityEngine.Random.Range(25, 36);
                while (_Nb > 0)
                {
                    // Each rock takes 1 to _Nb−1 stones, and Range(1,1) gives 1. At least one
                    // stone stays for a later rock, so the final rock always holds exactly one.
                    // For example, 30 splits as 12, then 17, then 1.
                    int _NbSt = UnityEngine.Random.Range(1, _Nb);
                    AddOneRockToMiniScene(_MiniS, _MiniSceneGO, m_AModel, _NbSt);
                    _Nb -= _NbSt;
                }

                AddOneToolBlockerToMiniScene(_MiniS, _MiniSceneGO, m_ToolModel);
            }
            _MiniS.m_GO = _MiniSceneGO;

            return _MiniS;
        }

        StMiniScene CreateNextMiniScene_LL(List<PersistantData_StGeneratorRock> rockDatas)
        {
            // Create the MiniScene
            GameObject _MiniSceneGO = new GameObject("MiniScene" + m_Logic.m_CurrentMiniScene.ToString());
            _MiniSceneGO.transform.parent = this.transform;
            _MiniSceneGO.transform.localPosition = Vector3.zero;

            // Create the data of the model
            StMiniScene _MiniS = new StMiniScene();
            _MiniS.m_XMin = -0.25f * UnityEngine.Screen.width / UnityEngine.Screen.height * 3.0f / 4.0f;
            _MiniS.m_XMax = 0.25f * UnityEngine.Screen.width / UnityEngine.Screen.height * 3.0f / 4.0f;

            float _Gap = m_MiniSceneSize + m_MiniSceneGap;
            _MiniS.m_XMin += m_Logic.m_CurrentMiniScene * _Gap;
            _MiniS.m_XMax += m_Logic.m_CurrentMiniScene * _Gap;

            // Rebuilds rocks in saved order with their saved stone counts and starts each one by
            // hand. A rock saved as exploded is put back into that state with its remaining count.
            foreach(var data in rockDatas)
            {
                var rock = AddOneRockToMiniScene(_MiniS, _MiniSceneGO, m_AModel, data.nbStones);
                rock.ManualStart();
                if(data.exploded)
                    rock.DoExplose(data.nbStonesLeft, false);
            }

            AddOneToolBlockerToMiniScene(_MiniS, _MiniSceneGO, m_ToolModel);
            
            _MiniS.m_GO = _MiniSceneGO;
            return _MiniS;
        }


        /// <summary>
        /// Builds a scene from saved rock data. When finished is true, no scene is built and null
        /// is appended instead.
        /// </summary>
        public StMiniScene CreateNextMiniScene(List<PersistantData_StGeneratorRock> rockDatas, bool finished, bool _DelayXMin = false)
        {
            if (!finished)
            {
                var miniScene = CreateNextMiniScene_LL(rockDatas);
                LD_ChoosePriceOfNextMiniScene(ref miniScene, m_LMiniScene.Count + 1);
                
                // Destroying the object three entries back keeps at most three scene objects
                // alive. For example, with five entries, index 2 is destroyed and 3, 4 and the new
                // one remain. The list still holds the older StMiniScene data.
                if (m_LMiniScene.Count >= 3 && m_LMiniScene[m_LMiniScene.Count - 3] != null)
                    Destroy(m_LMiniScene[m_LMiniScene.Count - 3].m_GO);

                m_LMiniScene.Add(miniScene);
                // XMax always moves to the new scene. XMin can be held back so the camera may
                // still show the previous scene; StToolBlocker releases it later through SetXMin.
                if (!_DelayXMin)
                    m_ParallaxMgr.m_CamXMin = miniScene.m_XMin;
                m_ParallaxMgr.m_CamXMax = miniScene.m_XMax;

                return miniScene;
            }
            else
            {
                if (m_LMiniScene.Count >= 3 && m_LMiniScene[m_LMiniScene.Count - 3] != null)
                    Destroy(m_LMiniScene[m_LMiniScene.Count - 3].m_GO);

                // The null placeholder keeps later entries in step with scene numbers; code
                // reading entries must allow for null.
                m_LMiniScene.Add(null);
                return null;
            }

        }

        /// <summary>
        /// Same bookkeeping as the saved-data overload, but with generated rocks and no finished
        /// case.
        /// </summary>
        public StMiniScene CreateNextMiniScene(bool _DelayXMin)
        {
            var miniScene = CreateNextMiniScene_LL();
            LD_ChoosePriceOfNextMiniScene(ref miniScene, m_LMiniScene.Count + 1);
            
            if (m_LMiniScene.Count >= 3 && m_LMiniScene[m_LMiniScene.Count - 3] != null)
                Destroy(m_LMiniScene[m_LMiniScene.Count - 3].m_GO);

            m_LMiniScene.Add(miniScene);
            if (!_DelayXMin)
                m_ParallaxMgr.m_CamXMin = miniScene.m_XMin;

            m_ParallaxMgr.m_CamXMax = miniScene.m_XMax;

            return miniScene;
        }

        public StMiniScene GetCurrentMiniScene()
        {
            // Returns the newest entry, which is null after a finished placeholder; on an empty
            // list the index is -1.
            return m_LMiniScene[m_LMiniScene.Count - 1];
        }

        private float m_MiniSceneSize = 1.3f;
        private float m_MiniSceneGap = 2.0f;

        // PARALLAX
        private float m_ParallaxEffect = 5.0f;


        #region Logic
        public void LD_ChoosePriceOfNextMiniScene(ref StMiniScene MiniS, int _which)
        {
            // The blocker costs 40 to 48 apples, since the int maximum is excluded.
            MiniS.m_ToolBlocker.m_Logic.m_Cost = UnityEngine.Random.Range(40, 49);
            MiniS.m_ToolBlocker.m_Logic.m_CostModelName = Model.Apple;
        }

        public void PlaceToolnMiniScene(int _MiniSNumber, GameObject _ToolModel, float PercentRadius)
        {
            var _MiniS = m_LMiniScene[_MiniSNumber];

            var toolScript = _ToolModel.GetComponent<ParallaxScript>();

            float m_Middle = ((_MiniS.m_XMax + _MiniS.m_XMin) * 0.5f) * m_ParallaxEffect;
            float m_MiniSceneSize1 = m_MiniSceneSize * 0.5f * m_ParallaxEffect;

            // PercentRadius scales the offset from the scene centre: 1.0 gives middle + 3.25 (the
            // right end of the band) and 0 the centre. Only the parallax origin x changes.
            toolScript.m_OriPos.x = m_Middle + m_MiniSceneSize1 * PercentRadius;
        }

        public void SetXMin(float XMin)
        {
            // StToolBlocker calls this two seconds after creating a scene with a delayed XMin.
            m_ParallaxMgr.m_CamXMin = XMin;
        }

        public float GetCurrentMiniSceneXMin()
        {
            // Returns 0 when there are too few scenes.
            if (m_LMiniScene.Count >= 1)
                return m_LMiniScene[m_LMiniScene.Count - 1].m_XMin;
            else
                return 0.0f;
        }

        public float GetPreviousMiniSceneXMin()
        {
            if (m_LMiniScene.Count >= 2)
                return m_LMiniScene[m_LMiniScene.Count - 2].m_XMin;
            else
                return 0.0f;
        }

        public int CountLeftRocksInMiniScene()
        {
            StMiniScene _MiniS = m_LMiniScene[m_Logic.m_CurrentMiniScene];
            int _Count = 0;
            for (int i = 0; i < _MiniS.m_LGenerator.Count; i++)
            {
                // Only generators still Opened count; StToolBlocker waits for this to reach zero.
                if(_MiniS.m_LGenerator[i].m_Logic.m_State == GeneratorBase.State.Opened)
                    _Count++;
            }
            return _Count;
        }


        [System.Serializable]
        public class Logic : PersistantData_Scene, ILogicContainer
        {
            [SerializeField]
            public int m_CurrentMiniScene;

            [Newtonsoft.Json.JsonIgnore]
            public IEnumerable<GeneratorBase.Logic> Logics { get { yield return m_DataStToolMgr.m_DataPacker; } }

            [SerializeField]
            public PersistantData_StToolMgr m_DataStToolMgr = new PersistantData_StToolMgr();

            [SerializeField]
            public List<PersistantData_StMiniScene> m_DataMiniScenes = new List<PersistantData_StMiniScene>();
        }
        #endregion

        public override void EnterStage()
        {
            base.EnterStage();
            BkCounterMgr.Inst.SetCounterVisible(Model.Stone, true);
            BkCounterMgr.Inst.SetCounterVisible(Model.Apple, true);
            // Stops before the last entry, so every blocker except the newest scene's is hidden on
            // entering the stage.
            for(int i = 0; i < m_LMiniScene.Count - 1; i++)
            {
                if (m_LMiniScene[i] != null && m_LMiniScene[i].m_ToolBlocker != null && m_LMiniScene[i].m_ToolBlocker.gameObject != null)
                    m_LMiniScene[i].m_ToolBlocker.gameObject.SetActive(false);
            }
        }
    }
}
