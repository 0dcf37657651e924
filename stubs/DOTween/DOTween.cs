// Stand-in for DOTween (DG.Tweening): Sequence (Append, AppendCallback, SetLoops, OnPause), its Play, Pause and Kill, and
// the tween shortcuts the scripts call; tweens advance with the engine's frame loop and reach their end values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal bool playing = true;

        /// <summary>Advances by dt; true when finished.</summary>
        internal abstract bool Advance(float dt);

        internal abstract void Restart();
    }

    public sealed class Tweener : Tween
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 end;
        readonly float duration;
        readonly UnityEngine.Object target;
        Vector3 start;
        float elapsed = -1;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            DOTween.active.Add(this);
        }

        internal override bool Advance(float dt)
        {
            if (target == null)
            {
                return true;
            }
            if (elapsed < 0)
            {
                start = getter();
                elapsed = 0;
            }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Mathf.Clamp(elapsed / duration, 0, 1);
            setter(start + (end - start) * t);
            return t >= 1;
        }

        internal override void Restart() => elapsed = elapsed < 0 ? -1 : 0;
    }

    public sealed class Sequence : Tween
    {
        readonly List<object> items = new List<object>();
        int index;
        int loops = 1;
        int loopsDone;
        TweenCallback onPause;

        public Sequence Append(Tween t)
        {
            DOTween.active.Remove(t);
            items.Add(t);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(callback);
            return this;
        }

        /// <summary>-1 loops for ever.</summary>
        public Sequence SetLoops(int loops)
        {
            this.loops = loops;
            return this;
        }

        public Sequence OnPause(TweenCallback action)
        {
            onPause = action;
            return this;
        }

        internal void Resume()
        {
            playing = true;
            if (!DOTween.active.Contains(this))
            {
                DOTween.active.Add(this);
            }
        }

        internal void Stop()
        {
            if (playing)
            {
                playing = false;
                onPause?.Invoke();
            }
        }

        internal override bool Advance(float dt)
        {
            while (index < items.Count)
            {
                if (items[index] is TweenCallback callback)
                {
                    index++;
                    callback();
                }
                else if (((Tween)items[index]).Advance(dt))
                {
                    index++;
                    dt = 0;
                }
                else
                {
                    return false;
                }
            }
            loopsDone++;
            if (loops < 0 || loopsDone < loops)
            {
                Restart();
                return false;
            }
            return true;
        }

        internal override void Restart()
        {
            index = 0;
            items.OfType<Tween>().ToList().ForEach(t => t.Restart());
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        static DOTween()
        {
            Engine.FrameHooks += Update;
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            active.Add(s);
            return s;
        }

        static void Update()
        {
            foreach (Tween t in active.ToList())
            {
                if (t.playing && active.Contains(t) && t.Advance(Time.deltaTime))
                {
                    active.Remove(t);
                }
            }
        }
    }

    /// <summary>Play, Pause and Kill do nothing on a null tween, as DOTween's do.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            DOTween.active.Remove(t);
        }

        public static Sequence Play(this Sequence t)
        {
            // Resume puts a killed sequence back in the active list, where it continues from the
            // item it stopped at; in DOTween, a killed tween can't be played again.
            t?.Resume();
            return t;
        }

        public static Sequence Pause(this Sequence t)
        {
            t?.Stop();
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            Vector3 p = target.position;
            // The x and z end values are fixed at this call, so any move on those axes before or
            // during the tween is pulled back to them; DOTween's DOMoveY changes only y.
            return new Tweener(target, () => target.position, v => target.position = v, new Vector3(p.x, endValue, p.z), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            Vector2 p = target.anchoredPosition;
            // As with DOMoveY, the other axis is fixed at the call here and is set every frame.
            return new Tweener(target, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector2(endValue, p.y), duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            Vector2 p = target.anchoredPosition;
            return new Tweener(target, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector2(p.x, endValue), duration);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
    }
}
