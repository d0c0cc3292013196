// Stand-in for Unity's UnityEngine Renderer, MeshRenderer, Material, Shader, Gizmos, Animator, ParticleSystem, AudioClip, AudioListener (no engine here: they keep state only).
using System.Collections.Generic;

namespace UnityEngine;

public class Renderer : Component
{
    public Material material { get; set; } = new Material();
}

public class MeshRenderer : Renderer
{
}

public class Material : Object
{
    public Shader shader { get; set; }
}

public class Shader : Object
{
    /// <summary>
    /// Always gives a new shader with that name; Unity's Shader.Find gives null for a shader it
    /// cannot find.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
}

public static class Gizmos
{
    public static Color color { get; set; }
    public static Matrix4x4 matrix { get; set; }

    public static void DrawCube(Vector3 center, Vector3 size)
    {
    }
}

public class Animator : Behaviour
{
    public string currentState;
    public List<string> played = new List<string>();

    public void Play(string stateName)
    {
        currentState = stateName;
        played.Add(stateName);
    }

    public void Rebind() => currentState = null;
}

public sealed class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    public void Play(bool withChildren) => isPlaying = true;

    public void Stop(bool withChildren) => isPlaying = false;
}

public sealed class AudioClip : Object
{
}

public sealed class AudioListener : Behaviour
{
}
