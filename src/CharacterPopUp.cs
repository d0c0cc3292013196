/*
 * Builds each popup's text and hands it, with its button labels and callbacks, to the base class's
 * generic Show. A character's line starts with the Character enum name and a colon, so Mechanic
 * gives "Mechanic: " followed by the message. Button labels are localized, except the literal OK.
 * The spec popup reads one player value and its matching CPU value, and the boss popup builds its
 * speaker's name from a key made of the tier and the category.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// Popups in which a character speaks. Texts are localization keys; a text with no key is shown as
/// it is.
/// </summary>
public class CharacterPopUp : TRN2PopUp
{
    public enum Character
    {
        Mechanic
    }

    private static string Text(string _key)
    {
        return LocalizationManager.getInstance().GetText(_key);
    }

    public static void ShowCharacterPopUp(Character _character, string _text, OnPopUpDismissed _onDismissed, int _depth = 0)
    {
        Show<CharacterPopUp>(_character + ": " + Text(_text), "OK", _onDismissed);
    }

    public static void ShowCharacterTutorialPopUp(Character _character, string _text, OnPopUpDismissed _onDismissed, int _depth)
    {
        ShowCharacterPopUp(_character, _text, _onDismissed, _depth);
    }

    public static void ShowCharacterPopUp3Buttons(Character _character, string _text, string _option1, string _option2, string _option3, OnPopUpDismissed _onOption1, OnPopUpDismissed _onOption2, OnPopUpDismissed _onOption3)
    {
        Show<CharacterPopUp>(_character + ": " + Text(_text), Text(_option1), _onOption1, Text(_option2), _onOption2, Text(_option3), _onOption3);
    }

    public static void ShowCharacterSpecPopUp(Character _character, string _text, CharacterPopUpSpec.Spec _spec, Blackboard.RaceConfig.CPUSettings _player, Blackboard.RaceConfig.CPUSettings _cpu, OnPopUpDismissed _onImprove, OnPopUpDismissed _onClose)
    {
        // Player values come first and the CPU values follow in the same order, so a Spec index
        // plus 3 gives the CPU counterpart of that spec.
        float[] _values = { _player.speed, _player.accel, _player.stiffness, _cpu.speed, _cpu.accel, _cpu.stiffness };
        // For example, Acceleration is 1, so the popup shows _values[1] (player accel) and
        // _values[4] (CPU accel). Each value has two decimals and a dot in any culture. The spec
        // name is looked up by its upper-case enum name, such as ACCELERATION, while _text is
        // appended as given.
        Show<CharacterPopUpSpec>(_character + ": " + _text + Text(_spec.ToString().ToUpper()) + " " + _values[(int)_spec].ToString("0.00", CultureInfo.InvariantCulture) + " / " + _values[(int)_spec + 3].ToString("0.00", CultureInfo.InvariantCulture), Text("OPTION_IMPROVE"), _onImprove, Text("OPTION_CLOSE"), _onClose);
    }

    public static void ShowFuelPopUp(GasMeter _gasMeter, OnPopUpDismissed _onDismissed, int _depth = 0)
    {
        // Shows the localized NO_FUEL text followed by the meter's current unit count.
        Show<CharacterPopUp>(Text("NO_FUEL") + " " + _gasMeter.GetNumUnits(), "OK", _onDismissed);
    }

    public static void ShowBossPopUp(Blackboard.ScenarioType _scenario, int _tier, string _messageId, OnPopUpDismissed _onDismissed)
    {
        // For example, tier 2 and a scenario whose value is 1 give the speaker key
        // BOSS_MSG_TIER_2_CATEGORY_1_NAME.
        Show<CharacterPopUp>(Text("BOSS_MSG_TIER_" + _tier + "_CATEGORY_" + (int)_scenario + "_NAME") + ": " + Text(_messageId), "OK", _onDismissed);
    }

    /// <summary>
    /// A new icon of the boss of that tier and category.
    /// </summary>
    public static Component GetBossSprite(Blackboard.ScenarioType _category, int _tier)
    {
        // The new object is named boss_<category>_<tier>, and the next line reuses that name as
        // the sprite name.
        exSprite _sprite = new GameObject("boss_" + _category + "_" + _tier).AddComponent<exSprite>();
        _sprite.spriteName = _sprite.name;
        return _sprite;
    }
}
