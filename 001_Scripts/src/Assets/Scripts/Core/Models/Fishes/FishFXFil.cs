/*
 * Stretches and turns a line sprite each frame so that it runs from its own position to an anchor
 * point. The anchor is captured once, on the first frame the "FishStage" ancestor sits at y 0, as
 * the point m_SizeFil below the object, stored relative to the "Fishrman" ancestor so it moves
 * with that ancestor. Update then turns the object toward the anchor and scales its height to the
 * distance. BlockBouchonPosition(false) stops the tracking.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Fishes
{
    public class FishFXFil : MonoBehaviour
    {
		float PosStartZ;

        Vector3 m_PosBouchon;
        Transform m_Parent;

		float oriSize = 6;
		public float m_SizeFil = 6;

        bool m_BlockBouchonPosition = true;

        bool m_DoneFirstAnalyse = false;

		private Transform GetParent(string parentName, Transform t)
		{
			// Climbs until the current node's parent has a name containing parentName, and returns
			// the child just below that match, not the match itself; an ancestor with that name
			// must exist.
			while (!t.parent.name.Contains(parentName))
			{
				t = t.parent;
			}
			return t;
		}

		void Start()
		{ 

		}

        void FirstAnalyse()
        {
            m_Parent = GetParent("Fishrman", this.transform) ;
			// Stored minus the parent's position, so adding m_Parent.position later gives a world
			// point that follows the parent.
			m_PosBouchon = transform.position + new Vector3(0, -m_SizeFil, 0) - m_Parent.position ;
        }

        void Update()
        {
            if (m_BlockBouchonPosition == true)
            {
                if (m_DoneFirstAnalyse == false && GetParent("FishStage", this.transform).position.y == 0)
                {
                    FirstAnalyse();
                    m_DoneFirstAnalyse = true;
                }

                if (m_DoneFirstAnalyse)
                {
                    Vector3 posParent = m_Parent.position ;
                    Vector3 pos = transform.position;

                    Vector3 direction = m_PosBouchon  + m_Parent.position - pos;
                    float dist = direction.magnitude;
                    float a = Mathf.Atan2(direction.y, direction.x);

                    float ro_ls = Mathf.Sign(transform.lossyScale.x);
                    float ro_p = transform.parent.eulerAngles.z;

                    Vector3 rot = transform.localEulerAngles;

                    // Rotation is undone by the parent's z angle, and mirrored when the world x
                    // scale is negative; a direction straight down gives -90 + 90 = 0 degrees with
                    // no parent rotation.
                    float angle = -ro_p + ro_ls * (a * Mathf.Rad2Deg + 90);//Keep tracking

                    angle = angle < 0 ? angle + 360 : angle;
                    angle = angle >= 360 ? angle - 360 : angle;

                    rot.z = angle;

                    transform.localEulerAngles = rot;

                    Vector3 scale = transform.localScale;
                    // With oriSize 6, a distance of 6 gives a y scale of 1 and a distance of 3
                    // gives 0.5.
                    scale.y = dist / oriSize;
                    transform.localScale = scale;
                }
            }

        }

        public void BlockBouchonPosition(bool _b )
        {
            m_BlockBouchonPosition = _b;
        }

       
    }
}
