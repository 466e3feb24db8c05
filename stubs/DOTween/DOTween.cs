// Stand-in for DOTween (Demigiant's tweening library), written for this project: the tween list, its
// "[DOTween]" updater object and the extension methods (which ignore a null or killed tween).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent updater;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static TweenerCore<T> To<T>(UnityEngine.Object target, Func<T> getter, Action<T> setter,
            T endValue, float duration, Func<T, T, float, T> lerp)
        {
            return Add(new TweenerCore<T>(target, getter, setter, endValue, duration, lerp));
        }

        private static T Add<T>(T tween) where T : Tween
        {
            if (updater == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Tick(float deltaTime)
        {
            // Over a copy, since callbacks may add or kill tweens.
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && !t.nested && t.TargetGone())
                {
                    t.active = false;
                }
                else if (t.active && !t.nested && t.playing)
                {
                    t.Advance(deltaTime);
                }
            }
            tweens.RemoveAll(t => !t.active || t.nested);
        }
    }

    public static class DOTweenExtensions
    {
        /// <summary>
        /// DOScale here returns a one-parameter TweenerCore&lt;Vector3&gt;, while DOTween's DOScale
        /// returns TweenerCore&lt;Vector3, Vector3, VectorOptions&gt;.
        /// </summary>
        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration,
                Vector3.LerpUnclamped);
        }

        /// <summary>
        /// This stub tweens localEulerAngles, turning each angle on its own; DOTween's
        /// DOLocalRotate tweens localRotation and returns TweenerCore&lt;Quaternion, Vector3,
        /// QuaternionOptions&gt;.
        /// </summary>
        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            var options = new RotateOptions { rotateMode = mode };
            return DOTween.To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue,
                duration, options.Lerp);
        }

        public static TweenerCore<Color> DOColor(this Image target, Color endValue, float duration)
        {
            return DOTween.To(target, () => target.color, c => target.color = c, endValue, duration,
                Color.LerpUnclamped);
        }

        private static T Set<T>(T t, Action<T> change) where T : Tween
        {
            if (t != null && t.active)
            {
                change(t);
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return Set(t, x => x.ease = ease);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            return Set(t, x => x.delay = delay);
        }

        // loops -1 plays forever; Yoyo plays every other round backwards.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            return Set(t, x => (x.loops, x.loopType) = (loops == 0 ? 1 : loops, loopType));
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            return Set(t, x => x.autoKill = autoKillOnCompletion);
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            return Set(t, x => x.onComplete = action);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            return Set(t, x => x.playing = false);
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        // With complete, jumps to the end and calls OnComplete first.
        public static void Kill(this Tween t, bool complete = false)
        {
            Set(t, x => x.Kill(complete));
        }

        // Rewinds to the start and plays again, delay included.
        public static void Restart(this Tween t)
        {
            Set(t, x =>
            {
                if (x.started && !x.TargetGone())
                {
                    x.Render(0f);
                }
                (x.elapsed, x.playing) = (0f, true);
            });
        }
    }
}
