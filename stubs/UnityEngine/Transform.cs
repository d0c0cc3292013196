// Stand-in for Unity's UnityEngine.Transform (no engine here): hierarchy and local/world placement (rotation, position, lossy scale).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Transform up_;
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Transform parent
    {
        get => up_;
        set => SetParent(value, true);
    }

    public void SetParent(Transform p) => SetParent(p, true);

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p == this) return;
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        up_?.children.Remove(this);
        up_ = p;
        p?.children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
            localScale = p == null ? scale : Vector3.Div(scale, p.lossyScale);
        }
        Engine.RefreshTree(gameObject);
    }

    public Vector3 lossyScale => up_ == null ? localScale : Vector3.Scale(up_.lossyScale, localScale);

    public Vector3 position
    {
        get => up_ == null ? localPosition : up_.position + up_.rotation * Vector3.Scale(up_.lossyScale, localPosition);
        set => localPosition = up_ == null ? value : Vector3.Div(Quaternion.Inverse(up_.rotation) * (value - up_.position), up_.lossyScale);
    }

    public Quaternion rotation
    {
        get => up_ == null ? localRotation : up_.rotation * localRotation;
        set => localRotation = up_ == null ? value : Quaternion.Inverse(up_.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    public Matrix4x4 localToWorldMatrix => new Matrix4x4 { position = position, rotation = rotation, scale = lossyScale };
    public Transform root => up_ == null ? this : up_.root;
    public int childCount => children.Count;

    public void Translate(Vector3 translation) => position += rotation * translation;

    public Transform GetChild(int index) => children[index];

    /// <summary>
    /// Searches direct children only, by exact name, giving null if none matches; Unity's Find also
    /// follows a path through the hierarchy when the name contains '/'.
    /// </summary>
    public Transform Find(string name) => children.Find(c => c.name == name);

    [Obsolete] public Transform FindChild(string name) => Find(name);

    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
}
