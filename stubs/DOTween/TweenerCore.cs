// Stand-in for DOTween (Demigiant's tweening library), written for this project: the tweener
// that moves one value of type T from a start value to an end value.
using System;

namespace DG.Tweening.Core
{
    public sealed class TweenerCore<T> : Tweener
    {
        public T startValue;
        public T endValue;
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private bool hasStartValue;

        internal TweenerCore(UnityEngine.Object target, Func<T> getter, Action<T> setter, T endValue,
            float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        // Starts from newStartValue instead of the target's value; a positive newDuration
        // replaces the duration.
        public TweenerCore<T> ChangeStartValue(T newStartValue, float newDuration = -1)
        {
            if (!active)
            {
                return this;
            }
            startValue = newStartValue;
            hasStartValue = true;
            if (newDuration > 0f)
            {
                duration = newDuration;
            }
            return this;
        }

        internal override void OnStart()
        {
            if (!hasStartValue)
            {
                startValue = getter();
            }
        }

        internal override void Apply(float time)
        {
            setter(lerp(startValue, endValue, Ease01(time)));
        }
    }

    // Lives on the "[DOTween]" object and moves every playing tween once a frame.
    public sealed class DOTweenComponent : UnityEngine.MonoBehaviour
    {
        private void Update()
        {
            DOTween.Tick(UnityEngine.Time.deltaTime);
        }
    }
}
