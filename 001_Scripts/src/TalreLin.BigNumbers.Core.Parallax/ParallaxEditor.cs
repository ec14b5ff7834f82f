using UnityEngine;

namespace TalreLin.BigNumbers.Core.Parallax
{
    /// <summary>
    /// Runs in the editor too. The static DoCompute is shared by all instances.
    /// </summary>
    [ExecuteInEditMode()]
    public class ParallaxEditor : MonoBehaviour
    {

        ParallaxScript Me;
        public static bool DoCompute;

        // Use this for initialization
        void Start()
        {
            Me = GetComponent<ParallaxScript>();
        }

        // Update is called once per frame
        void Update()
        {
            // Positions are recomputed only while some code has set DoCompute.
            if (DoCompute == true)
                Me.RecomputePosition();
        }

    }

}
