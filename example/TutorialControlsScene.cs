using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The controls tutorial of every race scene (it removes itself when it is not the player's
    /// next step), with its overlay and finger prefabs and the two finger hints it hides.
    /// </summary>
    private static void TutorialControlsScene(RaceState _race)
    {
        TutorialControls _tutorial = Add<TutorialControls>("TutorialControls", null);
        _tutorial.raceState = _race;
        _tutorial.tutorialPrefab = TutorialPrefab();
        _tutorial.tutorialFingerPrefab = Engine.Prefab(new GameObject("TutorialFinger"));
        _tutorial.tutorialFingerPrefab.AddComponent<TutorialFingerGuide>();
        foreach (string _name in new[] { "FingerRight", "FingerLeft" })
        {
            exSprite _finger = Add<exSprite>(_name, _tutorial.transform);
            _finger.spriteName = "finger_tuto";
            _finger.tag = "FingerTuto";
        }
    }
}
