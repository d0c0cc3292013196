// Stand-in for ex2D's exSpriteBase and exSprite (no drawing here): which atlas element the sprite shows.
using UnityEngine;

public class exSpriteBase : MonoBehaviour
{
}

public class exSprite : exSpriteBase
{
    public int index;
    public string spriteName;
    public exAtlas atlas { get; set; }

    public void SetSprite(exAtlas _atlas, int _index)
    {
        if (_atlas == null || _index < 0 || _index >= _atlas.names.Length)
        {
            Debug.LogWarning("exSprite: no sprite " + _index + " in atlas");
            return;
        }
        atlas = _atlas;
        index = _index;
        spriteName = _atlas.names[_index];
    }
}
