using System;

/// <summary>
/// One stage of a category: the circuit index in its race scene, and that scene.
/// </summary>
[Serializable]
public class StageDef
{
    public int circuitIndex;
    public string scene;
}
