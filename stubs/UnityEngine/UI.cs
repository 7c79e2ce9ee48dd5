// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): the components' state,
// button clicks and listeners. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        /// <summary>Calls the listeners in order and skips a null one.</summary>
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToList())
                if (call != null) call();
        }
    }
}

namespace UnityEngine
{
    /// <summary>A Graphic's canvas alpha, which CrossFadeAlpha fades.</summary>
    public class CanvasRenderer
    {
        readonly UI.Graphic graphic;
        internal CanvasRenderer(UI.Graphic graphic) { this.graphic = graphic; }
        public float GetAlpha() { return graphic.canvasAlpha; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        float alphaFrom = 1f, alphaTo = 1f, fadeTime;
        double fadeStart;
        bool fadeReal;

        /// <summary>Fades the canvas alpha, not the colour.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            alphaFrom = canvasAlpha;
            alphaTo = alpha;
            fadeTime = duration;
            fadeReal = ignoreTimeScale;
            fadeStart = ignoreTimeScale ? Time.realtimeAsDouble : Time.timeAsDouble;
        }

        /// <summary>
        /// Each read builds a new wrapper in this stub, whereas Unity returns the graphic's single
        /// CanvasRenderer component.
        /// </summary>
        public CanvasRenderer canvasRenderer { get { return new CanvasRenderer(this); } }

        internal float canvasAlpha
        {
            get
            {
                double passed = (fadeReal ? Time.realtimeAsDouble : Time.timeAsDouble) - fadeStart;
                return fadeTime <= 0 ? alphaTo : Mathf.Lerp(alphaFrom, alphaTo, (float)(passed / fadeTime));
            }
        }
    }

    public class Text : Graphic { public string text = ""; }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public struct ColorBlock { public Color normalColor, highlightedColor, pressedColor; }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
        /// <summary>
        /// Unity's default ColorBlock uses a 245/255 grey for highlighted and a 200/255 grey for
        /// pressed; this stub uses white and Color.grey.
        /// </summary>
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.grey };
    }

    public class Outline : Behaviour { public Color effectColor; }
}
