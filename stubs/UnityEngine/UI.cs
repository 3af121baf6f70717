// Stand-in for Unity's UI: events with scene calls kept apart from runtime listeners, graphics,
// texts, images, buttons, input fields, canvas groups, the one-row grid layout and drag triggers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>The scene's own calls, as the inspector's persistent calls are.</summary>
    public abstract class UnityEventBase
    {
        class Call
        {
            public Object target;
            public MethodInfo method;
            public object[] args;
        }

        List<Call> calls = new List<Call>();

        /// <summary>A scene call: a public method of target, with fixed arguments, or with the event's value when it takes one more.</summary>
        public void AddCall(Object target, string method, params object[] args)
        {
            var m = target.GetType().GetMethods().First(x => x.Name == method &&
                (x.GetParameters().Length == args.Length || x.GetParameters().Length == args.Length + 1));
            calls.Add(new Call { target = target, method = m, args = args });
        }

        internal UnityEventBase CopyFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.calls = calls.Select(c => new Call
            {
                target = map.TryGetValue(c.target, out var t) ? t : c.target, method = c.method, args = c.args
            }).ToList();
            return copy;
        }

        protected void InvokeCalls(object value)
        {
            foreach (var c in calls.ToList())
                c.method.Invoke(c.target, c.method.GetParameters().Length == c.args.Length ? c.args : c.args.Append(value).ToArray());
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            InvokeCalls(null);
            foreach (var l in listeners.ToList()) l();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 arg)
        {
            InvokeCalls(arg);
            foreach (var l in listeners.ToList()) l(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Begin-drag and end-drag calls, as scene calls.</summary>
    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// Unity's EventTrigger keeps a list of entries keyed by event type; this stub has only
        /// these two fixed events.
        /// </summary>
        public Events.UnityEvent beginDrag = new Events.UnityEvent();
        public Events.UnityEvent endDrag = new Events.UnityEvent();
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class CanvasRenderer
    {
        float alpha = 1f;
        public void SetAlpha(float value) => alpha = value;
        public float GetAlpha() => alpha;
    }

    public class Graphic : MonoBehaviour, IAnimated
    {
        public Color color = new Color(1, 1, 1);
        public CanvasRenderer canvasRenderer { get; } = new CanvasRenderer();
        float fadeTarget, fadeSpeed;

        /// <summary>
        /// The ignoreTimeScale argument is ignored here, so the fade moves by whatever time step
        /// Advance is given, whereas Unity, with it set, fades on unscaled time.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeTarget = alpha;
            fadeSpeed = duration <= 0 ? float.MaxValue : Math.Abs(alpha - canvasRenderer.GetAlpha()) / duration;
        }

        void IAnimated.Advance(float dt)
        {
            if (fadeSpeed > 0) canvasRenderer.SetAlpha(Mathf.MoveTowards(canvasRenderer.GetAlpha(), fadeTarget, fadeSpeed * dt));
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        /// <summary>Rich-text tags are kept as written.</summary>
        public string text { get => m_Text; set => m_Text = value; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image => GetComponent<Image>();
        protected virtual void Start() { }

        /// <summary>Whether a finger can use it: interactable, and no canvas group above it blocks it.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public ContentType contentType;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();

        public string text { get => m_Text; set => m_Text = value; }

        /// <summary>What a player types: an integer field keeps only the digits, with a leading minus.</summary>
        public void Type(string typed)
        {
            if (contentType == ContentType.IntegerNumber)
                typed = (typed.StartsWith("-") ? "-" : "") + Regex.Replace(typed, "[^0-9]", "");
            m_Text = typed;
            onValueChanged.Invoke(typed);
            // onEndEdit fires on every Type call here, straight after onValueChanged; in Unity it
            // fires only when editing ends, as on submit or loss of focus.
            onEndEdit.Invoke(m_Text);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public bool interactable = true;
    }

    public class ContentSizeFitter : Behaviour { }

    /// <summary>While enabled it lays its active children out in one row, left to right, from its own position.</summary>
    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);

        internal void Layout()
        {
            var i = 0;
            foreach (var child in transform.children)
                if (child.gameObject.activeSelf && !Engine.toDestroy.Contains(child.gameObject))
                    child.localPosition = new Vector3(cellSize.x * i++, 0);
        }
    }
}
