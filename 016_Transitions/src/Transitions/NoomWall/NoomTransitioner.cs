/*
 * Slides columns of numbered bars onto an orthographic camera's view, one bar from below and one
 * from above in each column, and later slides them back off. Intro rebuilds the bars: CreateList
 * spawns a bottom and a top piece per column whose values sum to ten, and ComputeStartPos parks
 * them just off-screen. The fade coroutines start one ColumnAnimation per column with a staggered
 * delay, and each of these moves its pair of pieces with NoomAnimation along an easing curve.
 * Outro reuses the pieces built by the last Intro, so Intro must run first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace TalreLin.Transitions.NoomWall {
    public class NoomTransitioner : MonoTransitioner {
        [SerializeField]
        private Camera cam;

        [SerializeField]
        private List<Texture2D> numTextures = new List<Texture2D>();

        [SerializeField]
        private GameObject numPrefab;

        [SerializeField]
        private GameObject root;
        
        [SerializeField]
        private AudioClip noomTogetherSound;

        [SerializeField]
        private AnimationCurve introEase;

        [SerializeField]
        private AnimationCurve outroEase;

        [SerializeField]
        private float noomTogetherSoundVolume = 0.1f;

        [SerializeField]
        private float noomReacSoundVolume = 0.05f;

        /// <summary>
        /// Each map links a spawned piece to its value. Column i uses the i-th key of each map,
        /// taken through the lists below.
        /// </summary>
        private readonly Dictionary<GameObject, int> numsUpValues = new Dictionary<GameObject, int>();
        private readonly Dictionary<GameObject, int> numsDownValues = new Dictionary<GameObject, int>();
        private List<GameObject> numsDown;
        private List<GameObject> numsUp;
        /// <summary>
        /// Maps the values 1 through 10 to arrays of Resources paths, and the reaction PlaySound
        /// picks a clip from these.
        /// </summary>
        private static readonly Dictionary<int, string[]> NoomReactionSounds;

        static NoomTransitioner() {
            NoomReactionSounds = new Dictionary<int, string[]> {
                { 1, new [] { "Sounds/NOOM 01_REAC 01", "Sounds/NOOM 01_REAC 02", "Sounds/NOOM 01_REAC 03", "Sounds/NOOM 01_REAC 04", "Sounds/NOOM 01_REAC 05", "Sounds/NOOM 01_REAC 06", "Sounds/NOOM 01_REAC 07", "Sounds/NOOM 01_REAC 08", "Sounds/NOOM 01_REAC 09" } },
                { 2, new [] { "Sounds/NOOM 02_REAC 01", "Sounds/NOOM 02_REAC 02", "Sounds/NOOM 02_REAC 03", "Sounds/NOOM 02_REAC 04" } },
                { 3, new [] { "Sounds/NOOM 03_REAC 01", "Sounds/NOOM 03_REAC 02", "Sounds/NOOM 03_REAC 03", "Sounds/NOOM 03_REAC 04" } },
                { 4, new [] { "Sounds/NOOM 04_REAC 01", "Sounds/NOOM 04_REAC 02", "Sounds/NOOM 04_REAC 03", "Sounds/NOOM 04_REAC 04", "Sounds/NOOM 04_REAC 05" } },
                { 5, new [] { "Sounds/NOOM 05_REAC 01", "Sounds/NOOM 05_REAC 02", "Sounds/NOOM 05_REAC 03" } },
                { 6, new [] { "Sounds/NOOM 06_REAC 01", "Sounds/NOOM 06_REAC 02", "Sounds/NOOM 06_REAC 03", "Sounds/NOOM 06_REAC 04", "Sounds/NOOM 06_REAC 05" } },
                { 7, new [] { "Sounds/NOOM 07_REAC 01", "Sounds/NOOM 07_REAC 02", "Sounds/NOOM 07_REAC 03", "Sounds/NOOM 07_REAC 04", "Sounds/NOOM 07_REAC 05", "Sounds/NOOM 07_REAC 06" } },
                { 8, new [] { "Sounds/NOOM 08_REAC 01", "Sounds/NOOM 08_REAC 02", "Sounds/NOOM 08_REAC 03", "Sounds/NOOM 08_REAC 04" } },
                { 9, new [] { "Sounds/NOOM 09_REAC 01", "Sounds/NOOM 09_REAC 02", "Sounds/NOOM 09_REAC 03", "Sounds/NOOM 09_REAC 04", "Sounds/NOOM 09_REAC 05", "Sounds/NOOM 09_REAC 06", "Sounds/NOOM 09_REAC 07", "Sounds/NOOM 09_REAC 08" } },
                { 10, new [] { "Sounds/NOOM 10_REAC 01", "Sounds/NOOM 10_REAC 02", "Sounds/NOOM 10_REAC 03", "Sounds/NOOM 10_REAC 04", "Sounds/NOOM 10_REAC 05", "Sounds/NOOM 10_REAC 06" } }
            };
        }

        public override UniTask Intro(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // The coroutine runs on this component, so the returned task completes when the last
            // column's animation ends.
            return StartFadeIn().ToUniTask(this);
        }

        public override UniTask Outro(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return StartFadeOut().ToUniTask(this);
        }

        public override void Dispose() {
        }

        private void Update() {
            // The root follows the camera 0.5 units ahead on z, so every piece's localPosition is
            // measured from the view's centre.
            root.transform.position = cam.transform.position + new Vector3(0, 0, 0.5f);
        }

        private void CreateList() {
            ClearRoot();
            numsUpValues.Clear();
            numsDownValues.Clear();
            
            // The column count covers the longer view side with a margin. With a size of 5 and an
            // aspect of 16/9, the larger term is 8.89, which rounds up to 9 and gives 9 × 2 + 2 =
            // 20 columns.
            int maxSize = Mathf.CeilToInt(Mathf.Max(cam.orthographicSize * cam.aspect, cam.orthographicSize / cam.aspect));
            maxSize = maxSize * 2 + 2;
            
            if(maxSize % 2 != 0)
                maxSize ++ ;

            int dir = (Random.Range(0.0F, 1.0F) >= 0.5F) ? 1 : -1;
            // The integer form of Random.Range excludes its upper bound, so the starting value is
            // 1 to 9.
            int firstNum = Random.Range(1, 10);
            int secondNum;
            
            for(int i = 0; i < maxSize; i ++ ) {
                // The walk bounces off 9 and 1 and moves one step each column, so every bottom
                // value stays within 1 to 9. For example, a start of 8 going up gives 9, 8, 7 and
                // so on.
                if(firstNum >= 9) {
                    dir = -1;
                }
                else if(firstNum <= 1) {
                    dir = 1;
                }
                
                secondNum = firstNum + dir;
                firstNum = secondNum;
                numsDownValues.Add(CreateNums(secondNum), secondNum);
                // The top piece gets 10 minus the bottom value, so each column's pair sums to ten.
                // Both values reach CreateNums as 1 to 9.
                numsUpValues.Add(CreateNums(10 - secondNum), 10 - secondNum);
            }
        }

        private void ClearRoot() {
            foreach(Transform child in root.transform) {
                // Destroy takes effect at the end of the frame, so the old pieces stay under root
                // until then.
                Destroy(child.gameObject);
            }
        }

        private float GetHideY(int _value, bool _down) {
            float endY = 0;

            if(_down) {
                // A piece spans 0 to value above its pivot. Hidden, a bottom piece ends just below
                // the view's lower edge, and a top piece starts at the upper edge.
                endY = -(_value + cam.orthographicSize);
            }
            else {
                endY = cam.orthographicSize;
            }

            return endY;
        }

        private float GetShowY(int _value, bool _down) {
            float endY = 0;

            if(_down) {
                // Shown, a bottom piece rises from the lower edge, and a top piece hangs down from
                // the upper edge by its value.
                endY = -(cam.orthographicSize);
            }
            else {
                endY = (cam.orthographicSize - (_value));
            }
            
            return endY;
        }

        private void ComputeStartPos() {
            numsDown = numsDownValues.Keys.ToList();
            float halfCount = numsDown.Count * 0.5f;
            for(int i = 0; i < numsDown.Count; i ++ ) {
                // Columns are one unit apart and centred on the camera. With 20 columns, x runs
                // from -10 to 9.
                float x = i - halfCount;
                float y = GetHideY(numsDownValues[numsDown[i]], true);
                Vector3 startPos = new Vector3(x, y, 0);
                numsDown[i].transform.localPosition = startPos;
            }

            numsUp = numsUpValues.Keys.ToList();
            for(int i = 0; i < numsUp.Count; i ++ ) {
                float x = i - halfCount;
                float y = GetHideY(numsUpValues[numsUp[i]], false);
                Vector3 startPos = new Vector3(x, y, 0);
                numsUp[i].transform.localPosition = startPos;
            }
        }

        private IEnumerator StartFadeIn() {
            CreateList();
            ComputeStartPos();

            int count = numsDown.Count;
            float secPerBox = 0.15f;

            // Every column except the last runs on its own coroutine. The last one is awaited
            // because it has the largest delay and the same duration, so it finishes last.
            for(int i = 0; i < count - 1; i ++ ) {
                StartCoroutine(ColumnAnimation(i, secPerBox, true));
            }
            yield return ColumnAnimation(count - 1, secPerBox, true); 
        }

        private IEnumerator StartFadeOut() {
            // numsDown and numsUp are built only in StartFadeIn, so this depends on a previous
            // Intro.
            int count = numsDown.Count;
            float secPerBox = 0.15f;

            for(int i = 0; i < count - 1; i ++ ) {
                StartCoroutine(ColumnAnimation(i, secPerBox, false));
            }
            yield return ColumnAnimation(count - 1, secPerBox, false);
        }

        private IEnumerator ColumnAnimation(int i, float time, bool isIntro) {
            int count = numsDown.Count;
            
            GameObject bottomNoom = numsDown[i];
            GameObject topNoom = numsUp[i];

            //Get Value of nums
            int valueBot = numsDownValues[bottomNoom];
            int valueTop = numsUpValues[topNoom];

            // Positions are recomputed from the camera's current size rather than read from the
            // pieces.
            Vector3 startDown = new Vector3(i - (count * 0.5f), GetHideY(valueBot, true), 0);
            Vector3 endDown = new Vector3(i - (count * 0.5f), GetShowY(valueBot, true), 0);

            Vector3 startUp = new Vector3(i - (count * 0.5f), GetHideY(valueTop, false), 0);
            Vector3 endUp = new Vector3(i - (count * 0.5f), GetShowY(valueTop, false), 0);
            
            // Each column starts a quarter of secPerBox after the previous one. With 20 columns,
            // the last starts at 0.7125 s and ends near 0.8625 s.
            yield return new WaitForSeconds(i * (time * 0.25f));

            if(isIntro) {
                StartCoroutine(NoomAnimation(bottomNoom, startDown, endDown, time, introEase));
                yield return NoomAnimation(topNoom, startUp, endUp, time, introEase);
            }
            else {
                // Outro plays the same paths in reverse, from shown to hidden, using its own
                // curve.
                StartCoroutine(NoomAnimation(bottomNoom, endDown, startDown, time, outroEase));
                yield return NoomAnimation(topNoom, endUp, startUp, time, outroEase);
            }
        }

        private IEnumerator NoomAnimation(GameObject go, Vector2 start, Vector2 end, float duration, AnimationCurve ease) {
            float elapsed = 0.0f;

            while(elapsed < duration) {
                // The time ratio is clamped to the curve's 0 to 1 range. Converting from Vector2
                // sets z to 0.
                go.transform.localPosition = Vector2.Lerp(start, end, ease.Evaluate(Mathf.Clamp01(elapsed / duration)));
                elapsed += Time.deltaTime;
                yield return null;
            }
            // The final frame can stop short of duration, so the piece is snapped to its end
            // position.
            go.transform.localPosition = end;
        }

        private GameObject CreateNums(int _value) {
            GameObject n = Instantiate(numPrefab);
            n.transform.parent = root.transform;

            var r = n.GetComponentInChildren<Renderer>();
            // numTextures is indexed by value - 1, so values 1 to 9 need at least nine textures.
            r.material.mainTexture = numTextures[_value - 1];

            // The child renderer is stretched to value units tall and shifted up by half that, so
            // a unit-tall mesh centred on its origin spans 0 to value above the piece's pivot.
            r.transform.localScale = new Vector3(1, _value, 1);
            r.transform.localPosition = new Vector3(0, _value * 0.5f, 0);

            return n;
        }

        private void PlaySound() {
            if(noomTogetherSound) {
                AudioSource.PlayClipAtPoint(noomTogetherSound, Vector3.zero, noomTogetherSoundVolume);
            } else {
                Debug.LogWarning("m_NoomTogetherSound not defined");
            }
        }

        private void PlaySound(int _value, Vector3 _position) {
            // Unknown values are logged and fall back to the clips for 1.
            if(!NoomReactionSounds.ContainsKey(_value)) {
                Debug.LogError(_value + " doesn't exist. Using 1");
                _value = 1;
            }
            var soundsList = NoomReactionSounds[_value];
            // The integer Random.Range excludes its upper bound, so any index in the array can be
            // picked.
            PlaySound(soundsList[Random.Range(0, soundsList.Length)], _position, noomReacSoundVolume);
        }

        /// <summary>
        /// GUI Sound Play
        /// </summary>
        private static void PlaySound(string SoundPath, Vector3 Position, float Volume)
        {
            // The clip is loaded on each call, and a missing clip is logged and skipped.
            AudioClip Clip = Resources.Load<AudioClip>(SoundPath);
            if (Clip == null)
            {
                Debug.LogError(SoundPath+" : does not exist");
                return;
            }
            AudioSource.PlayClipAtPoint(Clip, Position, Volume);
        }
    }
}
