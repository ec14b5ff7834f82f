// Stand-in for Unity's uGUI, EventSystems, Canvas, CanvasGroup, Animator and colliders (part of the Unity engine stand-in).
// Nothing is drawn: a click is raised the way the event system raises it, through the handlers of the clicked object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
    }

    /// <summary>What a text's last layout used; nothing is laid out here: a line is a line of the text.</summary>
    public sealed class TextGenerator
    {
        public TextGenerator(int fontSizeUsedForBestFit, string text = "")
        {
            this.fontSizeUsedForBestFit = fontSizeUsedForBestFit;
            var starts = new List<UILineInfo> { new() { startCharIdx = 0, height = fontSizeUsedForBestFit } };
            // Lines break only at '\n' and each line's height is the font size, unlike Unity,
            // which wraps the text to its rect and measures each line with the font.
            for (int i = text.IndexOf('\n'); i >= 0; i = text.IndexOf('\n', i + 1)) starts.Add(new UILineInfo { startCharIdx = i + 1, height = fontSizeUsedForBestFit });
            lines = starts;
        }

        public int fontSizeUsedForBestFit { get; }
        public IList<UILineInfo> lines { get; }
    }

    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;

        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    public struct AnimatorStateInfo
    {
        internal int nameHash;

        public float length => 0f;
        public float normalizedTime => 1f;
        /// <summary>
        /// Matches only a state name as given to Play or a transition, through its string hash,
        /// unlike Unity, which also accepts the layer-qualified path.
        /// </summary>
        public bool IsName(string name) => name.GetHashCode() == nameHash;
    }

    /// <summary>Keeps its parameters; no animation plays, so every state is over at once.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new();
        string state = "";

        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
            Transit(value ? name : "!" + name);
            PlayClipEvents();
        }
        public void SetTrigger(string name)
        {
            // The trigger stays set after its transition and only ResetTrigger clears it, unlike
            // Unity, where the transition that uses a trigger resets it.
            parameters[name] = true;
            playing.RemoveWhere(clip => clip.Split('+').Contains(name));
            Transit(name);
            PlayClipEvents();
        }
        public void ResetTrigger(string name) => parameters.Remove(name);
        public void Play(string stateName) => state = stateName;
        /// <summary>
        /// layerIndex is ignored and every layer reports the one current state, unlike Unity, which
        /// keeps a state for each layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new() { nameHash = state.GetHashCode() };
        public bool isInitialized => isActiveAndEnabled;

        /// <summary>The functions that a clip calls on the object's components (its AnimationEvents), by the parameters that
        /// start it, joined by '+' (bools on, or a trigger set); the clip is blank, so they are called in order as it starts.</summary>
        public Dictionary<string, string[]> clipEvents = new();
        readonly HashSet<string> playing = new();

        void PlayClipEvents()
        {
            foreach (KeyValuePair<string, string[]> clip in clipEvents)
            {
                if (!clip.Key.Split('+').All(GetBool)) playing.Remove(clip.Key);
                else if (playing.Add(clip.Key)) foreach (string function in clip.Value) foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) Engine.Message(behaviour, function);
            }
        }

        /// <summary>The controller's transitions: the state that a parameter goes to, a trigger set or a bool on by its name,
        /// a bool off by '!' and its name; the state's clip is blank, so it is the current state at once.</summary>
        public Dictionary<string, string> transitions = new();

        void Transit(string condition)
        {
            if (transitions.TryGetValue(condition, out string next)) state = next;
        }
    }

    /// <summary>The legacy animation component: it has no clips to play, so a clip it plays is over at once.</summary>
    public class Animation : Behaviour
    {
        [field: SerializeField] public bool playAutomatically { get; set; } = true;
        public bool isPlaying => false;

        public bool Play() => false;
        public bool Play(string animation) => false;
        public bool IsPlaying(string name) => false;
        public void Stop() { }
        public void Stop(string name) { }
    }

    /// <summary>The on-screen keyboard of a phone; a standalone player shows none.</summary>
    public class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled, LostFocus }

        public static bool visible => false;

        public Status status { get; set; }
        public bool active { get; set; }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        [field: SerializeField] public bool isTrigger { get; set; }

        /// <summary>The world-space box around the collider: its local box's corners through the transform.</summary>
        public virtual Bounds bounds => WorldBounds(Vector3.zero, Vector3.one);

        protected Bounds WorldBounds(Vector3 center, Vector3 size)
        {
            var world = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int corner = 0; corner < 8; corner++)
            {
                var offset = new Vector3((corner & 1) == 0 ? -0.5f : 0.5f, (corner & 2) == 0 ? -0.5f : 0.5f, (corner & 4) == 0 ? -0.5f : 0.5f);
                world.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size, offset)));
            }
            return world;
        }
    }

    public class Collider2D : Behaviour { }

    public class Joint2D : Behaviour { }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Computed whether or not the collider is enabled, unlike Unity, which gives an empty box
        /// for a disabled collider or an inactive object.
        /// </summary>
        public override Bounds bounds => WorldBounds(center, size);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) => currentInputModule = eventSystem;

        /// <summary>
        /// Holds the event system itself, unlike Unity, where currentInputModule is the system's
        /// BaseInputModule.
        /// </summary>
        internal EventSystem currentInputModule;
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public int clickCount { get; set; } = 1;
        public GameObject pointerPress { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            bool handled = false;
            if (target == null || !target.activeInHierarchy) return false;
            foreach (T handler in target.GetComponents<T>())
            {
                if (handler is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                // As Unity's: a handler's exception is logged, and the event goes on.
                try { functor(handler, eventData); }
                catch (System.Exception e) { Debug.LogException(e); }
                handled = true;
            }
            return handled;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect,
        Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel,
    }

    /// <summary>Calls the callbacks of its entries for the pointer events its object receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new();
        }

        [SerializeField] List<Entry> m_Delegates = new();

        public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }

        /// <summary>
        /// Only PointerDown, PointerUp and PointerClick arrive here, unlike Unity's EventTrigger,
        /// which answers every EventTriggerType, so entries for the other types never run.
        /// </summary>
        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in m_Delegates.ToArray())
            {
                if (entry.eventID == id) entry.callback?.Invoke(eventData);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        public virtual bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.gameObject.GetComponents<CanvasGroup>()) if (group.enabled && !group.interactable) return false;
            }
            return m_Interactable;
        }

        public virtual void Select()
        {
            if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // There is no mouse-button check and any click counts, unlike Unity, which presses a
            // button only for the left button.
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new();

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        /// <summary>Its group keeps one toggle on: turning this one on turns the others off.</summary>
        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                // Only this setter registers a toggle, even while it is inactive, so one whose
                // group comes from serialized data never joins the group's list, unlike Unity,
                // which registers it when it is enabled.
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group == null) return;
                m_Group.RegisterToggle(this);
                if (m_IsOn) m_Group.NotifyToggleOn(this);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            // The last toggle on in a group that may not be switched off stays on.
            if (!value && m_Group != null && !m_Group.allowSwitchOff && !m_Group.ActiveToggles().Any(t => t != this)) return;
            m_IsOn = value;
            if (value && m_Group != null) m_Group.NotifyToggleOn(this, sendCallback);
            if (sendCallback) onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As in Button, there is no left-button check here, unlike Unity.
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> toggles = new();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle)) toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        /// <summary>
        /// A toggle that is not in the list is not refused, unlike Unity, which throws
        /// ArgumentException.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in toggles.Where(t => t != toggle && t.isOn).ToList())
            {
                if (sendCallback) other.isOn = false;
                else other.SetIsOnWithoutNotify(false);
            }
        }

        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
    }

    /// <summary>Keeps its padding and spacing; nothing is laid out, since nothing is drawn.</summary>
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new();

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    /// <summary>Keeps its sizes for the layout groups; nothing is laid out.</summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinHeight = -1;

        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
    }

    /// <summary>Keeps its mode and ratio; nothing is laid out.</summary>
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        [SerializeField] AspectMode m_AspectMode;
        [SerializeField] float m_AspectRatio = 1;

        public AspectMode aspectMode { get => m_AspectMode; set => m_AspectMode = value; }
        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new(100, 100);
        [SerializeField] protected Vector2 m_Spacing;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty, since nothing is laid out, unlike Unity, which recalculates the layout under the
        /// given RectTransform.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] int m_ResizeTextMaxSize = 40;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        [field: SerializeField] public Font font { get; set; }
        public int resizeTextMaxSize { get => m_ResizeTextMaxSize; set => m_ResizeTextMaxSize = value; }

        /// <summary>Nothing is laid out: the best fit is the font size, up to the maximum.</summary>
        public TextGenerator cachedTextGenerator => new TextGenerator(Math.Min(m_FontSize, m_ResizeTextMaxSize), m_Text);

        /// <summary>No font is measured: a glyph is taken as half the font size wide, the width the longest line's.</summary>
        public float preferredWidth => m_Text.Split('\n').Max(line => line.Length) * m_FontSize * 0.5f;
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// <summary>
        /// Changing a bound leaves value as it is, unlike Unity, which clamps the value again and
        /// notifies when minValue or maxValue changes.
        /// </summary>
        public float minValue { get => m_MinValue; set => m_MinValue = value; }
        public float maxValue { get => m_MaxValue; set => m_MaxValue = value; }

        public float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (clamped == m_Value) return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] ScrollEvent m_OnValueChanged = new();

        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        [SerializeField] int m_NumberOfSteps;

        public int numberOfSteps { get => m_NumberOfSteps; set => m_NumberOfSteps = value; }

        public float value
        {
            get => m_Value;
            set
            {
                // numberOfSteps is not applied and the value is not snapped, unlike Unity, which
                // rounds it to the nearest step when there is more than one step.
                float clamped = Mathf.Clamp01(value);
                if (clamped == m_Value) return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] Vector2 m_NormalizedPosition;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new();

        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Vertical = true;

        public bool vertical { get => m_Vertical; set => m_Vertical = value; }

        public RectTransform content { get => m_Content; set => m_Content = value; }

        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                // No content moves and the event is raised at once, unlike Unity, which moves the
                // content and raises onValueChanged in its next LateUpdate.
                if (value == m_NormalizedPosition) return;
                m_NormalizedPosition = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new();
        [SerializeField] OnChangeEvent m_OnValueChanged = new();

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public bool isFocused { get; private set; }
        /// <summary>A standalone player has no on-screen keyboard.</summary>
        public TouchScreenKeyboard touchScreenKeyboard => null;

        public void ActivateInputField() => isFocused = true;

        public void DeactivateInputField() => isFocused = false;
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (value == m_Text) return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text = "";

            public OptionData() { }

            public OptionData(string text) => m_Text = text;

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new();

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        public void AddOptions(List<string> options) => m_Options.AddRange(options.Select(o => new OptionData(o)));

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        /// <summary>Nothing is drawn: the caption shows the selected option by itself.</summary>
        public void RefreshShownValue() { }

        void Set(int input, bool sendCallback)
        {
            input = Mathf.Clamp(input, 0, Math.Max(0, m_Options.Count - 1));
            if (input == m_Value) return;
            m_Value = input;
            if (sendCallback) m_OnValueChanged.Invoke(input);
        }

        GameObject m_Dropdown;

        /// <summary>A click opens the list of the options, named as Unity names them ("Dropdown List", a toggle
        /// "Item i: text" each); a click on one selects it and closes the list.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) Show();
        }

        public void Show()
        {
            // There is no active or interactable check here, unlike Unity's Show; only
            // OnPointerClick makes that check.
            if (m_Dropdown != null) return;
            m_Dropdown = new GameObject("Dropdown List");
            m_Dropdown.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var item = new GameObject($"Item {i}: {m_Options[i].text}");
                item.transform.SetParent(m_Dropdown.transform, false);
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == m_Value;
                toggle.onValueChanged.AddListener(_ =>
                {
                    value = index;
                    Hide();
                });
            }
        }

        public void Hide()
        {
            // The list goes at once and the dropdown is not selected again, unlike Unity, which
            // fades the list out before destroying it and then selects the dropdown.
            if (m_Dropdown != null) Destroy(m_Dropdown);
            m_Dropdown = null;
        }
    }
}
