/*
 * A breakable rock that gives out stones. Each touch on one of its sources, or each automatic
 * strike, adds a stroke with a sound, a fissure overlay and a particle burst. When the stroke
 * count reaches LimitOfStroke, DoExplose hides the rock, fissures, halo and sources. It then marks
 * the generator Closed and spawns the stones. A spawned stone goes straight to the packer if the
 * packer is open; otherwise it is thrown. Each stone records this rock as its parent generator so
 * it can later be detached from it.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Stones
{
    public class StGeneratorRock : GeneratorBase
    {
        public static float m_StrokeToStoneFactor = 1.33f;
        public int m_NbStrokeSustained = 0;
        public ParticleSystem m_ParticleSystem;
        SpriteRenderer halo;
        SpriteRenderer rock;

        Vector3 mousePosition;

        private List<GameObject> fissures = new List<GameObject>();
        int m_LastSourceUsed = -1;

        public float m_ScaleForOne = 1;

        public override void Start()
        {
            base.Start();
            // The bool cast uses Unity's alive check, so a reference set in the inspector is kept
            // and a missing one is looked up on the "Halo" child.
            halo = (bool)halo ? halo : gameObject.transform.Find("Halo").GetComponent<SpriteRenderer>();
            rock = (bool)rock ? rock : GetComponent<SpriteRenderer>();
        }

        bool manualInitialized = false;
        /// <summary>
        /// Forwards to the base only on the first call; later calls do nothing.
        /// </summary>
        public override void ManualStart()
        {
            if (!manualInitialized)
            {
                base.ManualStart();
            }
            manualInitialized = true;
        }

        public bool HasExploded()
        {
            // Closed is set only by DoExplose in this class, so this reads as "has exploded".
            return (m_Logic.m_State == State.Closed);
        }

        void HideFissures()
        {
            foreach (var fissure in fissures)
            {
                fissure.GetComponent<MeshRenderer>().enabled = false;
                fissure.GetComponent<MeshCollider>().enabled = false;
            }
        }

        void HideHalo()
        {
            // Fetched again here because HideRock can run before Start, for example when DoExplose
            // is called right after creation.
            halo = (bool)halo ? halo : gameObject.transform.Find("Halo").GetComponent<SpriteRenderer>();
            halo.enabled = false;
        }

        void HideRock()
        {
            if (!(bool)rock)
                rock = GetComponent<SpriteRenderer>();
            rock.enabled = false;

            HideFissures();
            HideHalo();

            foreach (var source in transform.GetComponentsInChildren<GeneratorSource>())
            {
                source.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shared by all rocks, so consecutive fissures cycle through the prefab list in turn
        /// whatever rock they land on.
        /// </summary>
        static int counti = 0; // for unique fissures generation

        void GenerateFissure(Vector3 mousePosition) { // mousePosition in object's local coordinates
            var i = counti++; // unique number for each fissure
            // With 3 prefabs, the counter values 0, 1, 2, 3, 4 pick prefabs 0, 1, 2, 0, 1.
            i %= StStage.Inst.m_LFissurePrefabs.Count; // limit set to max fissures, recycle if needed

            var prefab = StStage.Inst.m_LFissurePrefabs[i];
            var go = GameObject.Instantiate(prefab);

            go.transform.parent = this.transform;

            var rock = gameObject.GetComponent<SpriteRenderer>();

            Vector3 scale = Vector3.one;
            // The quad is sized to the sprite's pixel rect divided by 100. For example, a 200×150
            // sprite gives a scale of 2×1.5.
            scale.x = rock.sprite.rect.width / 100f;
            scale.y = rock.sprite.rect.height / 100f;
            go.transform.localScale = scale;

            // Raised by half its height so the quad covers the sprite, and pushed a hair toward
            // the camera so it draws over the rock.
            go.transform.localPosition = new Vector3(0f, scale.y * .5f, -0.0001f);

            var oldmat = go.GetComponent<MeshRenderer>().material;

            // Each fissure gets its own material copy, so its angle and impact point do not change
            // other fissures that share the prefab material.
            var mat = GameObject.Instantiate(oldmat);
            go.GetComponent<MeshRenderer>().material = mat;

            mat.SetTexture("_CacheTex", rock.sprite.texture);

            // The random 1 to 1.2 width is divided by the rock's x scale so crack thickness stays
            // about the same on scaled rocks, and m_ScaleForOne adjusts it further.
            float width = Random.Range(1f, 1.2f) / transform.localScale.x * m_ScaleForOne; // new scale for one
            float angle = Random.Range(0f, Mathf.PI);

            mat.SetFloat("_COS", Mathf.Cos(angle) / width);
            mat.SetFloat("_SIN", Mathf.Sin(angle) / width);

            // Turns the hit point into the quad's local space and shifts it by 0.5. The quad's
            // centre therefore maps to (0.5, 0.5).
            mousePosition = go.transform.InverseTransformPoint(mousePosition) + new Vector3(.5f, .5f, 0);
            mat.SetFloat("_bx", mousePosition.x);
            mat.SetFloat("_by", mousePosition.y);

            fissures.Add(go);
        }

        void ShowParticle(Vector3 mousePosition)
        {
            ParticleSystem newParticle = Instantiate<ParticleSystem>(m_ParticleSystem);
            newParticle.transform.parent = this.transform;
            mousePosition.z = this.transform.position.z - 1; // always in front of the rock in z
            newParticle.transform.position = mousePosition;
            newParticle.Play();
        }

        // In UI
        public override void Child_OnTouchUp(string TouchedObjectName)
        {
            base.Child_OnTouchUp(TouchedObjectName);

            // Strokes count only while the rock is open and the touched child's name contains
            // "Source".
            if ((m_Logic.m_State == State.Opened) && (TouchedObjectName.Contains("Source")))
            {
                var mousePosition = Input.mousePosition;
                mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
                AddOneStroke(mousePosition);
            }
        }

        public int LimitOfStroke()
        {
            // Rounded to the nearest integer. For example, m_MaxItem 3 gives 3.99, so 4 strokes;
            // m_MaxItem 10 gives 13.3, so 13 strokes.
            return Mathf.RoundToInt((float)m_Logic.m_MaxItem * m_StrokeToStoneFactor);
        }

        public void AddOneStroke(Vector3 mousePosition)
        {
            m_NbStrokeSustained++;
            // Strokes past the limit still raise the counter but give no sound, fissure or
            // particles.
            if (m_NbStrokeSustained <= LimitOfStroke())
            {
                SoundMgr.PlaySoundOnCam("Sound/StoneCrack", 0.1f);
                mousePosition.z = this.transform.position.z;
                GenerateFissure(mousePosition);
                ShowParticle(mousePosition);
            }

            // Uses equality so the explosion fires only once, on the exact stroke that reaches the
            // limit.
            if (m_NbStrokeSustained == LimitOfStroke())
            {
                DoExplose(m_Logic.m_MaxItem);
            }
        }

        Vector2 VExploseMin = new Vector2(-3.5f, 2.25f);
        Vector2 VExploseMax = new Vector2(3.5f, 3.5f);

        public void DoExplose(int nbStones, bool sound = true)
        {
            if (sound)
            {
                SoundMgr.PlaySoundOnCam("Sound/StoneExplose", 0.4f);
            }
            HideRock();
            // Set before spawning, so HasExploded and ActionRockExplose already see the rock as
            // finished.
            m_Logic.m_State = State.Closed;
            for (int i = 0; i < nbStones; i++)
            {
                GenerateOneItem(i);
            }
        }

        public int ChooseSource()
        {
            int rand = 0;
            bool isLast = true;
            int nbTest = 0;
            // Retries up to five times to avoid repeating the last source. If the fifth draw
            // repeats it anyway, that draw is accepted, which also ends the loop when there is
            // only one source.
            while (isLast)
            {
                nbTest++;
                rand = UnityEngine.Random.Range(0, m_ASource.Length);
                isLast = ((rand == m_LastSourceUsed) && (nbTest < 5));
            }
            m_LastSourceUsed = rand;
            return rand;
        }
        public void GenerateOneItem(int which)
        {
            int index = ChooseSource();
            var spawnPosition = m_ASource[index].GetNewItemLocalPosition();
            spawnPosition += m_ASource[index].transform.localPosition;
            spawnPosition.z -= which * 0.02f; // shift the items in z so that the shades are not overlaying left-to-right, but back-to-front

            var item = (StItemStone)((StModelStone)ModelBank.GetModel(Model.Stone))
                .CreateItem(m_ASource[index].transform.parent.gameObject, spawnPosition, (int)0, ItemBase.ModelType.Positiv);

            // Lets ActionStoneAccountantWizz later call ItemIsLeaving on the right rock.
            item.m_ParentGenerator = this;

            //On va directement au packer
            if (StStage.Inst.m_ToolMgr.PackerIsOpen())
            {
                StStage.Inst.m_ToolMgr.m_Packer.CreateActionGoToPacker(item);
            }
            else
            {
                item.ThrowIt(VExploseMin, VExploseMax);
            }

            m_LItem.Add(item);
            ShowParticle(m_ASource[index].GetNewItemPosition());
        }

    }
}
