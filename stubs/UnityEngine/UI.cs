// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: widgets keep their state and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
    public partial class BaseEventData
    {
        /// <summary>
        /// The constructor ignores its event system argument, and Use below does nothing, so the
        /// event never counts as used; in Unity, Use marks the event as used.
        /// </summary>
        public BaseEventData(EventSystem es) { }
        public GameObject selectedObject;
        public void Use() { }
    }
    public enum InputButton { Left, Right, Middle }
    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem es) : base(es) { }
        public Vector2 position, delta, pressPosition;
        public int pointerId, clickCount = 1;
        public GameObject pointerPress, pointerEnter, pointerDrag, rawPointerPress;
        public InputButton button;
        public bool dragging;
        public RaycastResult pointerCurrentRaycast, pointerPressRaycast;
        public bool eligibleForClick = true;
    }
    public partial struct RaycastResult { public GameObject gameObject; public Vector3 worldPosition; }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData e); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData e); }
    public partial class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current
        {
            // When no event system exists, this getter creates one on a new GameObject that
            // survives scene loads; in Unity, current stays null until an EventSystem exists.
            get { if (_current == null) { GameObject g = new GameObject("EventSystem"); DontDestroyOnLoad(g); _current = g.AddComponent<EventSystem>(); } return _current; }
            set { _current = value; }
        }
        public GameObject currentSelectedGameObject;
        /// <summary>
        /// This only reports the static pointerOverUI flag and ignores the pointer id; Unity
        /// raycasts the pointer against the interface.
        /// </summary>
        public bool IsPointerOverGameObject() { return pointerOverUI; }
        public bool IsPointerOverGameObject(int id) { return pointerOverUI; }
        /// <summary>Set by the Player while a tap lands on the interface rather than the map.</summary>
        public static bool pointerOverUI;
        public void SetSelectedGameObject(GameObject g) { currentSelectedGameObject = g; }
        /// <summary>
        /// This leaves results unchanged; Unity fills the list with every raycast hit under the
        /// pointer.
        /// </summary>
        public void RaycastAll(PointerEventData e, List<RaycastResult> results) { }
    }
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, BeginDrag, EndDrag, Submit }
    public partial class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
        /// <summary>
        /// This stub routes only click, down and up; in Unity, EventTrigger handles every
        /// EventTriggerType. Entries added or removed by a callback do not change the current pass,
        /// because the loop walks a copy of the list.
        /// </summary>
        void Fire(EventTriggerType t, BaseEventData e) { foreach (Entry en in triggers.ToList()) if (en.eventID == t) en.callback.Invoke(e); }
        public virtual void OnPointerClick(PointerEventData e) { Fire(EventTriggerType.PointerClick, e); }
        public virtual void OnPointerDown(PointerEventData e) { Fire(EventTriggerType.PointerDown, e); }
        public virtual void OnPointerUp(PointerEventData e) { Fire(EventTriggerType.PointerUp, e); }
    }
    public static partial class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static bool Execute<T>(GameObject target, BaseEventData e, EventFunction<T> f) where T : IEventSystemHandler
        {
            bool any = false;
            // This calls every component of type T, even disabled ones; Unity sends the event only
            // to components that are active and enabled.
            foreach (T h in target.GetComponents<T>()) { f(h, e); any = true; }
            return any;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    [RequireComponent(typeof(CanvasRenderer))]
    public partial class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        /// <summary>
        /// The alpha is set at once and the duration is ignored; Unity fades the alpha over the
        /// duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
        /// <summary>
        /// This writes color immediately and ignores the duration; in Unity, CrossFadeColor tweens
        /// the CanvasRenderer's color and leaves Graphic.color unchanged.
        /// </summary>
        public void CrossFadeColor(Color c, float duration, bool ignoreTimeScale, bool useAlpha) { color = c; }
    }
    public partial class MaskableGraphic : Graphic { public bool maskable = true; }
    public partial class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get { return _text; } set { _text = value ?? ""; } }
        public Font font;
        public int fontSize = 14, resizeTextMaxSize = 40, resizeTextMinSize = 10;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool supportRichText = true, resizeTextForBestFit;
        public float lineSpacing = 1f;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        /// <summary>
        /// Both sizes are rough estimates from character and line counts rather than font metrics.
        /// For example, 10 characters at fontSize 14 give a width of 84, and two lines give a
        /// height of 33.6.
        /// </summary>
        public float preferredWidth { get { return _text.Length * fontSize * 0.6f; } }
        public float preferredHeight { get { return fontSize * 1.2f * (1 + _text.Count(c => c == '\n')); } }
    }
    public partial class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public Sprite sprite, overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public int fillOrigin;
        public bool preserveAspect, fillClockwise = true;
        /// <summary>
        /// This uses the size of the whole texture; Unity sizes the image from the sprite's own
        /// rect.
        /// </summary>
        public override void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height); }
    }
    public partial class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public override void SetNativeSize() { if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }

    public partial class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        bool _interactable = true;
        public bool interactable { get { return _interactable; } set { _interactable = value; } }
        public Graphic targetGraphic;
        public Transition transition = Transition.ColorTint;
        public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
        public bool IsInteractable()
        {
            if (!_interactable) return false;
            foreach (CanvasGroup g in GetComponentsInParent<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) break; }
            return true;
        }
        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
    }
    public partial class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// The pointer button is not checked, so any button clicks; Unity's Button and Toggle react
        /// only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }
    public partial class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;
        ToggleGroup _group;
        bool _isOn;
        public ToggleGroup group
        {
            get { return _group; }
            set { if (_group != null) _group.toggles.Remove(this); _group = value; if (value != null) { value.toggles.Add(this); if (_isOn) value.NotifyToggleOn(this); } }
        }
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                if (!value && _group != null && !_group.allowSwitchOff && _group.toggles.Count(t => t.isOn) <= 1 && _group.toggles.Contains(this)) return;
                _isOn = value;
                if (value && _group != null) _group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }
        public virtual void OnPointerClick(PointerEventData e) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }
    public partial class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;
        internal void NotifyToggleOn(Toggle on) { foreach (Toggle t in toggles.ToList()) if (t != on && t.isOn) { bool a = allowSwitchOff; allowSwitchOff = true; t.isOn = false; allowSwitchOff = a; } }
        public void SetAllTogglesOff() { bool a = allowSwitchOff; allowSwitchOff = true; foreach (Toggle t in toggles.ToList()) t.isOn = false; allowSwitchOff = a; }
        public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn); }
        public void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
    }
    public partial class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public InputType inputType;
        public CharacterValidation characterValidation;
        public LineType lineType;
        public bool readOnly, isFocused;
        string _text = "";
        public string text
        {
            get { return _text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == _text) return;
                _text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }
        /// <summary>What a user does: focus, type the text, leave the field.</summary>
        public void Type(string value) { isFocused = true; text = value; isFocused = false; onEndEdit.Invoke(text); }
    }
    public partial class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        public float size = 0.2f;
        float _value;
        /// <summary>
        /// numberOfSteps is ignored, so the value is only clamped to 0..1; Unity snaps it to the
        /// steps.
        /// </summary>
        public float value { get { return _value; } set { float v = Mathf.Clamp01(value); if (v == _value) return; _value = v; onValueChanged.Invoke(v); } }
        public int numberOfSteps;
    }
    public partial class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        public RectTransform fillRect, handleRect;
        float _value;
        public float value
        {
            get { return _value; }
            set { float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue); if (v == _value) return; _value = v; onValueChanged.Invoke(v); }
        }
        public float normalizedValue { get { return maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); } set { this.value = minValue + (maxValue - minValue) * value; } }
    }
    public partial class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public MovementType movementType;
        public float elasticity = 0.1f, decelerationRate = 0.135f, scrollSensitivity = 1f;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public Vector2 velocity;
        Vector2 _pos = new Vector2(0, 1);
        /// <summary>
        /// The position is stored without clamping and the content is not moved; in Unity, this
        /// setter moves the content.
        /// </summary>
        public Vector2 normalizedPosition { get { return _pos; } set { _pos = value; onValueChanged.Invoke(value); } }
        public float horizontalNormalizedPosition { get { return _pos.x; } set { normalizedPosition = new Vector2(value, _pos.y); } }
        public float verticalNormalizedPosition { get { return _pos.y; } set { normalizedPosition = new Vector2(_pos.x, value); } }
        public void StopMovement() { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData e) { }
        public virtual void OnDrag(PointerEventData e) { }
        public virtual void OnEndDrag(PointerEventData e) { }
    }
    public partial class Dropdown : Selectable
    {
        public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string t) { text = t; } public OptionData(Sprite s) { image = s; } public OptionData(string t, Sprite s) { text = t; image = s; } }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        public Text captionText, itemText;
        int _value;
        /// <summary>
        /// The index is not clamped to the options; Unity keeps it between 0 and the last option.
        /// </summary>
        public int value { get { return _value; } set { if (_value == value) return; _value = value; RefreshShownValue(); onValueChanged.Invoke(value); } }
        public void AddOptions(List<string> o) { options.AddRange(o.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<OptionData> o) { options.AddRange(o); RefreshShownValue(); }
        public void AddOptions(List<Sprite> o) { options.AddRange(o.Select(s => new OptionData(s))); }
        public void ClearOptions() { options.Clear(); _value = 0; }
        public void RefreshShownValue() { if (captionText != null && _value >= 0 && _value < options.Count) captionText.text = options[_value].text; }
    }
    public partial class LayoutElement : UIBehaviour
    {
        public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
        public bool ignoreLayout;
    }
    public partial class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment;
    }
    public partial class RectOffset { public int left, right, top, bottom; public RectOffset() { } public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; } }
    public partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true, childControlWidth, childControlHeight;
    }
    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public partial class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }
    public partial class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }
    public partial class Shadow : UIBehaviour { public Color effectColor = Color.black; public Vector2 effectDistance = new Vector2(1, -1); public bool useGraphicAlpha = true; }
    public partial class Outline : Shadow { }
    public partial class Mask : UIBehaviour { public bool showMaskGraphic = true; }
    public partial class RectMask2D : UIBehaviour { }
    public partial class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode;
        public ScreenMatchMode screenMatchMode;
        public Vector2 referenceResolution = new Vector2(1280, 720);
        public float matchWidthOrHeight, scaleFactor = 1f, referencePixelsPerUnit = 100f;
    }
    public partial class GraphicRaycaster : UIBehaviour { }
    public static partial class LayoutRebuilder
    {
        /// <summary>
        /// Both calls do nothing, because no layout is computed in this stub.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform r) { }
        public static void MarkLayoutForRebuild(RectTransform r) { }
    }
}
