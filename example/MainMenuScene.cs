/*
 * Builds the main menu scene's object tree in code and wires each object into MenuState2 and its
 * screen states. The MenuState2 root is created inactive and is switched on only as the last step,
 * after every field is set. The workshop's option buttons come from the vehicle specs of the
 * build's category. The career map gets one node and one scroll dot per tier of the career
 * definition, and enough stage buttons for the longest ladder in any tier. MenuTutorials runs just
 * before activation and finds several of these buttons by their object names, so renaming a button
 * here means changing that lookup too.
 */
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The main menu: MenuState2 with its screens (states), the bars, the cameras and the career
    /// map with one TierNode per tier of the career definition.
    /// </summary>
    private static void MainMenu()
    {
        GameObject _root = Obj("MenuState2", null, false);
        MenuState2 _menu = _root.AddComponent<MenuState2>();
        // Sprite() looks up frames in this atlas by name, so every frame name passed to Sprite
        // below ("tier_unselected", "carrer_circle_icon_orange", "f1_race_icon",
        // "difficulty_marker_0") has to appear in this list exactly as written.
        exAtlas _atlas = new exAtlas { names = new[] { "tier_selected", "tier_unselected", "difficulty_marker_0", "difficulty_marker_1", "difficulty_marker_2", "difficulty_marker_3", "carrer_circle_icon_blue", "carrer_circle_icon_orange", "carrer_circle_icon_red", "multiplayer_race_icon", "daily_race_icon", "f1_race_icon", "offroad_race_icon", "boat_race_icon" } };

        // The menu keeps only the top bar's GameObject as barTop. The Back button sits under the
        // top bar, but the menu holds the reference to it.
        TopBar _topBar = Add<TopBar>("BarTop", _root.transform);
        _menu.barTop = _topBar.gameObject;
        _topBar.moneyButton = Button("Money", _topBar.transform);
        _topBar.money2Button = Button("Money2", _topBar.transform);
        _menu.backButton = Button("Back", _topBar.transform);
        _menu.barBottom = Add<BarBottom>("BarBottom", _root.transform);
        _menu.bottomBar = Add<MenuBottomBar>("BottomBar", _root.transform);
        // The bar's groups of options under its pivot: the main menu's, the workshop's part areas
        // (of the build's category) and looks, the parts list.
        Transform _pivot = _menu.bottomBar.pivot = Obj("Pivot", _menu.bottomBar.transform).transform;
        // MenuTutorials later finds the "career" and "workshop" buttons under this group by their
        // child names.
        _menu.stateMainMenu = new StateMainMenu { options = Obj("MainMenuOptions", _pivot).transform };
        Button("career", _menu.stateMainMenu.options);
        Button("workshop", _menu.stateMainMenu.options);
        _menu.cameraManager = Add<CameraManager>("CameraManager", _root.transform);
        _menu.menuCamera = Add<Camera>("MenuCamera", _root.transform).gameObject;
        _menu.changeTierSound = new AudioClip { name = "change_tier" };

        _menu.stateAssynchMultiplayer = new StateAssynchMultiplayer();
        Transform _workshop = Obj("Workshop", _root.transform).transform;
        // The build type picks the workshop category in the next line: Boat gives WATER, Dirt
        // gives DIRT, and any other build gives F1.
        TypeBuild _build = BuildManager.Instance.GetTypeBuild();
        StateWorkshop _ws = _menu.stateWorkshop = new StateWorkshop { nextCar = Button("NextCar", _workshop), previousCar = Button("PreviousCar", _workshop), screenshotButton = Button("Screenshot", _workshop), options = Obj("WorkshopOptions", _pivot).transform, customizeOptions = Obj("CustomizeOptions", _pivot).transform };
        _ws.category = _build == TypeBuild.Boat ? global::Blackboard.ScenarioType.WATER : _build == TypeBuild.Dirt ? global::Blackboard.ScenarioType.DIRT : global::Blackboard.ScenarioType.F1;
        // The categories are indexed by the enum's integer value (F1 0, DIRT 1, WATER 2). Each key
        // in that category becomes one button, in the order the dictionary yields its keys.
        foreach (string _area in global::Blackboard.Instance.vehicleSpecs.categories[(int)_ws.category].Keys)
        {
            // "decal" goes to the customize group and every other area to the workshop group. In a
            // Boat build "chassis" is renamed "chassisBoat", the name MenuTutorials looks for. For
            // example, a Boat build with keys chassis and decal gives WorkshopOptions/chassisBoat
            // and CustomizeOptions/decal.
            Button(_area == "chassis" && _build == TypeBuild.Boat ? "chassisBoat" : _area, _area == "decal" ? _ws.customizeOptions : _ws.options);
        }
        // Added after the loop, so "customize" is always the last child of the workshop options.
        Button("customize", _ws.options);
        _menu.stateWorkshopParts = new StateWorkshopParts { buyButton = Button("Buy", _workshop), buy2Button = Button("Buy2", _workshop), equipButton = Button("Equip", _workshop), partText = Add<BravoText>("PartText", _workshop), options = Obj("PartsOptions", _pivot).transform };

        // The career screen.
        Transform _career = Obj("Career", _root.transform).transform;
        StateCareer _state = _menu.stateCareer = new StateCareer();
        _state.camera = Add<Camera>("CareerCamera", _career);
        // The career camera is raised 100 units above the origin, with the tier nodes below it.
        _state.camera.transform.position = new Vector3(0, 100, 0);
        _state.iconsCamera = Add<Camera>("IconsCamera", _state.camera.transform);
        _state.tierText = Add<BravoText>("TierText", _career);
        _state.lockedText = Add<BravoText>("LockedText", _career);
        _state.wavesEffect = Add<ParticleSystem>("WavesEffect", _career).gameObject;
        // This count sizes both tierNodes and scrollDots, so node i and dot i always describe the
        // same tier.
        int _tiers = global::Blackboard.Instance.careerDef.tier.Length;
        _state.careerMap = Add<CareerMap>("CareerMap", _career);
        _state.careerMap.tierNodes = new TierNode[_tiers];
        _state.scrollDots = new exSprite[_tiers];
        // This stays 0 if no tier has any ladder races, and then no stage buttons are made.
        int _maxStages = 0;
        for (int i = 0; i < _tiers; i++)
        {
            // Nodes are named Tier1, Tier2 and so on, and placed 10 units apart along z. For
            // example, Tier3 (i = 2) sits at local z = 20.
            TierNode _node = _state.careerMap.tierNodes[i] = Add<TierNode>("Tier" + (i + 1), _state.careerMap.transform);
            _node.transform.localPosition = new Vector3(0, 0, 10 * i);
            _node.F1Race = Button("F1Race", _node.transform);
            _node.OffroadRace = Button("OffroadRace", _node.transform);
            _node.BoatRace = Button("BoatRace", _node.transform);
            _node.F1Boss = Button("F1Boss", _node.transform);
            _node.OffroadBoss = Button("OffroadBoss", _node.transform);
            _node.BoatBoss = Button("BoatBoss", _node.transform);
            _node.DailyRace = Button("DailyRace", _node.transform);
            _node.Multiplayer = Button("Multiplayer", _node.transform);
            // The progress texts are ordered F1, offroad, boat, and each one is a child of its own
            // race button.
            _node.progressTexts = new[] { Add<BravoText>("F1Progress", _node.F1Race.transform), Add<BravoText>("OffroadProgress", _node.OffroadRace.transform), Add<BravoText>("BoatProgress", _node.BoatRace.transform) };
            // Every dot starts with the unselected frame, whichever tier the map opens on.
            _state.scrollDots[i] = Sprite("Dot" + (i + 1), _career, _atlas, "tier_unselected");
            foreach (CareerDef.TierRaces _races in global::Blackboard.Instance.careerDef.tier[i].tierRaces)
            {
                // This keeps the longest ladder over all tiers and all race groups. For example,
                // ladders of 3, 5 and 4 races give 5.
                _maxStages = Mathf.Max(_maxStages, _races.ladderRaces.races.Length);
            }
        }
        _state.careerMap.nextTierButton = Button("NextTier", _career);
        _state.careerMap.previousTierButton = Button("PreviousTier", _career);

        // The right-hand panel of the selected node.
        Transform _panel = (_state.rightBarContent = Obj("RightBar", _career)).transform;
        _state.stageSpriteBG = Sprite("StageSpriteBG", _panel, _atlas, "carrer_circle_icon_orange");
        _state.stageSprite = Sprite("StageSprite", _panel, _atlas, "f1_race_icon");
        _state.bossNode = Obj("BossNode", _panel);
        _state.bossPivot = Obj("BossPivot", _state.bossNode.transform).transform;
        _state.raceTitleTxt = Add<BravoText>("RaceTitle", _panel);
        _state.raceDescriptionTxt = Add<BravoText>("RaceDescription", _panel);
        _state.rewardTxt = Add<BravoText>("Reward", _panel);
        _state.reward2Txt = Add<BravoText>("Reward2", _panel);
        _state.difficultyNode = Obj("Difficulty", _panel);
        // There are always three difficulty dots, all starting on marker 0.
        _state.difficultyDots = new exSprite[3];
        for (int i = 0; i < 3; i++)
        {
            _state.difficultyDots[i] = Sprite("DifficultyDot" + (i + 1), _state.difficultyNode.transform, _atlas, "difficulty_marker_0");
        }
        _state.warningsNode = Obj("Warnings", _panel);
        _state.speedButton = Button("Speed", _state.warningsNode.transform);
        _state.accelerationButton = Button("Acceleration", _state.warningsNode.transform);
        _state.handlingButton = Button("Handling", _state.warningsNode.transform);
        // Each warning mark is a child of its spec button, so hiding a button also hides its mark.
        _state.warningSpeed = Warning("WarningSpeed", _state.speedButton.transform);
        _state.warningAcceleration = Warning("WarningAcceleration", _state.accelerationButton.transform);
        _state.warningHandling = Warning("WarningHandling", _state.handlingButton.transform);
        _state.trackSelector = Add<TrackSelector>("TrackSelector", _panel);
        // One shared set of stage buttons serves every tier. A tier with a shorter ladder uses
        // only the first ones.
        _state.trackSelector.stageButtons = new BoundingBoxButton[_maxStages];
        for (int i = 0; i < _maxStages; i++)
        {
            _state.trackSelector.stageButtons[i] = Button("Stage" + (i + 1), _state.trackSelector.transform);
        }
        _state.trackSelector.stageText = Add<BravoText>("StageText", _state.trackSelector.transform);
        _state.gobutton = Button("Go", _panel);
        _state.simulateButton = Button("Simulate", _panel);
        // Must run before the root is activated. It reads tierNodes[0], so the career definition
        // needs at least one tier.
        MenuTutorials(_menu);
        _root.SetActive(true);
    }

    /// <summary>
    /// Adds an exSprite under the parent and sets it to the atlas frame whose name matches _sprite.
    /// </summary>
    private static exSprite Sprite(string _name, Transform _parent, exAtlas _atlas, string _sprite)
    {
        exSprite _exSprite = Add<exSprite>(_name, _parent);
        _exSprite.SetSprite(_atlas, _atlas.GetIndexByName(_sprite));
        return _exSprite;
    }

    /// <summary>
    /// A spec's warning mark: shown where the player's car is weaker than the race's.
    /// </summary>
    private static GameObject Warning(string _name, Transform _parent)
    {
        // The mark is just a text object showing "!". Callers keep only its GameObject so they can
        // show or hide it.
        BravoText _mark = Add<BravoText>(_name, _parent);
        _mark.SetText("!");
        return _mark.gameObject;
    }
}
