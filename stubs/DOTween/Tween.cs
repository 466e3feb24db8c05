// Stand-in for DOTween (Demigiant's tweening library), written for this project: tweens and sequences.
using System.Collections.Generic;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutQuad, InOutBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool active = true, playing = true, autoKill = true, nested, started, completeFired;

        // One play without the delay; an endless loop counts as one round.
        internal float Length => loops < 0 ? duration : duration * loops;

        internal virtual void OnStart()
        {
        }

        // Shows the tween 'time' seconds (0..duration) into a round.
        internal abstract void Apply(float time);

        internal abstract bool TargetGone();

        internal float Ease01(float time)
        {
            return EaseManager.Evaluate(ease, time, duration);
        }

        // Shows the tween t seconds into its play, loops included, delay excluded.
        internal void Render(float t)
        {
            if (!started)
            {
                started = true;
                OnStart();
            }
            int round = duration > 0f ? (int)(t / duration) : 0;
            float local = System.Math.Clamp(t - round * duration, 0f, duration);
            if (round > 0 && local <= 0f)
            {
                // A round's exact end shows that round finished rather than the next begun.
                round--;
                local = duration;
            }
            Apply(loopType == LoopType.Yoyo && round % 2 == 1 ? duration - local : local);
        }

        // Advances a top-level tween; at its end calls OnComplete, then kills it if auto-kill is on.
        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            float t = elapsed - delay;
            bool done = loops >= 0 && t >= Length;
            Render(done ? Length : t);
            if (done)
            {
                playing = false;
                onComplete?.Invoke();
                if (autoKill && !playing)
                {
                    active = false;
                }
            }
        }

        internal virtual void Kill(bool complete)
        {
            if (complete && !TargetGone())
            {
                Render(Length);
                active = false;
                onComplete?.Invoke();
            }
            active = false;
        }
    }

    public abstract class Tweener : Tween
    {
        internal UnityEngine.Object target;

        internal override bool TargetGone()
        {
            return !ReferenceEquals(target, null) && target == null;
        }
    }

    // Plays its tweens on one timeline; they no longer play by themselves.
    public sealed class Sequence : Tween
    {
        private readonly List<(Tween tween, float start)> items = new List<(Tween, float)>();
        private float lastStart;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        // Adds t after the sequence's current end.
        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        // Adds t at the start of the last tween added.
        public Sequence Join(Tween t)
        {
            return Insert(lastStart, t);
        }

        private Sequence Insert(float start, Tween t)
        {
            if (active && t != null && t.active && !t.nested)
            {
                t.nested = true;
                items.Add((t, start));
                lastStart = start;
                duration = System.Math.Max(duration, start + t.delay + t.Length);
            }
            return this;
        }

        internal override void Apply(float time)
        {
            float now = Ease01(time) * duration;
            // Tweens not reached go back to their start, latest first so the earliest wins;
            // then the others move in order, so a later one wins over an earlier one.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Tween t = items[i].tween;
                if (t.started && now < items[i].start + t.delay)
                {
                    t.Render(0f);
                    t.completeFired = false;
                }
            }
            foreach (var (t, start) in items)
            {
                float at = now - start - t.delay;
                if (at < 0f || !t.active)
                {
                    continue;
                }
                bool done = at >= t.Length;
                t.Render(done ? t.Length : at);
                if (!done)
                {
                    t.completeFired = false;
                }
                else if (!t.completeFired)
                {
                    t.completeFired = true;
                    t.onComplete?.Invoke();
                }
            }
        }

        internal override bool TargetGone()
        {
            return items.Exists(item => item.tween.TargetGone());
        }

        internal override void Kill(bool complete)
        {
            base.Kill(complete);
            items.ForEach(item => item.tween.active = false);
        }
    }
}
