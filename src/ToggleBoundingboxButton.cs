using System;
using UnityEngine;

/// <summary>
/// A button that steps through its options; each tap writes the option into the game config
/// field named by configField and raises onTouch with the option index.
/// </summary>
public class ToggleBoundingboxButton : MonoBehaviour
{
    public event Action<ToggleBoundingboxButton, int, GameObject> onTouch;
    public string configField = string.Empty;
    public int numOptions = 2;
    public int idx;

    void Start()
    {
        System.Reflection.FieldInfo _field = typeof(SaveGame.GameConfig).GetField(configField);
        if (_field != null)
        {
            idx = Convert.ToInt32(_field.GetValue(Blackboard.Instance.saveGame.gameConfig));
        }
        GetComponent<BoundingBoxButton>().onTouch += (BoundingBoxButton _button) =>
        {
            Set((idx + 1) % numOptions);
            if (onTouch != null)
            {
                onTouch(this, idx, gameObject);
            }
        };
    }

    public void Set(int _idx)
    {
        idx = _idx;
        System.Reflection.FieldInfo _field = typeof(SaveGame.GameConfig).GetField(configField);
        if (_field != null)
        {
            _field.SetValue(Blackboard.Instance.saveGame.gameConfig, Enum.ToObject(_field.FieldType, _idx));
        }
    }
}
