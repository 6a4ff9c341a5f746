// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, TMPro): the canvas and its scaler,
// images, texts and buttons keep their state; nothing is drawn. Host.Click presses a button by name.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Scales its canvas (the object's scale) from the reference resolution, matching width (0)
    /// or height (1) or a blend of both.</summary>
    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new(720, 1280);
        private float match;

        public float matchWidthOrHeight
        {
            get => match;
            set
            {
                match = value;
                var logWidth = Math.Log2(Screen.width / referenceResolution.x);
                var logHeight = Math.Log2(Screen.height / referenceResolution.y);
                transform.localScale = Vector3.one * (float)Math.Pow(2, logWidth + (logHeight - logWidth) * match);
            }
        }
    }

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
