/*
 * Stores the depth range, ground line and camera limits of one parallax scene. It turns an
 * element's stored position into its current position as the camera moves: elements at ZMax move
 * with the camera, and deeper ones move by the FactXAtZMin and FactYAtZMin factors. It also maps a
 * ground Y to a depth, and shifts right-side elements to the right once they have moved far enough
 * left. Children find it by searching up their parents.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Parallax
{
    public class ParallaxMgr : MonoBehaviour
    {
        public Vector3 m_OriCamPos = new Vector3(0, 0, -10);

        public float ZMax = 10;
        public float ZMin = -10;

        public float FactXAtZMin = -10;
        public float FactYAtZMin = -10;

        public float YNear = -8;
        public float YHorizon;

        public float m_CamXMax = 25;
        public float m_CamXMin = 10;

        public float XDepassementMax = 3;

        static float m_ScreenRatio = 0;


        public Vector3 ComputePosFromCam(Vector3 _OriPos, Vector3 _OriCamPos)
        {
            // Example: with ZMax 10, ZMin -10 and z 0, k1 is 0.5. A camera move of 1 with
            // FactXAtZMin -10 then shifts x by 1 + 1 × 0.5 × -10 = -4.
            float k1 = (_OriPos.z - ZMax) / (ZMin - ZMax);
            k1 = Mathf.Clamp01(k1);

            float DiffPosCamX = Camera.main.transform.position.x - _OriCamPos.x;
            float DiffPosCamY = Camera.main.transform.position.y - _OriCamPos.y;

            Vector3 PRes = _OriPos;
            PRes.x += DiffPosCamX + DiffPosCamX * k1 * FactXAtZMin;
            PRes.y += DiffPosCamY + DiffPosCamY * k1 * FactYAtZMin;

            return PRes;
        }

        public float ComputeZFromY(float Y)	//Les valeurs sont rangnes dans le bon ordre 
        {
            // YHorizon maps to ZMax and YNear to ZMin. The clamp relies on YNear being less than
            // or equal to YHorizon.
            Y = Mathf.Clamp(Y, YNear, YHorizon);
            return ZMax + (ZMin - ZMax) * (Y - YHorizon) / (YNear - YHorizon);
        }

        public float GetYGround(float Z)
        {
            // Inverse of ComputeZFromY, without the clamp.
            return YHorizon + (YNear - YHorizon) * (Z - ZMax) / (ZMin - ZMax);
        }

        public void RelocateEltOutOfFOV_Conditional(ParallaxScript _elt)	// (Applicable uniquement pour les éléments à droite de l'écran)
        {
            // The screen ratio is cached statically on the first call.
            if (m_ScreenRatio == 0) m_ScreenRatio = (float)Screen.width / Screen.height;

            float DiffX = _elt.GetSpritePosRight() - m_CamXMin;

            // Zratio is 0 at z -3 and below, and 1 at z 10 and above.
            float Zratio = (_elt.m_OriPos.z + 3) / 13;
            Zratio = Mathf.Clamp01(Zratio);
            float k_dep_droite_max = (3 - Zratio * 2) * Camera.main.orthographicSize * m_ScreenRatio;

            // Shifts the element by 140 - 126 × Zratio plus up to 2: about 140 to 142 units at
            // Zratio 0, and 14 to 16 at Zratio 1. It changes m_OriPos, so the shift lasts.
            if (DiffX < -k_dep_droite_max)	// Si le sprite sort du champ de vision => on le déplace avant de le sortir entièrement du champ.
                _elt.m_OriPos.x += 140 - Zratio * 126 + Random.Range(0f, 2f);		// là on met un random pour éviter que tous les éléments soient parfaitement alignés
        }

        public static ParallaxMgr FindParallaxMgr(GameObject GO)
        {
            ParallaxMgr MParallaxMgr = null;

            // Starts at GO's parent, not GO itself, returns the nearest ancestor that has a
            // ParallaxMgr, and returns null when none is found.
            for (Transform X = GO.transform; X.parent != null; X = X.parent.transform)
            {
                MParallaxMgr = X.parent.GetComponent<ParallaxMgr>();
                if (MParallaxMgr != null)
                    return MParallaxMgr;
            }

            return null;
        }
    }

}
