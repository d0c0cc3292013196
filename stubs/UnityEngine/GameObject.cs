// Stand-in for Unity's UnityEngine.GameObject (no engine here): components, activation, tags, lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal List<Component> comps = new List<Component>();
    internal bool selfActive = true, prefab, dontDestroy;
    public int layer { get; set; }
    public string tag { get; set; } = "Untagged";

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Engine.objects.Add(this);
        Attach((Component)Activator.CreateInstance(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform)));
        foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
    }

    public Transform transform { get; private set; }
    public bool activeSelf => selfActive;
    public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    internal bool asset => prefab || (transform.parent != null && transform.parent.gameObject.asset);
    internal bool Live => activeInHierarchy && !asset;

    void Attach(Component c)
    {
        c.gameObject = this;
        comps.Add(c);
        Engine.comps.Add(c);
        transform ??= c as Transform;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(r.type) == null) AddComponent(r.type);
        var c = (Component)Activator.CreateInstance(type, true);
        Attach(c);
        Engine.Refresh(c);
        return c;
    }

    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

    public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);

    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
        var list = new List<T>();
        Collect(list, includeInactive);
        return list.ToArray();
    }

    void Collect<T>(List<T> list, bool all)
    {
        if (!all && !activeInHierarchy) return;
        list.AddRange(comps.OfType<T>());
        foreach (var ch in transform.children) ch.gameObject.Collect(list, all);
    }

    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        selfActive = value;
        Engine.RefreshTree(this);
    }

    /// <summary>
    /// A tag that no object has gives an empty array here; Unity throws when the tag is not defined
    /// in the project.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.Live && g.tag == tag).ToArray();

    /// <summary>
    /// Matches the object's name only; Unity also accepts a path such as "Parent/Child".
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.Live && g.name == name);
}
