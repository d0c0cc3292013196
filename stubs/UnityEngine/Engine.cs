// Stand-in for Unity's player loop (no engine here). The host program and tests drive it:
// Frame() runs one frame: Start, Update, coroutines, LateUpdate, Rigidbody moves, trigger messages,
// end-of-frame coroutines, deferred Destroy, a pending scene load. Frames(n) runs n of them.
// sceneBuilder(name) builds a scene after a load; log gets every Debug line; Reset() clears all (tests);
// SendMessageToAll(msg, arg) messages every active behaviour; All() lists active scene objects;
// Prefab(go) makes a hierarchy an asset (no messages, unseen by Find*, parent it before adding components).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    public static Action<string> sceneBuilder;
    public static Action<string> log = Console.WriteLine;
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<Component> comps = new List<Component>();
    internal static List<Object> doomed = new List<Object>();
    internal static List<Coroutine> routines = new List<Coroutine>();
    internal static string sceneName = "", pendingScene;
    static Dictionary<BoxCollider, List<Collider>> inside = new Dictionary<BoxCollider, List<Collider>>();
    static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    public static void Frame()
    {
        Time.frameCount++;
        Time.time += Time.deltaTime;
        foreach (var m in Behaviours())
            if (m.live && !m.started)
            {
                m.started = true;
                Send(m, "Start");
            }
        Each("Update");
        Resume(false);
        Each("LateUpdate");
        // Rigidbodies move once a frame, after LateUpdate, by velocity times Time.deltaTime, with
        // no gravity, drag or collisions; Unity's physics runs in fixed steps before Update and
        // applies gravity when it is on.
        foreach (var r in comps.OfType<Rigidbody>().ToArray())
            if (!r.isKinematic && r.gameObject.Live) r.transform.position += r.velocity * Time.deltaTime;
        Triggers();
        Resume(true);
        while (doomed.Count > 0)
        {
            var d = doomed.ToArray();
            doomed.Clear();
            foreach (var o in d) Kill(o);
        }
        if (pendingScene != null) LoadScene();
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Frame();
    }

    public static void Reset()
    {
        foreach (var o in objects.Cast<Object>().Concat(comps)) o.destroyed = true;
        objects.Clear();
        comps.Clear();
        doomed.Clear();
        routines.Clear();
        inside.Clear();
        sceneName = "";
        pendingScene = null;
        Time.time = 0;
        Time.frameCount = 0;
        Time.timeScale = 1;
    }

    public static void SendMessageToAll(string message, object arg)
    {
        foreach (var m in Behaviours()) if (m.live) Send(m, message, arg);
    }

    public static GameObject[] All() => objects.Where(g => g.Live).ToArray();

    public static GameObject Prefab(GameObject go)
    {
        go.prefab = true;
        RefreshTree(go);
        return go;
    }

    static MonoBehaviour[] Behaviours() => comps.OfType<MonoBehaviour>().ToArray();

    static void Each(string message)
    {
        foreach (var m in Behaviours()) if (m.live && m.started) Send(m, message);
    }

    internal static IEnumerable<Object> Found(Type type) =>
        type == typeof(GameObject) ? objects.Where(g => g.Live) : comps.Where(c => type.IsInstanceOfType(c) && c.gameObject.Live);

    internal static void Send(Component c, string message, object arg = null)
    {
        var key = (c.GetType(), message);
        if (!methods.TryGetValue(key, out var mi))
        {
            for (var t = c.GetType(); mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            methods[key] = mi;
        }
        if (mi == null) return;
        try
        {
            if (mi.Invoke(c, mi.GetParameters().Length == 0 ? null : new[] { arg }) is IEnumerator e) StartCoroutine((MonoBehaviour)c, e);
        }
        catch (Exception e)
        {
            LogException(e is TargetInvocationException t ? t.InnerException : e);
        }
    }

    internal static void LogException(Exception e)
    {
        // Logs only the exception type, its message and the first line of its stack trace as an
        // error; Unity's Debug.LogException keeps the whole exception.
        Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
    }

    internal static void Refresh(Component c)
    {
        if (c is not MonoBehaviour m || m.destroyed) return;
        var g = m.gameObject;
        if (g.Live && !m.awoken)
        {
            m.awoken = true;
            Send(m, "Awake");
        }
        bool on = g.Live && m.enabled && m.awoken;
        if (on == m.live) return;
        m.live = on;
        Send(m, on ? "OnEnable" : "OnDisable");
    }

    internal static void RefreshTree(GameObject g)
    {
        foreach (var c in g.comps.ToArray()) Refresh(c);
        foreach (var t in g.transform.children.ToArray()) RefreshTree(t.gameObject);
    }

    static void Kill(Object o)
    {
        if (o.destroyed) return;
        if (o is GameObject g)
        {
            foreach (var t in g.transform.children.ToArray()) Kill(t.gameObject);
            foreach (var c in g.comps.ToArray()) if (c is not Transform) Kill(c);
            g.transform.up_?.children.Remove(g.transform);
            g.transform.destroyed = g.destroyed = true;
            comps.Remove(g.transform);
            objects.Remove(g);
        }
        else if (o is Component c && c is not Transform)
        {
            if (c.live)
            {
                c.live = false;
                Send(c, "OnDisable");
            }
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            c.gameObject.comps.Remove(c);
            comps.Remove(c);
        }
        else if (o is not Component) o.destroyed = true;
    }

    static void LoadScene()
    {
        string name = pendingScene;
        pendingScene = null;
        foreach (var g in objects.ToArray())
            if (g.transform.parent == null && !g.dontDestroy && !g.prefab) Kill(g);
        sceneName = name;
        Debug.Log("Scene: " + name);
        try
        {
            sceneBuilder?.Invoke(name);
        }
        catch (Exception e)
        {
            LogException(e);
        }
    }

    static void Triggers()
    {
        var cols = comps.OfType<Collider>().Where(c => c.enabled && c.gameObject.Live).ToArray();
        var now = new Dictionary<BoxCollider, List<Collider>>();
        // Only enabled trigger BoxColliders detect contacts here, other triggers are skipped, and
        // no Rigidbody is needed; in Unity a trigger can have any collider shape and a contact
        // needs a Rigidbody on one side.
        foreach (var b in cols.OfType<BoxCollider>().Where(b => b.isTrigger))
        {
            var was = inside.GetValueOrDefault(b) ?? new List<Collider>();
            var list = now[b] = new List<Collider>();
            Vector3 d = b.transform.position + b.center, h = Vector3.Scale(b.size, b.transform.lossyScale) * 0.5f;
            foreach (var o in cols)
            {
                var p = o.transform.position - d;
                // A collider counts as inside when its object's position falls within the box
                // scaled by lossyScale, so its own size and both rotations are ignored; Unity
                // tests whether the two shapes overlap.
                if (o.isTrigger || o.gameObject == b.gameObject || Math.Abs(p.x) > Math.Abs(h.x) || Math.Abs(p.y) > Math.Abs(h.y) || Math.Abs(p.z) > Math.Abs(h.z)) continue;
                list.Add(o);
                if (!was.Contains(o)) Tell(b, "OnTriggerEnter", o);
                Tell(b, "OnTriggerStay", o);
            }
            foreach (var o in was) if (!list.Contains(o)) Tell(b, "OnTriggerExit", o);
        }
        inside = now;
    }

    static void Tell(Collider b, string message, Collider other)
    {
        // Trigger messages go only to the trigger box's object; Unity also sends them to the other
        // collider's object.
        foreach (var c in b.gameObject.comps.ToArray()) if (c.awoken && !c.destroyed) Send(c, message, other);
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
    {
        var c = new Coroutine { owner = owner };
        c.stack.Add(e);
        Step(c);
        if (!c.done) routines.Add(c);
        return c;
    }

    static void Step(Coroutine c)
    {
        while (!c.done)
        {
            var e = c.stack[^1];
            bool more;
            try
            {
                more = e.MoveNext();
            }
            catch (Exception x)
            {
                LogException(x);
                c.stack.Clear();
                more = false;
            }
            if (!more)
            {
                if (c.stack.Count > 0) c.stack.RemoveAt(c.stack.Count - 1);
                c.done = c.stack.Count == 0;
                continue;
            }
            if (e.Current is IEnumerator n)
            {
                c.stack.Add(n);
                continue;
            }
            c.wait = e.Current;
            c.frame = Time.frameCount;
            c.until = e.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return;
        }
    }

    static void Resume(bool endOfFrame)
    {
        foreach (var c in routines.ToArray())
        {
            if (c.done) continue;
            if (c.owner == null || !c.owner.gameObject.activeInHierarchy) c.done = true;
            else if (endOfFrame ? c.wait is WaitForEndOfFrame
                : c.wait is Coroutine k ? k.done : c.wait is not WaitForEndOfFrame && Time.frameCount > c.frame && Time.time >= c.until - 1e-4f) Step(c);
        }
        routines.RemoveAll(c => c.done);
    }

    internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
    {
        if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        var go = original as GameObject ?? (original as Component)?.gameObject;
        if (go == null) return original.Copy();
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var made = new List<Object>();
        CopyTree(go, map, made);
        foreach (var o in made) Remap(o, map);
        var root = (GameObject)map[go];
        root.transform.up_ = null;
        root.prefab = false;
        if (position != null)
        {
            root.transform.localPosition = position.Value;
            root.transform.localRotation = rotation;
        }
        RefreshTree(root);
        return (Object)map[original];
    }

    static void CopyTree(GameObject g, Dictionary<object, object> map, List<Object> made)
    {
        var copy = (GameObject)g.Copy();
        copy.dontDestroy = false;
        map[g] = copy;
        made.Add(copy);
        objects.Add(copy);
        foreach (var c in g.comps)
        {
            var k = (Component)c.Copy();
            k.awoken = k.started = k.live = false;
            map[c] = k;
            made.Add(k);
            comps.Add(k);
        }
        foreach (var t in g.transform.children) CopyTree(t.gameObject, map, made);
    }

    static void Remap(object o, Dictionary<object, object> map)
    {
        for (var t = o.GetType(); t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.FieldType.IsValueType) f.SetValue(o, Map(f.GetValue(o), map));
    }

    static object Map(object v, Dictionary<object, object> map)
    {
        if (v == null || v is string) return v;
        if (v is Delegate) return null;
        if (map.TryGetValue(v, out var done) || v is Object) return done ?? v;
        var t = v.GetType();
        if (v is Array a && a.Rank == 1)
        {
            var b = (Array)a.Clone();
            map[v] = b;
            if (!t.GetElementType().IsValueType) for (int i = 0; i < b.Length; i++) b.SetValue(Map(a.GetValue(i), map), i);
            return b;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var l = (IList)Activator.CreateInstance(t);
            map[v] = l;
            foreach (var x in (IList)v) l.Add(Map(x, map));
            return l;
        }
        if (!t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType || (t.Namespace ?? "").StartsWith("System")) return v;
        var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
        map[v] = copy;
        Remap(copy, map);
        return copy;
    }
}
