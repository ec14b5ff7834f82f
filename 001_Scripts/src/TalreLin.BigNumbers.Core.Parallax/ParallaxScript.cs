using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif // UNITY_EDITOR

namespace TalreLin.BigNumbers.Core.Parallax
{
    public class ParallaxScript : MonoBehaviour
    {
        ParallaxMgr m_ParallaxMgr;
        public Vector3 m_OriPos = Vector3.zero;
        public Vector3 m_OriCamPos = Vector3.zero;

        public bool m_RelocateSpriteOnRight;    // Faut il déplacer le sprite quand il sort de l'écran ?
        public float m_EltHalfWidth;    // utilisé uniquement si RelocateSpriteOnRight == true
        public bool m_ComputeZFromY;

        void Start()
        {
            m_ParallaxMgr = ParallaxMgr.FindParallaxMgr(gameObject);
            if (m_RelocateSpriteOnRight == true && m_EltHalfWidth == 0)
                m_EltHalfWidth = GetComponent<SpriteRenderer>().bounds.size.x;
        }

        public void Init()
        {
            m_ParallaxMgr = ParallaxMgr.FindParallaxMgr(gameObject);

            OnWillSaveAssets();
        }

        void Update()
        {
            if (ScTreasure.Inst.m_GameIsStarted == false)
                return;

            RecomputePosition();
        }

        public void RecomputePosition()
        {
            transform.position = GetParallaxMgr().ComputePosFromCam(m_OriPos, m_OriCamPos);

            if (m_RelocateSpriteOnRight == true)
                GetParallaxMgr().RelocateEltOutOfFOV_Conditional(this); // Si il est completement hors jeu => on le déplace en profondeur
        }

        private ParallaxMgr GetParallaxMgr()
        {
            if (m_ParallaxMgr == null)
                m_ParallaxMgr = ParallaxMgr.FindParallaxMgr(gameObject);
            if (m_ParallaxMgr == null)
                Debug.Log("ParallaxMgr null in gameObject = " + gameObject.name);

            return m_ParallaxMgr;
        }


        public float GetSpritePosRight()  // Renvoie le bord droit du sprite
        {
            return transform.position.x + m_EltHalfWidth;
        }

        public float GetSpritePosLeft()   // Renvoie le bord gauche du sprite
        {
            return transform.position.x - m_EltHalfWidth;
        }

        public float GetSpriteSize()      // Renvoie la demi-taille du sprite
        {
            return m_EltHalfWidth;
        }

        public void OnWillSaveAssets()
        {
        }

        public void ComputeZFromY() //On change la valeur Z selon le Y
        {
            if (m_ComputeZFromY == true)
            {
                ParallaxMgr MParallaxMgr = GetParallaxMgr();
                m_OriPos.z = MParallaxMgr.ComputeZFromY(m_OriPos.y);
            }
        }
    }

}
