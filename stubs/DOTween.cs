// Stand-in for DOTween (DG.Tweening): DOMove and DOScale tweens, eased linearly, advanced every frame
// by a hidden object that is kept across scene loads, and DOKill. A tween whose target is destroyed
// is dropped.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        public TweenCallback onComplete;
        internal Transform target;
        internal Vector3 from, to;
        internal bool scale;
        internal float duration, elapsed;

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Only linear tweens, with no ease, delay or loop settings; the start value is taken when
        /// the tween is made.
        /// </summary>
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) => TweenRunner.Add(new Tween { target = target, from = target.position, to = endValue, duration = duration });
        public static Tween DOScale(this Transform target, float endValue, float duration) => TweenRunner.Add(new Tween { target = target, from = target.localScale, to = Vector3.one * endValue, duration = duration, scale = true });

        // Stops the target's tweens where they stand, with no onComplete; returns how many.
        public static int DOKill(this Component target) => TweenRunner.Kill(target.transform);
    }

    public class TweenRunner : MonoBehaviour
    {
        private static TweenRunner runner;
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static Tween Add(Tween tween)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
                tweens.Clear();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static int Kill(Transform target) => tweens.RemoveAll(t => t.target == target);

        private void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.target == null)
                {
                    tweens.Remove(t);
                    continue;
                }
                t.elapsed += Time.deltaTime;
                float k = t.elapsed >= t.duration ? 1 : t.elapsed / t.duration;
                Vector3 value = t.from + (t.to - t.from) * k;
                if (t.scale)
                {
                    t.target.localScale = value;
                }
                else
                {
                    t.target.position = value;
                }
                if (k == 1)
                {
                    tweens.Remove(t);
                    t.onComplete?.Invoke();
                }
            }
        }
    }
}
