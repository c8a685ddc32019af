// Stand-in for Unity's UI (UnityEngine.UI): Image, Text, Button, LayoutElement and HorizontalLayoutGroup,
// holding the values that the game sets; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f);
        public Sprite sprite;
        // The canvas renderer's alpha, which CrossFadeAlpha sets at once.
        public float alpha { get; private set; } = 1f;
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => this.alpha = alpha;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(0f, 0f, 0f);
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            internal void Invoke() => listeners.ForEach(call => call());
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
                onClick.Invoke();
        }
    }

    public class LayoutElement : Behaviour
    {
        public float preferredWidth, preferredHeight, flexibleWidth, flexibleHeight;
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        // Lays the children with an enabled LayoutElement left to right, centred on this object.
        internal void lay_out()
        {
            List<Transform> items = transform.children.Where(c => c.gameObject.activeSelf && c.GetComponent<LayoutElement>() && c.GetComponent<LayoutElement>().enabled).ToList();
            float x = -items.Sum(c => c.GetComponent<LayoutElement>().preferredWidth) / 2;
            foreach (Transform item in items)
            {
                float width = item.GetComponent<LayoutElement>().preferredWidth;
                item.localPosition = new Vector3(x + width / 2, 0f, 0f);
                x += width;
            }
        }
    }
}
