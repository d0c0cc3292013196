// Stand-in for ex2D's exAtlas (no textures here): the names of its sprites, by index.
using System;
using UnityEngine;

public class exAtlas : ScriptableObject
{
    public string[] names = new string[0];

    public int GetIndexByName(string _name) => Array.IndexOf(names, _name);
}
