/*
 * Scales this object so that it covers an orthographic camera's view. Awake sizes it once, and
 * LateUpdate sizes it again every frame when m_FillAtRuntime is set. Fill either stretches to the
 * view's exact aspect, or it keeps the material texture's width-to-height ratio.
 */
using UnityEngine;

namespace TalreLin.Transitions.NoomWall {
    public class FillScreen : MonoBehaviour {

        public Camera m_Cam;
        public bool m_UseMainCam = true;

        public float m_Factor = 1.0f;
        public bool m_FillAtRuntime;
        public bool m_KeepRatio;
        
        Material m_Mat;
        

        void Awake(){
            Fill();
        }

        void LateUpdate(){
            if(m_FillAtRuntime)
                Fill();
        }


        public void Fill(){
            if(!m_KeepRatio)
                FillScreen_LL();
            else
                FillScreenKeepRatio_LL();
        }

        public void FillScreen_LL(){
            // When m_UseMainCam is set, Camera.main replaces m_Cam on every call, so an assigned
            // camera is ignored.
            if(m_UseMainCam)
                m_Cam = Camera.main;

            Vector3 localScale = Vector3.one;
            float camSize = m_Cam.orthographicSize;
            // An orthographic camera sees 2 × orthographicSize units vertically, and aspect times
            // that horizontally. With a size of 5 and an aspect of 1.5, the scale becomes x 15 and
            // y 10 before m_Factor is applied, for a mesh one unit across.
            localScale.y = camSize * 2.0F; 
            localScale.x = localScale.y * m_Cam.aspect;
            localScale *= m_Factor;
            localScale.z = transform.localScale.z;
            
            //divide by the parent lossy scale to compensate for parenting
            if(transform.parent != null && transform.parent.lossyScale.x != 0) {
                localScale.x /= transform.parent.lossyScale.x;
                localScale.y /= transform.parent.lossyScale.y;
            }
            transform.localScale = localScale;
        }
        
        public void FillScreenKeepRatio_LL(){
            if(m_UseMainCam)
                m_Cam = Camera.main;

            // Renderer.material gives this renderer its own material instance, and the instance is
            // cached after the first call.
            if(m_Mat == null)
                m_Mat = GetComponent<Renderer>().material;
            
            // Without a main texture there is no ratio to keep, so the scale is left unchanged.
            if(m_Mat.mainTexture != null) {
                Vector3 localScale = Vector3.one;
                float camSize = m_Cam.orthographicSize;
                float widthToHeight = (float)m_Mat.mainTexture.width / m_Mat.mainTexture.height;
                localScale.y = camSize * 2.0F;
                localScale.x = localScale.y * widthToHeight;
                
                // In portrait views the whole scale shrinks by aspect squared. For example, an
                // aspect of 0.5 multiplies it by 0.25.
                if(m_Cam.aspect < 1){
                    float aspectPower = m_Cam.aspect * m_Cam.aspect;
                    localScale *= aspectPower;
                }
                
                localScale *= m_Factor;
                localScale.z = transform.localScale.z;
                transform.localScale = localScale;
                
            }
        }
    }
}
