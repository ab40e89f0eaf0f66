// Stand-in for the Unity engine's player loop: a simulated clock of 60 frames a second, so runs
// repeat. Each frame runs FixedUpdate at the fixed step, Start, Update, the coroutines, and then
// the destruction of what was destroyed during the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static bool s_inFixed;
        internal static int s_frame;
        public static float fixedDeltaTime = 0.02f;

        public static float deltaTime
        {
            // Outside FixedUpdate this stub always gives 1/60 s, unlike Unity, where deltaTime is
            // the measured length of the last frame scaled by Time.timeScale; inside FixedUpdate
            // both give fixedDeltaTime.
            get { return s_inFixed ? fixedDeltaTime : 1f / 60f; }
        }

        public static float time
        {
            // In this stub, time counts only simulated frames at 60 a second, so it does not
            // follow wall-clock time or timeScale as Unity's does, and it does not switch to the
            // fixed-step clock inside FixedUpdate.
            get { return s_frame / 60f; }
        }

    }

    public static class PlayerLoop
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_toDestroy = new List<Object>();
        static readonly object s_nextFrame = new object();
        static double s_fixedTime;

        public static bool quit { get; internal set; }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static void Register(MonoBehaviour mb)
        {
            s_behaviours.Add(mb);
        }

        internal static void Report(Exception e)
        {
            Console.WriteLine("[exception] " + e);
        }

        internal static IEnumerable<GameObject> Roots()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.m_transform.m_parent == null)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (T c in go.GetComponents<T>())
                {
                    yield return c;
                }
            }
        }

        internal static GameObject FindPath(string path)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject root in Roots())
            {
                if (root.name == parts[0])
                {
                    if (parts.Length == 1)
                    {
                        return root;
                    }
                    Transform t = root.m_transform.Find(parts[1]);
                    if (t != null)
                    {
                        return t.m_gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs one frame of 1/60 s.
        /// </summary>
        public static void Step()
        {
            Time.s_frame++;
            Time.s_inFixed = true;
            while (s_fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6)
            {
                s_fixedTime += Time.fixedDeltaTime;
                Each("FixedUpdate", false);
            }
            Time.s_inFixed = false;
            Each("Start", true);
            Each("Update", false);
            RunCoroutines();
            Input.EndFrame();
            FlushDestroyed();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_destroyed && mb.m_awoken)
                {
                    mb.Call("OnApplicationQuit");
                }
            }
            quit = true;
        }

        static void Each(string method, bool starting)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_destroyed || !mb.m_awoken || !mb.m_enabled || !mb.m_gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (starting)
                {
                    if (!mb.m_started)
                    {
                        mb.m_started = true;
                        mb.Call("Start");
                    }
                }
                else if (mb.m_started)
                {
                    mb.Call(method);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine();
            co.m_owner = owner;
            co.m_methodName = methodName;
            co.m_stack.Push(routine);
            co.m_startFrame = Time.s_frame;
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_coroutines)
            {
                if (co.m_owner == (object)owner && (methodName == null || co.m_methodName == methodName))
                {
                    co.m_done = true;
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_startFrame == Time.s_frame)
                {
                    continue;
                }
                if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.activeInHierarchy)
                {
                    co.m_done = true;
                    continue;
                }
                Advance(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        static bool Waiting(Coroutine co)
        {
            object w = co.m_waitingOn;
            if (w == null || w == s_nextFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return Time.s_frame / 60.0 + 1e-6 < co.m_waitUntil;
            }
            CustomYieldInstruction custom = w as CustomYieldInstruction;
            if (custom != null)
            {
                return custom.keepWaiting;
            }
            AsyncOperation op = w as AsyncOperation;
            if (op != null)
            {
                return !op.isDone;
            }
            Coroutine inner = w as Coroutine;
            if (inner != null)
            {
                return !inner.m_done;
            }
            return false;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                if (Waiting(co))
                {
                    return;
                }
                co.m_waitingOn = null;
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.m_done = true;
                    return;
                }
                if (co.m_done)
                {
                    return;
                }
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0)
                    {
                        co.m_done = true;
                    }
                    continue;
                }
                object y = top.Current;
                WaitForSeconds seconds = y as WaitForSeconds;
                if (y == null)
                {
                    co.m_waitingOn = s_nextFrame;
                    return;
                }
                if (seconds != null)
                {
                    co.m_waitUntil = Time.s_frame / 60.0 + seconds.m_seconds;
                    co.m_waitingOn = seconds;
                    return;
                }
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    co.m_stack.Push((IEnumerator)y);
                    continue;
                }
                co.m_waitingOn = y;
                return;
            }
        }

        internal static void Destroy(Object obj)
        {
            if ((object)obj != null && !obj.m_destroyed && !s_toDestroy.Contains(obj))
            {
                s_toDestroy.Add(obj);
            }
        }

        static void FlushDestroyed()
        {
            while (s_toDestroy.Count > 0)
            {
                Object[] batch = s_toDestroy.ToArray();
                s_toDestroy.Clear();
                foreach (Object obj in batch)
                {
                    GameObject go = obj as GameObject;
                    Component c = obj as Component;
                    if (go == null && c is Transform)
                    {
                        go = c.m_gameObject;
                    }
                    if (go != null)
                    {
                        DestroyGameObject(go);
                    }
                    else if (c != null)
                    {
                        DestroyComponent(c);
                    }
                    else
                    {
                        obj.m_destroyed = true;
                    }
                }
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>();
            go.Collect(all);
            if (go.m_transform.m_parent != null)
            {
                go.m_transform.m_parent.m_children.Remove(go.m_transform);
                go.m_transform.m_parent = null;
            }
            foreach (GameObject g in all)
            {
                bool wasActive = g.activeInHierarchy;
                foreach (Component c in g.m_components.ToArray())
                {
                    DestroyComponent(c, wasActive);
                }
                g.m_destroyed = true;
                s_objects.Remove(g);
            }
        }

        static void DestroyComponent(Component c)
        {
            DestroyComponent(c, c.m_gameObject.activeInHierarchy);
            c.m_gameObject.m_components.Remove(c);
        }

        static void DestroyComponent(Component c, bool wasActive)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.m_destroyed && mb.m_awoken)
            {
                if (wasActive && mb.m_enabled)
                {
                    mb.Call("OnDisable");
                }
                mb.Call("OnDestroy");
            }
            if (mb != null)
            {
                s_behaviours.Remove(mb);
                StopCoroutines(mb, null);
            }
            c.m_destroyed = true;
        }
    }
}
