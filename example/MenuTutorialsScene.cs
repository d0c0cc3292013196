/*
 * Creates the main menu's tutorial objects and fills their fields from a table that maps field
 * names to objects already built for the menu. Each tutorial type gets its own root-level object.
 * Reflection then walks that type's public fields, and any field whose name is a key in the table
 * receives that value; every other field keeps its default. All the tutorials share the same
 * values, including the single overlay prefab made here. Option buttons are found by their child
 * names under the groups MainMenu built, so a missing button comes through as null rather than
 * failing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The main menu's tutorial steps, one object each; each plays only at its state of the save.
    /// Their inspector fields are filled by name, as the scene file does, from the menu's objects.
    /// </summary>
    private static void MenuTutorials(MenuState2 _menu)
    {
        // The tutorials point the player at the first tier's node and its buttons.
        TierNode _tier = _menu.stateCareer.careerMap.tierNodes[0];
        // The ?. gives null when no child has that name. For example, "chassisBoat" exists only in
        // a Boat build, so in other builds that field is set to null.
        Func<Transform, string, GameObject> _option = (Transform _group, string _name) => _group.Find(_name)?.gameObject;
        // Keys must match the tutorials' field names exactly, character for character. Building
        // this table also creates Camera2D under the menu and a MenuCameraController under the
        // menu camera, whether or not any tutorial has a field for them.
        Dictionary<string, object> _fields = new Dictionary<string, object>
        {
            { "tutorialPrefab", TutorialPrefab() }, { "menuState2", _menu }, { "menuBottomBar", _menu.bottomBar },
            { "camera2D", Add<Camera>("Camera2D", _menu.transform) }, { "camera3D", _menu.stateCareer.camera },
            { "menuCameraController", Add<MenuCameraController>("MenuCameraController", _menu.menuCamera.transform) },
            { "careerButton", _option(_menu.stateMainMenu.options, "career") }, { "workshopButton", _option(_menu.stateMainMenu.options, "workshop") },
            { "chassisButton", _option(_menu.stateWorkshop.options, "chassis") }, { "chassisButtonBoat", _option(_menu.stateWorkshop.options, "chassisBoat") },
            { "customizeButton", _option(_menu.stateWorkshop.options, "customize") }, { "decalButton", _option(_menu.stateWorkshop.customizeOptions, "decal") },
            { "buyButton", _menu.stateWorkshopParts.buyButton }, { "buyButton2", _menu.stateWorkshopParts.buy2Button },
            { "equipButton", _menu.stateWorkshopParts.equipButton }, { "backButon", _menu.backButton }, { "goButton", _menu.stateCareer.gobutton },
            { "tierNode", _tier.transform }, { "f1RacesButton", _tier.F1Race },
            { "f1BossButton", _tier.F1Boss }, { "dirtBossButton", _tier.OffroadBoss }, { "boatBossButton", _tier.BoatBoss }
        };
        // Each of the six types gets its own root-level object, named after the type.
        foreach (Type _type in new[] { typeof(TutorialRacingSeries), typeof(TutorialOffroad), typeof(TutorialBoats), typeof(TutorialShop), typeof(TutorialEnd), typeof(TutorialEarnMoney) })
        {
            Component _tutorial = Obj(_type.Name, null).AddComponent(_type);
            // GetFields() with no arguments returns only public fields, so private serialized
            // fields are never filled from the table.
            foreach (FieldInfo _field in _type.GetFields())
            {
                if (_fields.ContainsKey(_field.Name))
                {
                    // SetValue throws if the stored object does not fit the field's type, so a key
                    // that matches a field name must also hold a value of that field's type.
                    _field.SetValue(_tutorial, _fields[_field.Name]);
                }
            }
        }
    }
}
