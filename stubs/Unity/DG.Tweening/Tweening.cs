// Stand-in for the DOTween tween library (DG.Tweening): a plain stand-in with the Transform
// shortcuts, the tween settings and the callbacks that the game uses. Tweens run on the player
// loop: a hidden "[DOTween]" object advances them by Time.deltaTime every frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InCirc,
        OutQuad,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public static class TweenExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.position, v => target.position = v, endValue, duration, false);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        /// <summary>
        /// Turns to the end angles the short way round on each axis.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, true);
        }
    }

    public class Tweener
    {
        private Transform m_target;
        private System.Func<Vector3> m_getter;
        private System.Action<Vector3> m_setter;
        private Vector3 m_start;
        private Vector3 m_end;
        // For angles: the end reached from the start the short way round; m_end is set at the end.
        private Vector3 m_endPath;
        private bool m_isAngle;
        private float m_duration;
        // Summed in double, so a 1 s tween ends on the 60th frame of 1/60 s.
        private double m_elapsed;
        private bool m_started;
        private bool m_paused;
        private bool m_killed;
        private Ease m_ease = Ease.OutQuad;
        private int m_loops = 1;
        private LoopType m_loopType = LoopType.Restart;
        private TweenCallback m_onComplete;

        internal static Tweener Create(Transform target, System.Func<Vector3> getter, System.Action<Vector3> setter, Vector3 endValue, float duration, bool isAngle)
        {
            Tweener tw = new Tweener();
            tw.m_target = target;
            tw.m_getter = getter;
            tw.m_setter = setter;
            tw.m_end = endValue;
            tw.m_duration = duration;
            tw.m_isAngle = isAngle;
            TweenRunner.Add(tw);
            return tw;
        }

        public Tweener SetEase(Ease ease)
        {
            m_ease = ease;
            return this;
        }

        public Tweener SetLoops(int loops, LoopType loopType)
        {
            m_loops = loops < 1 ? 1 : loops;
            m_loopType = loopType;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            m_onComplete = action;
            return this;
        }

        /// <summary>
        /// Stops advancing where it is; the tween does not complete.
        /// </summary>
        public Tweener Pause()
        {
            m_paused = true;
            return this;
        }

        /// <summary>
        /// Removes the tween without completing it.
        /// </summary>
        public void Kill()
        {
            m_killed = true;
            TweenRunner.Remove(this);
        }

        /// <summary>
        /// Advances by dt. The start value is taken at the first update, so a caller may still
        /// place the target after creating the tween. A tween whose target is destroyed is
        /// dropped without completing.
        /// </summary>
        internal void Advance(float dt)
        {
            if (m_killed)
            {
                return;
            }
            if (m_target == null)
            {
                Kill();
                return;
            }
            if (m_paused)
            {
                return;
            }
            if (!m_started)
            {
                m_started = true;
                m_start = m_getter();
                m_endPath = m_isAngle ? __ShortWay(m_start, m_end) : m_end;
            }
            m_elapsed += dt;
            if (m_elapsed >= m_duration * m_loops)
            {
                // Yoyo ends back at the start after an even number of loops.
                bool atStart = m_loopType == LoopType.Yoyo && m_loops % 2 == 0;
                m_setter(atStart ? m_start : m_end);
                // Finished before OnComplete runs: the callback may start new tweens on the target.
                Kill();
                if (m_onComplete != null)
                {
                    m_onComplete();
                }
                return;
            }
            int loop = (int)(m_elapsed / m_duration);
            float t = (float)((m_elapsed - loop * m_duration) / m_duration);
            if (m_loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1 - t;
            }
            float e = __Evaluate(m_ease, t);
            m_setter(new Vector3(m_start.x + (m_endPath.x - m_start.x) * e,
                                 m_start.y + (m_endPath.y - m_start.y) * e,
                                 m_start.z + (m_endPath.z - m_start.z) * e));
        }

        private static float __Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InCirc:
                    return 1 - (float)System.Math.Sqrt(1 - t * t);
                default:
                    return t * (2 - t);
            }
        }

        private static Vector3 __ShortWay(Vector3 from, Vector3 to)
        {
            return new Vector3(from.x + __AngleDelta(from.x, to.x),
                               from.y + __AngleDelta(from.y, to.y),
                               from.z + __AngleDelta(from.z, to.z));
        }

        private static float __AngleDelta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }
    }

    /// <summary>
    /// The hidden "[DOTween]" object's behaviour: advances every live tween once a frame.
    /// </summary>
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner s_runner;
        private static List<Tweener> s_tweens = new List<Tweener>();

        internal static void Add(Tweener tw)
        {
            if (s_runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_runner = go.AddComponent<TweenRunner>();
            }
            s_tweens.Add(tw);
        }

        internal static void Remove(Tweener tw)
        {
            s_tweens.Remove(tw);
        }

        private void Update()
        {
            // Callbacks may start or kill tweens, so this frame works on a copy of the list;
            // tweens started during it first run next frame.
            Tweener[] tweens = s_tweens.ToArray();
            float dt = Time.deltaTime;
            foreach (Tweener tw in tweens)
            {
                tw.Advance(dt);
            }
        }
    }
}
