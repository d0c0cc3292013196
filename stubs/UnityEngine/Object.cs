// Stand-in for Unity's UnityEngine.Object (no engine here): names, "destroyed is null", Instantiate, Destroy, Find*.
using System;
using System.Linq;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    string _name;

    public string name
    {
        get { return this is Component c && (object)c.gameObject != null ? c.gameObject._name : _name; }
        set { if (this is Component c && (object)c.gameObject != null) c.gameObject._name = value; else _name = value; }
    }

    internal Object Copy() => (Object)MemberwiseClone();

    public static bool operator ==(Object a, Object b)
    {
        bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static implicit operator bool(Object o) => o != null;

    /// <summary>
    /// Gives the bare name, while Unity's Object.ToString adds the type in parentheses after it.
    /// </summary>
    public override string ToString() => name;

    public static Object Instantiate(Object original) => Engine.Clone(original, null, Quaternion.identity);

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);

    public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

    public static void Destroy(Object obj)
    {
        if (obj != null && !Engine.doomed.Contains(obj)) Engine.doomed.Add(obj);
    }

    public static void DontDestroyOnLoad(Object obj)
    {
        var g = obj as GameObject ?? (obj as Component)?.gameObject;
        if (g != null) g.transform.root.gameObject.dontDestroy = true;
    }

    public static Object FindObjectOfType(Type type) => Engine.Found(type).FirstOrDefault();

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

    public static Object[] FindObjectsOfType(Type type)
    {
        var found = Engine.Found(type).ToArray();
        var a = Array.CreateInstance(type, found.Length);
        Array.Copy(found, a, found.Length);
        return (Object[])a;
    }
}
