// Stand-in for Unity's UnityEngine.Component and Behaviour (no engine here): the parts hung on a GameObject.
using System;

namespace UnityEngine;

public class Component : Object
{
    internal bool awoken, started, live;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }

    [Obsolete] public Component camera => null;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type type) => gameObject.GetComponent(type);
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
}

public class Behaviour : Component
{
    bool on = true;

    public bool enabled
    {
        get => on;
        set { on = value; Engine.Refresh(this); }
    }
}
