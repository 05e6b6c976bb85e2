/*
 * Stand-ins for Unity's UI and events and for the add-ons that the scripts call: TextMeshPro's
 * text, DOTween's moves (run on the stand-in's frame clock), Unity IAP's purchase event,
 * SRDebugger's settings and start, and UnityWebRequest (a real HTTP GET). Only called members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Listeners added at run time belong to this button alone: Instantiate gives a copy its own.
        readonly ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        [SerializeField] string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        /// <summary> Puts the number in place of {0}. </summary>
        public void SetText(string sourceText, float arg0)
        {
            // Only the exact token {0} is replaced here, written with invariant-culture digits.
            // TextMeshPro also reads a form like {0:2} as the number with two decimals, but this
            // stub leaves such a token as written.
            text = sourceText.Replace("{0}", arg0.ToString(CultureInfo.InvariantCulture));
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InOutExpo,
        OutQuint,
        OutExpo,
        OutElastic
    }

    public class Tween
    {
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.Linear;
        internal bool started;
        internal bool done;

        internal virtual void Begin()
        {
        }

        internal virtual void Apply(float progress)
        {
        }

        // Moves by dt; what is left of dt when this one ends.
        internal float Advance(float dt)
        {
            if (!started)
            {
                started = true;
                Begin();
            }
            float used = Math.Min(dt, duration - elapsed);
            elapsed += used;
            Apply(duration <= 0 ? 1 : elapsed / duration);
            done = elapsed >= duration;
            return dt - used;
        }
    }

    public class Tweener : Tween
    {
        readonly Transform target;
        readonly Func<float> getter;
        readonly Action<float> setter;
        readonly float end;
        float start;

        internal Tweener(Transform target, Func<float> getter, Action<float> setter, float end, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
        }

        internal override void Begin()
        {
            start = getter();
        }

        internal override void Apply(float progress)
        {
            if (target != null)
            {
                setter(start + (end - start) * progress);
            }
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> steps = new List<Tween>();

        internal void Add(Tween t)
        {
            DOTween.active.Remove(t);
            steps.Add(t);
            duration += t.duration;
        }

        internal void Run(float dt)
        {
            foreach (Tween t in steps.Where(t => !t.done))
            {
                dt = t.Advance(dt);
                if (!t.done)
                {
                    return;
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence()
        {
            var s = new Sequence();
            active.Add(s);
            return s;
        }

        internal static T Play<T>(T t) where T : Tween
        {
            active.Add(t);
            return t;
        }

        internal static void Tick(float dt)
        {
            foreach (Tween t in active.ToList())
            {
                if (t is Sequence s)
                {
                    s.Run(dt);
                    s.elapsed += dt;
                    s.done = s.elapsed >= s.duration;
                }
                else
                {
                    t.Advance(dt);
                }
                if (t.done)
                {
                    active.Remove(t);
                }
            }
        }

        internal static void KillAll()
        {
            active.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Play(new Tweener(target, () => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Play(new Tweener(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Play(new Tweener(target, () => target.position.x, v => target.position = new Vector3(v, target.position.y, target.position.z), endValue, duration));
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary> The ease is kept; the stand-in moves every tween linearly. </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t);
            return s;
        }
    }
}

namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        /// <summary>
        /// Unity IAP's PurchaseEventArgs carries the bought Product as purchasedProduct, while this
        /// stub holds only the product id as productId.
        /// </summary>
        public PurchaseEventArgs(string productId)
        {
            this.productId = productId;
        }

        public string productId { get; private set; }
    }
}

namespace SRDebugger
{
    /// <summary> The debug console's settings: enabled, and loaded at start. </summary>
    public class Settings
    {
        static Settings instance;

        public static Settings Instance
        {
            get { return instance ?? (instance = new Settings()); }
        }

        public bool IsEnabled { get; set; } = true;
        public bool AutoLoad { get; set; } = true;

        internal static void Reset()
        {
            instance = null;
            SRDebug.Reset();
        }
    }
}

/// <summary> The debug console: Init starts it once (the stand-in shows nothing). </summary>
public static class SRDebug
{
    public static bool IsInitialized { get; private set; }

    internal static void Reset()
    {
        IsInitialized = false;
    }

    public static void Init()
    {
        if (!IsInitialized)
        {
            IsInitialized = true;
            Debug.Log("SRDebug console initialised");
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] received;

        public byte[] data
        {
            get { return received; }
        }

        public string text
        {
            get { return received == null ? null : System.Text.Encoding.UTF8.GetString(received); }
        }

        internal virtual void Complete()
        {
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary> Makes a Texture2D of the PNG's size from the downloaded bytes. </summary>
    public class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable argument is ignored in this stub. In Unity it decides whether the texture's
        /// pixels stay readable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable)
        {
        }

        public Texture2D texture { get; private set; }

        internal override void Complete()
        {
            // Unity decodes the pixels of a PNG or JPG. This stub reads only the PNG header's
            // big-endian width and height at bytes 16 and 20, so bytes 00 00 01 00 at offset 16
            // give a width of 256. A JPG, or a body under 24 bytes, leaves texture null.
            if (received != null && received.Length >= 24)
            {
                int W(int at) => (received[at] << 24) | (received[at + 1] << 16) | (received[at + 2] << 8) | received[at + 3];
                texture = new Texture2D(W(16), W(20));
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    /// <summary>
    /// A real HTTP GET. The environment setting WEB_REQUEST_HOST (host:port) sends every request to
    /// that server on this machine instead of the URL's own host, over plain HTTP.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { url = uri };
        }

        /// <summary>
        /// In Unity, Send returns at once and the request runs over later frames, with no timeout
        /// by default. This stub blocks the caller until the response arrives or the 5-second
        /// client timeout ends, then returns an operation that is already done.
        /// </summary>
        public UnityWebRequestAsyncOperation Send()
        {
            string target = url;
            string host = Environment.GetEnvironmentVariable("WEB_REQUEST_HOST");
            if (!string.IsNullOrEmpty(host))
            {
                var uri = new Uri(url);
                target = "http://" + host + uri.PathAndQuery;
            }
            try
            {
                using (HttpResponseMessage response = client.GetAsync(target).GetAwaiter().GetResult())
                {
                    responseCode = (long)response.StatusCode;
                    isHttpError = responseCode >= 400;
                    downloadHandler.received = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    downloadHandler.Complete();
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        /// <summary> Releases the downloaded data; the response is read before this. </summary>
        public void Dispose()
        {
            downloadHandler.received = null;
        }
    }
}
