// Stand-in for DOTween (DG.Tweening): each tween moves its value linearly over its duration in game time,
// from the value it finds on its first update; a tween ends with its target.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        class Tween
        {
            public UnityEngine.Object target;
            public float duration, elapsed;
            public Func<Action<float>> startup;
            public Action<float> apply;
        }

        static readonly List<Tween> tweens = new List<Tween>();

        public static int TotalPlayingTweens() => tweens.Count;

        internal static void add(UnityEngine.Object target, float duration, Func<Action<float>> startup) =>
            tweens.Add(new Tween { target = target, duration = duration, startup = startup });

        internal static void clear() => tweens.Clear();

        internal static void update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.target)
                {
                    tweens.Remove(t);
                    continue;
                }
                t.apply ??= t.startup();
                t.elapsed += dt;
                float k = t.duration <= 0 ? 1f : Math.Min(1f, t.elapsed / t.duration);
                t.apply(k);
                if (k >= 1f)
                    tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Action<float> lerp(Vector3 from, Vector3 to, Action<Vector3> set) => k => set(from + (to - from) * k);

        /// <summary>
        /// These shortcuts return nothing and move linearly, whereas DOTween's return the tween and
        /// ease with OutQuad by default.
        /// </summary>
        public static void DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.add(t, duration, () => lerp(t.localScale, endValue, v => t.localScale = v));
        public static void DOSizeDelta(this RectTransform t, Vector2 endValue, float duration) =>
            DOTween.add(t, duration, () => lerp(t.sizeDelta, endValue, v => t.sizeDelta = v));
        public static void DORotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.add(t, duration, () => lerp(t.eulerAngles, endValue, v => t.eulerAngles = v));
        /// <summary>
        /// snapping is ignored here; in DOTween, true rounds the moved values to whole numbers.
        /// </summary>
        public static void DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.add(t, duration, () => lerp(t.localPosition, endValue, v => t.localPosition = v));
        public static void DOMove(this Transform t, Vector3 endValue, float duration) =>
            DOTween.add(t, duration, () => lerp(t.position, endValue, v => t.position = v));
        public static void DOColor(this Image image, Color endValue, float duration) =>
            DOTween.add(image, duration, () => { Color from = image.color; return k => image.color = Color.Lerp(from, endValue, k); });
        public static void DOPreferredSize(this LayoutElement element, Vector2 endValue, float duration) =>
            DOTween.add(element, duration, () => lerp(new Vector2(element.preferredWidth, element.preferredHeight), endValue, v =>
            {
                element.preferredWidth = v.x;
                element.preferredHeight = v.y;
            }));
    }
}
