// Stand-in for Unity's UnityEngine TextAsset, ScriptableObject, AnimationCurve and inspector attributes (no engine here).
using System;

namespace UnityEngine;

public class TextAsset : Object
{
    public string text { get; set; }
}

public class ScriptableObject : Object
{
}

[Serializable]
public class AnimationCurve
{
}

public class HideInInspector : Attribute
{
}

public class SerializeField : Attribute
{
}

public class HeaderAttribute : Attribute
{
    /// <summary>
    /// Ignores its argument, as RangeAttribute below ignores min and max; Unity keeps these values
    /// in public fields.
    /// </summary>
    public HeaderAttribute(string header)
    {
    }
}

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max)
    {
    }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute
{
    public Type type;

    public RequireComponent(Type requiredComponent) => type = requiredComponent;
}
