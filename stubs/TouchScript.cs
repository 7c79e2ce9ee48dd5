// Stand-in for the TouchScript gesture plug-in: the touch layers' switches and the gestures' events.
// No touches are read here: the host raises a gesture's event with its Tap, Press, Move or Flick call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript
{
    public class TouchManager
    {
        public static TouchManager Instance { get; } = new TouchManager();
        internal readonly List<Layers.TouchLayer> layers = new List<Layers.TouchLayer>();
        public IList<Layers.TouchLayer> Layers { get { return layers; } }
    }
}

namespace TouchScript.Layers
{
    public class TouchLayer : MonoBehaviour
    {
        void Awake() { TouchManager.Instance.layers.Add(this); }
    }

    public class FullscreenLayer : TouchLayer { }
}

namespace TouchScript.Gestures
{
    public class Gesture : MonoBehaviour { }

    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;
        public void Tap() { Tapped?.Invoke(this, EventArgs.Empty); }
    }

    public class LongPressGesture : Gesture
    {
        public event EventHandler<EventArgs> LongPressed;
        public void Press() { LongPressed?.Invoke(this, EventArgs.Empty); }
    }

    public class TransformGesture : Gesture
    {
        public event EventHandler<EventArgs> Transformed;
        public void Move() { Transformed?.Invoke(this, EventArgs.Empty); }
    }

    public class FlickGesture : Gesture
    {
        public event EventHandler<EventArgs> Flicked;
        public Vector2 ScreenPosition { get; private set; }
        public Vector2 PreviousScreenPosition { get; private set; }

        /// <summary>
        /// Sets both positions, then raises Flicked in the same call, whereas TouchScript's
        /// FlickGesture takes its positions from the touches it tracks while it recognizes a flick.
        /// </summary>
        public void Flick(Vector2 from, Vector2 to)
        {
            PreviousScreenPosition = from;
            ScreenPosition = to;
            Flicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
