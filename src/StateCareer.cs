/*
 * Drives the career screen of the main menu: a tier map, a side panel describing the chosen race,
 * and the buttons that start or simulate that race. Enter subscribes the handlers to the map, spec
 * buttons, track selector and go button, and Exit removes each of them. A map click runs
 * OnItemClicked, which records the race type and category and fills the panel through SetStageInfo
 * or SetStageBossInfo. For ladder races the panel then calls OnStageSelectionChanged, which sets
 * currentTrack, the handicap and the stat warnings. OnGoClicked reads those fields and the shared
 * Blackboard config to spend fuel and load the race scene.
 */
using System;
using ex2D;
using GameAnalyticsSDK;
using UnityEngine;

[Serializable]
public class StateCareer : MainMenuState
{
    /// <summary>
    /// Runs once before any Enter. It starts with the side panel hidden and opens on the highest
    /// tier the save has reached. The simulate shortcut is only wired in debug builds; in other
    /// builds its button is disabled.
    /// </summary>
    public override void Init(MenuState2 _owner)
    {
        base.Init(_owner);
        camera.transparencySortMode = TransparencySortMode.Orthographic;
        iconsCamera.transparencySortMode = TransparencySortMode.Orthographic;
        ShowContent(false);
        if (Debug.isDebugBuild)
        {
            simulateButton.onTouch += OnSimulateClicked;
        }
        else
        {
            simulateButton.gameObject.SetActive(false);
        }
        // OnTierChanged later overwrites this, so Enter reopens on whichever tier was last shown.
        currentTier = Blackboard.Instance.saveGame.careerProgression.GetHighestTier();
    }

    /// <summary>
    /// The subscriptions here must stay matched one for one with the removals in Exit. A C# event
    /// keeps duplicate handlers, so an Enter without a matching Exit would make every click fire
    /// twice.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        owner.bottomBar.gameObject.SetActive(false);
        owner.cameraManager.MoveToTarget(camera, 1f);
        // The icons camera is parented to the camera manager with a zero local offset, so it
        // follows the manager while this state is shown. Exit parents it back under this state's
        // camera.
        iconsCamera.transform.parent = owner.cameraManager.transform;
        iconsCamera.transform.localPosition = Vector3.zero;
        iconsCamera.transform.localRotation = Quaternion.identity;
        careerMap.onTierChanged += OnTierChanged;
        careerMap.onItemClicked += OnItemClicked;
        speedButton.onTouch += OnSpecClicked;
        accelerationButton.onTouch += OnSpecClicked;
        handlingButton.onTouch += OnSpecClicked;
        trackSelector.onSelectionChanged += OnStageSelectionChanged;
        gobutton.onTouch += OnGoClicked;
        // Subscriptions are added before the map is set to the stored tier, so currentTier decides
        // the tier the map opens on.
        careerMap.SetTier(currentTier, false);
        owner.barBottom.Hide();
    }

    public override void OnOptionClicked(int _idx, Transform _option)
    {
    }

    public override void OnBackClicked(BoundingBoxButton _button)
    {
        ChangeState(owner.stateMainMenu);
    }

    /// <summary>
    /// Called by the map when the shown tier changes. The header uses a one-based number: tier
    /// index 0 shows "TIER 1".
    /// </summary>
    public void OnTierChanged(int _tier)
    {
        SoundManager.Instance.Play2DSound(owner.changeTierSound);
        currentTier = _tier;
        tierText.SetText(LocalizationManager.getInstance().GetText("TIER") + " " + (_tier + 1));
        for (var i = 0; i < scrollDots.Length; i++)
        {
            // Only the dot whose index equals the tier gets the selected sprite, so scrollDots is
            // expected to have one entry per tier.
            scrollDots[i].SetSprite(scrollDots[i].atlas, scrollDots[i].atlas.GetIndexByName(_tier == i ? "tier_selected" : "tier_unselected"));
        }
        var locked = Blackboard.Instance.saveGame.careerProgression.GetTierProgression(_tier).locked;
        lockedText.gameObject.SetActive(locked);
        if (locked)
        {
            var txt = LocalizationManager.getInstance().GetText("TIER_LOCKED_TEXT");
            // Every "%" in the localized text is replaced with the tier index exactly as it
            // arrives.
            lockedText.SetText(txt.Replace("%", string.Empty + _tier));
        }
        // Any open race panel describes the previous tier, so it is hidden until a new item is
        // clicked.
        ShowContent(false);
    }

    /// <summary>
    /// Reached through the track selector, or directly from SetStageInfo. It reads currentTier and
    /// currentRaceCategory, so OnItemClicked must have set the category first. _idx must be a valid
    /// index into the ladder's races.
    /// </summary>
    public void OnStageSelectionChanged(int _idx)
    {
        var careerRaces = Blackboard.Instance.careerDef.tier[currentTier].tierRaces[(int)currentRaceCategory].ladderRaces;
        var playerSettings = TRN2Utils.GetCarSpecs(currentRaceCategory);
        currentTrack = _idx;
        // currentRaceVal in the save is kept equal to the selected stage.
        Blackboard.Instance.saveGame.currentRaceVal = currentTrack;
        rewardTxt.gameObject.SetActive(careerRaces.races[currentTrack].reward != 0);
        rewardTxt.SetText(string.Empty + careerRaces.races[currentTrack].reward);
        reward2Txt.gameObject.SetActive(careerRaces.races[currentTrack].reward2 != 0);
        reward2Txt.SetText(string.Empty + careerRaces.races[currentTrack].reward2);
        // The CPU settings of every race in the ladder are collected, not only the selected one,
        // because GetHandicap places the player along the whole ladder.
        var careerCarSettings = new Blackboard.RaceConfig.CPUSettings[careerRaces.races.Length];
        for (var i = 0; i < careerCarSettings.Length; i++)
        {
            careerCarSettings[i] = careerRaces.races[i].cpuSettings;
        }
        Blackboard.Instance.raceConfig.handicapSettings = GetHandicap(careerCarSettings, playerSettings, _idx);
        // This also stores the selected race's CPU in cpuWarningSettings, which the spec popup and
        // the OnDemand hard-race check read later.
        SetWarnings(playerSettings, careerCarSettings[_idx]);
    }

    /// <summary>
    /// Any button that is not one of the three spec buttons falls back to the Speed spec.
    /// </summary>
    public void OnSpecClicked(BoundingBoxButton _button)
    {
        var spec = CharacterPopUpSpec.Spec.Speed;
        if (_button == speedButton)
        {
            spec = CharacterPopUpSpec.Spec.Speed;
        }
        else if (_button == accelerationButton)
        {
            spec = CharacterPopUpSpec.Spec.Acceleration;
        }
        else if (_button == handlingButton)
        {
            spec = CharacterPopUpSpec.Spec.Handling;
        }
        var playerSettings = TRN2Utils.GetCarSpecs(currentRaceCategory);
        Blackboard.RaceConfig.CPUSettings cpu;
        // Uses cpuWarningSettings from the last SetWarnings call. On OnDemand builds stiffness is
        // quartered here, the same way SetWarnings compares it, so the popup and the warning icons
        // agree.
        if (BuildManager.Instance.GetTypeBuild() == TypeBuild.OnDemand)
        {
            cpu = new Blackboard.RaceConfig.CPUSettings(cpuWarningSettings.speed, cpuWarningSettings.accel, cpuWarningSettings.stiffness / 4f);
        }
        else
        {
            cpu = new Blackboard.RaceConfig.CPUSettings(cpuWarningSettings.speed, cpuWarningSettings.accel, cpuWarningSettings.stiffness);
        }
        // The first callback sends the player to the shop at the part that GetBestNextPiece picks
        // for this category. The second callback does nothing.
        CharacterPopUp.ShowCharacterSpecPopUp(CharacterPopUp.Character.Mechanic, "", spec, playerSettings, cpu, () =>
            {
                string area;
                int partIdx;
                TRN2Utils.GetBestNextPiece(currentRaceCategory, out area, out partIdx);
                owner.GoToShop(currentRaceCategory, area, partIdx);
            }, () =>
                {
                });
    }

    /// <summary>
    /// Levels 0 and 1 share the same marker sprite. Dots with index up to and including _level get
    /// it, and the rest get marker_0. For example, level 2 makes dots 0 to 2 show
    /// difficulty_marker_2 and later dots show difficulty_marker_0.
    /// </summary>
    public void SetDifficulty(int _level)
    {
        var spriteName = string.Empty;
        switch (_level)
        {
            case 0:
            case 1:
                spriteName = "difficulty_marker_1";
                break;
            case 2:
                spriteName = "difficulty_marker_2";
                break;
            case 3:
                spriteName = "difficulty_marker_3";
                break;
        }
        for (var i = 0; i < difficultyDots.Length; i++)
        {
            difficultyDots[i].SetSprite(difficultyDots[i].atlas, difficultyDots[i].atlas.GetIndexByName(i <= _level ? spriteName : "difficulty_marker_0"));
        }
    }

    /// <summary>
    /// Each warning icon is shown only when the player is strictly behind on that stat, because
    /// Approximately treats near-equal floats as equal. If the CPU as a whole is LessEqual to the
    /// player, all three icons are hidden, even if one stat is lower. Example: player speed 0.5
    /// against CPU 0.6 shows the speed warning, provided the overall LessEqual test fails.
    /// </summary>
    public void SetWarnings(Blackboard.RaceConfig.CPUSettings _player, Blackboard.RaceConfig.CPUSettings _cpu)
    {
        // The CPU is stored before any test, so later readers see the last race shown, whichever
        // branch is taken.
        cpuWarningSettings = _cpu;
        float stiffness;
        bool smallerThan;
        // OnDemand builds compare against a quarter of the CPU stiffness, both in the overall test
        // and for the handling icon.
        if (BuildManager.Instance.GetTypeBuild() == TypeBuild.OnDemand)
        {
            stiffness = cpuWarningSettings.stiffness / 4f;
            smallerThan = cpuWarningSettings.LessEqual(_player, stiffness);
        }
        else
        {
            stiffness = cpuWarningSettings.stiffness;
            smallerThan = cpuWarningSettings.LessEqual(_player);
        }
        if (smallerThan)
        {
            warningSpeed.SetActive(false);
            warningAcceleration.SetActive(false);
            warningHandling.SetActive(false);
        }
        else
        {
            warningSpeed.SetActive(_player.speed < cpuWarningSettings.speed && !Mathf.Approximately(_player.speed, cpuWarningSettings.speed));
            warningAcceleration.SetActive(_player.accel < cpuWarningSettings.accel && !Mathf.Approximately(_player.accel, cpuWarningSettings.accel));
            if (BuildManager.Instance.GetTypeBuild() == TypeBuild.OnDemand)
            {
                warningHandling.SetActive(_player.stiffness < stiffness && !Mathf.Approximately(_player.stiffness, stiffness));
            }
            else
            {
                warningHandling.SetActive(_player.stiffness < cpuWarningSettings.stiffness && !Mathf.Approximately(_player.stiffness, cpuWarningSettings.stiffness));
            }
        }
    }

    /// <summary>
    /// Entry point for map clicks. It stores the race type and category that OnGoClicked and
    /// OnSimulateClicked read later, shows the panel and moves the wave effect onto the clicked
    /// node.
    /// </summary>
    public void OnItemClicked(int _tier, Blackboard.ScenarioType _category, TierNode.ItemType _item, Transform _transform)
    {
        currentRaceType = _item;
        currentRaceCategory = _category;
        var loc = LocalizationManager.getInstance();
        ShowContent(true);
        wavesEffect.transform.position = _transform.transform.position;
        // A small fixed offset is added on x and z after copying the node's position.
        wavesEffect.transform.position += new Vector3(-0.05f, 0, 0.05f);
        switch (_item)
        {
            case TierNode.ItemType.Multiplayer:
            {
                // The multiplayer and daily rewards come from the highest tier reached, not from
                // the tier being viewed. Difficulty -1 hides the warnings and zero stages hides
                // the track selector.
                SetStageInfo("carrer_circle_icon_blue", "multiplayer_race_icon", loc.GetText("MULTIPLAYER_TITLE"), loc.GetText("MULTIPLAYER_INFO"), Blackboard.Instance.careerDef.tier[Blackboard.Instance.saveGame.careerProgression.GetHighestTier()].multiplayerReward, 0, -1, 0, 0);
                    break;
            }
            case TierNode.ItemType.DailyRace:
            {
                SetStageInfo("carrer_circle_icon_blue", "daily_race_icon", loc.GetText("DAILY_RACES_TITLE"), loc.GetText("DAILY_RACES_INFO"), Blackboard.Instance.careerDef.tier[Blackboard.Instance.saveGame.careerProgression.GetHighestTier()].dailyRacesReward, 0, -1, 0, 0);
                // Daily races always record "Daily_0" as the last race.
                Blackboard.Instance.saveGame.lastRaceReal = "Daily_0";
                break;
            }
            case TierNode.ItemType.Race:
            {
                var careerRaces = Blackboard.Instance.careerDef.tier[currentTier].tierRaces[(int)currentRaceCategory].ladderRaces.races;
                var playerSettings = TRN2Utils.GetCarSpecs(currentRaceCategory);
                var i = 0;
                // The loop leaves i at the last race index, or at 0 when the ladder has at most
                // one race.
                while (i + 1 < careerRaces.Length)
                {
                    ++i;
                }
                // The selected stage is the frontier stage, capped at the last race. With 5 races,
                // a raceSeriesStage of 2 gives 2, and a raceSeriesStage of 7 gives 4.
                i = Mathf.Min(i, Blackboard.Instance.saveGame.careerProgression.GetTierProgression(currentTier).Get(currentRaceCategory).raceSeriesStage);
                Blackboard.Instance.saveGame.lastRaceReal = "Race_" + i;
                Blackboard.Instance.saveGame.lastRaceVal = i;
                // currentTrack still holds the previous selection at this point. SetStageInfo then
                // calls OnStageSelectionChanged, which sets both currentTrack and currentRaceVal
                // to i.
                Blackboard.Instance.saveGame.currentRaceVal = currentTrack;
                // Both arrays are indexed by the category's integer value, so they only cover
                // categories 0 to 2, in this order.
                var stageSprites = new[] {"f1_race_icon", "offroad_race_icon", "boat_race_icon"};
                var titles = new[] {"F1_LADDER_TITLE", "OFFROAD_LADDER_TITLE", "BOAT_LADDER_TITLE"};
                // Ladder races pass a zero reward here because OnStageSelectionChanged writes the
                // selected race's own rewards over these labels.
                SetStageInfo("carrer_circle_icon_orange", stageSprites[(int)currentRaceCategory], loc.GetText(titles[(int)currentRaceCategory]), loc.GetText("F1_LADDER_INFO"), 0, 0, 3, careerRaces.Length, i);
                break;
            }
            case TierNode.ItemType.Boss:
            {
                SetStageBossInfo();
                break;
            }
            default:
            {
                // Unknown item types close the panel instead of showing stale data.
                ShowContent(false);
                break;
            }
        }
    }

    /// <summary>
    /// Play and Stop are called with true, so child particle systems start and stop along with the
    /// wave effect.
    /// </summary>
    public void ShowContent(bool _enable)
    {
        if (_enable)
        {
            wavesEffect.GetComponent<ParticleSystem>().Play(true);
        }
        else
        {
            wavesEffect.GetComponent<ParticleSystem>().Stop(true);
        }
        rightBarContent.SetActive(_enable);
    }

    /// <summary>
    /// Compares the summed stats of the CPU and the player. It gives floor(clamp((cpu - player +
    /// 0.2) / 0.1 - 0.1, 0, 3)). Equal sums give floor(1.9) = 1. A CPU 0.1 ahead gives 2. A CPU
    /// about 0.11 or more ahead gives 3. A player 0.2 or more ahead gives 0.
    /// </summary>
    private int GetDifficulty(Blackboard.ScenarioType _category, Blackboard.RaceConfig.CPUSettings _cpu)
    {
        var playerSettings = TRN2Utils.GetCarSpecs(_category);
        var playerValue = playerSettings.speed + playerSettings.accel + playerSettings.stiffness;
        var cpuValue = _cpu.speed + _cpu.accel + _cpu.stiffness;
        const float offset = .1f;
        var dif = Mathf.Clamp((cpuValue - playerValue + offset * 2) / offset - 0.1f, 0, 3);
        return Mathf.FloorToInt(dif);
    }

    /// <summary>
    /// The boss shown is the category's next unbeaten boss, bossStage, and it becomes currentTrack.
    /// bossStage must be a valid index into this tier's boss races.
    /// </summary>
    private void SetStageBossInfo()
    {
        currentTrack = Blackboard.Instance.saveGame.careerProgression.GetTierProgression(currentTier).Get(currentRaceCategory).bossStage;
        Blackboard.Instance.saveGame.lastRaceReal = "Boss_" + currentTrack;
        var careerBosses = Blackboard.Instance.careerDef.tier[currentTier].tierRaces[(int)currentRaceCategory].bossRaces.races;
        var playerSettings = TRN2Utils.GetCarSpecs(currentRaceCategory);
        // The boss handicap uses only this boss's CPU settings, not the ladder.
        Blackboard.Instance.raceConfig.handicapSettings = GetBossHandicap(careerBosses[currentTrack].cpuSettings, playerSettings);
        bossNode.SetActive(true);
        stageSprite.gameObject.SetActive(false);
        stageSpriteBG.SetSprite(stageSpriteBG.atlas, stageSpriteBG.atlas.GetIndexByName("carrer_circle_icon_red"));
        // Icons from an earlier click are removed before the new one is added. Unity's Destroy
        // takes effect at the end of the frame, so the old icon stays in the hierarchy until then.
        foreach (Transform child in bossPivot.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        var bossIcon = CharacterPopUp.GetBossSprite(currentRaceCategory, currentTier);
        bossIcon.transform.parent = bossPivot.transform;
        bossIcon.transform.localPosition = Vector3.zero;
        bossIcon.transform.localScale = Vector3.one;
        // The new boss icon and all its children are moved to the HUD layer.
        TRN2Utils.ChangeLayerRecursively(bossIcon.gameObject, LayerMask.NameToLayer("HUD"));
        var titles = new[] {"F1_BOSS_TITLE", "OFFROAD_BOSS_TITLE", "BOAT_BOSS_TITLE"};
        // The title shows one-based progress. For example, bossStage 1 of 3 bosses gives "...
        // 2/3".
        raceTitleTxt.SetText(LocalizationManager.getInstance().GetText(titles[(int)currentRaceCategory]) + " " + (currentTrack + 1) + "/" + careerBosses.Length);
        var descritions = new[] {"F1_BOSS_INFO", "F1_BOSS_INFO", "F1_BOSS_INFO"};
        raceDescriptionTxt.SetKey(LocalizationManager.getInstance().GetText(descritions[(int)currentRaceCategory]));
        rewardTxt.gameObject.SetActive(careerBosses[currentTrack].reward != 0);
        rewardTxt.SetText(string.Empty + careerBosses[currentTrack].reward);
        reward2Txt.gameObject.SetActive(careerBosses[currentTrack].reward2 != 0);
        reward2Txt.SetText(string.Empty + careerBosses[currentTrack].reward2);
        warningsNode.SetActive(true);
        SetWarnings(playerSettings, careerBosses[currentTrack].cpuSettings);
        // Bosses have no stage choice, so the track selector is hidden and currentTrack stays on
        // bossStage.
        trackSelector.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the panel for non-boss items. _difficulty -1 means no warnings and _numStages 0 means
    /// no track selector. When either is used, _selectedStage must index the current tier's ladder
    /// for currentRaceCategory.
    /// </summary>
    private void SetStageInfo(string _stageSpriteColor, string _stageSprite, string _raceTitle, string _raceDescription, int _reward, int _reward2, int _difficulty, int _numStages, int _selectedStage)
    {
        bossNode.SetActive(false);        
        stageSprite.gameObject.SetActive(true);
        stageSpriteBG.SetSprite(stageSpriteBG.atlas, stageSpriteBG.atlas.GetIndexByName(_stageSpriteColor));
        stageSprite.SetSprite(stageSprite.atlas, stageSprite.atlas.GetIndexByName(_stageSprite));
        raceTitleTxt.SetText(_raceTitle);
        raceDescriptionTxt.SetText(_raceDescription);
        rewardTxt.gameObject.SetActive(_reward != 0);
        rewardTxt.SetText(string.Empty + _reward);
        reward2Txt.gameObject.SetActive(_reward2 != 0);
        reward2Txt.SetText(string.Empty + _reward2);
        // The warnings computed here use the stage about to be selected below.
        warningsNode.SetActive(_difficulty != -1);
        if (_difficulty != -1)
        {
            var playerSettings = TRN2Utils.GetCarSpecs(currentRaceCategory);
            var raceCPUSettings = Blackboard.Instance.careerDef.tier[currentTier].tierRaces[(int)currentRaceCategory].ladderRaces.races[_selectedStage].cpuSettings;
            SetWarnings(playerSettings, raceCPUSettings);
        }
        trackSelector.gameObject.SetActive(_numStages > 0);
        if (_numStages > 0)
        {
            // The save's raceSeriesStage is passed as the third argument, next to the stage count
            // and the selection.
            trackSelector.SetNumStages(_numStages, _selectedStage, Blackboard.Instance.saveGame.careerProgression.GetTierProgression(currentTier).Get(currentRaceCategory).raceSeriesStage );
            // Called directly so the rewards, handicap and warnings are filled at once for the
            // default stage. This calls SetWarnings a second time with the same race.
            OnStageSelectionChanged(_selectedStage);
        }
    }

    /// <summary>
    /// Starts the race described by the panel, using currentRaceType, currentRaceCategory and
    /// currentTrack from the last map click and stage choice. Every branch except multiplayer and
    /// the default first checks the shared gas meter. If it is empty, only the fuel popup is shown.
    /// </summary>
    public void OnGoClicked(BoundingBoxButton _goButton)
    {
        var careerTier = Blackboard.Instance.careerDef.tier[currentTier];
        var playerSettings = TRN2Utils.GetCarSpecs(currentRaceCategory);
        switch (currentRaceType)
        {
            case TierNode.ItemType.Multiplayer:
                {
                    // Multiplayer skips the fuel check here and hands over to the async
                    // multiplayer state.
                    Blackboard.Instance.raceConfig.careerSettings.Set(currentTier, currentRaceType, currentTrack);
                    ChangeState(owner.stateAssynchMultiplayer);
                    break;
                }
            case TierNode.ItemType.DailyRace:
                {
                    if (Blackboard.Instance.gasMeter.GetNumUnits() > 0)
                    {
                        // Fuel is spent and the daily counter is saved before the circuit loads,
                        // so that progress is already stored.
                        Blackboard.Instance.gasMeter.Consume();
                        Blackboard.Instance.saveGame.careerProgression.dailyRacesInfo.Increase();
                        Blackboard.Instance.Save();
                        Blackboard.Instance.raceConfig.careerSettings.Set(currentTier, currentRaceType, currentTrack);
                        // Daily races use circuit index 0, not mirrored, with a fixed field of 8
                        // cars. LoadRandomCircuit then chooses the actual track.
                        Blackboard.Instance.raceConfig.Set(0, false, nLapsCarrer, 8, Blackboard.GameMode.Championship );
                        TRN2Utils.LoadRandomCircuit();
                        MenuState2.jumpToMap = true;
                    }
                    else
                    {
                        CharacterPopUp.ShowFuelPopUp(Blackboard.Instance.gasMeter, () =>
                        {                            
                        }, 0);
                    }
                    break;
                }
            case TierNode.ItemType.Race:
                {
                    if (Blackboard.Instance.gasMeter.GetNumUnits() > 0)
                    {
						if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState
                         == SaveGame.TutorialInfo.MaintutorialState.RacingSeries) {
							GameAnalytics.NewDesignEvent("Tutorial:20:PushComeOn_1");
							GameAnalytics.NewDesignEvent("Tutorial:21:StartLoading_4");
						}
                    
                        var careerRace = careerTier.tierRaces[(int)currentRaceCategory].ladderRaces.races[currentTrack];
                        // The CPU strength and career settings always come from the selected
                        // stage, even when the circuit is drawn from another race below.
                        Blackboard.Instance.raceConfig.cpuSettings = careerRace.cpuSettings;
                        Blackboard.Instance.raceConfig.careerSettings.Set(currentTier, currentRaceType, currentTrack);
                        // Get Random stage
                        if (currentTrack != Blackboard.Instance.saveGame.careerProgression.GetTierProgression(currentTier).Get(currentRaceCategory).raceSeriesStage)
                        {
                            // For a replay of an earlier stage, the circuits come from a random
                            // tier from 0 up to the current tier. They are drawn from a race below
                            // that tier's raceSeriesStage. Int Random.Range excludes its upper
                            // bound, which is why currentTier + 1 is used.
                            var randomTier = UnityEngine.Random.Range(0, currentTier+1);
                            var trackRandomRace = Blackboard.Instance.saveGame.careerProgression.GetTierProgression(randomTier).Get(currentRaceCategory).raceSeriesStage;
                            trackRandomRace = UnityEngine.Random.Range(0, trackRandomRace);
                            careerRace = Blackboard.Instance.careerDef.tier[randomTier].tierRaces[(int)currentRaceCategory].ladderRaces.races[trackRandomRace];
                        }
                    
                        // One circuit of the chosen race is picked at random. Its stage decides
                        // the circuit index, the mirroring and the scene to load.
                        var circuit = careerRace.circuits[UnityEngine.Random.Range(0, careerRace.circuits.Length)];
                        var stage = Blackboard.Instance.stagesDef2.GetStage(currentRaceCategory, circuit.stage);
						Blackboard.Instance.raceConfig.Set(stage.circuitIndex, circuit.mirrored, nLapsCarrer, nCarPerCarrer, Blackboard.GameMode.Championship);
                        var smallerThan = false;
                        if (BuildManager.Instance.GetTypeBuild() == TypeBuild.OnDemand)
                        {
                            // OnDemand builds test cpuWarningSettings with quartered stiffness.
                            // Other builds test careerRace, which after a replay draw is the
                            // randomly chosen race.
                            smallerThan = cpuWarningSettings.LessEqual(playerSettings, cpuWarningSettings.stiffness / 4f);
                        }
                        else
                        {
                            smallerThan = careerRace.cpuSettings.LessEqual(playerSettings);
                        }
                        // The hard-race popup only appears once the main tutorial is done. During
                        // the tutorial the race starts straight away.
                        if (!smallerThan &&                            
                            Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState
                                == SaveGame.TutorialInfo.MaintutorialState.Done)
                        {
                            
                            // The race config is already written at this point, whatever the
                            // player picks. Fuel is only spent on the Race option. Improve opens
                            // the shop and Cancel does nothing.
                            CharacterPopUp.ShowCharacterPopUp3Buttons(CharacterPopUp.Character.Mechanic, "MESSAGE_HARD_RACE_LADDER", "OPTION_IMPROVE", "OPTION_RACE", "OPTION_CANCEL", () =>
                                {
                                    string area;
                                    int idxPart;
                                    TRN2Utils.GetBestNextPiece(currentRaceCategory, out area, out idxPart);
                                    owner.GoToShop(currentRaceCategory, area, idxPart);
                                },
                                () =>
                                    {
                                        Blackboard.Instance.gasMeter.Consume();
                                        SceneLoader.LoadScene(stage.scene.ToString());
                                        MenuState2.jumpToMap = true;
                                    }, () =>
                                        {
                                        });
                        }
                        else
                        {
                            Blackboard.Instance.gasMeter.Consume();
                            SceneLoader.LoadScene(stage.scene.ToString());
                            MenuState2.jumpToMap = true;
                        }
                    }
                    else
                    {
                        CharacterPopUp.ShowFuelPopUp(Blackboard.Instance.gasMeter, () =>
                        {
                        }, 0);
                    }
                    
                    break;
                }
            case TierNode.ItemType.Boss:
                {
                    if (Blackboard.Instance.gasMeter.GetNumUnits() > 0)
                    {
                        // The boss raced is always the category's current bossStage, looked up
                        // again from the save, not read from currentTrack.
                        var careerBoss = careerTier.tierRaces[(int)currentRaceCategory].bossRaces.races[Blackboard.Instance.saveGame.careerProgression.GetTierProgression(currentTier).Get(currentRaceCategory).bossStage];
                        Blackboard.Instance.raceConfig.cpuSettings = careerBoss.cpuSettings;
                        Blackboard.Instance.raceConfig.careerSettings.Set(currentTier, currentRaceType, Blackboard.Instance.saveGame.careerProgression.GetTierProgression(currentTier).Get(currentRaceCategory).bossStage);
                        var stage = Blackboard.Instance.stagesDef2.GetStage(currentRaceCategory, careerBoss.circuit.stage);
                        // Boss races have 2 cars. After this call the first CPU car is renamed and
                        // given the boss car. The name key is built from the tier and the category
                        // number, for example tier 1 category 2 gives
                        // BOSS_MSG_TIER_1_CATEGORY_2_NAME.
                        Blackboard.Instance.raceConfig.Set(stage.circuitIndex, careerBoss.circuit.mirrored, nLapsCarrer, 2, Blackboard.GameMode.Championship);
                        Blackboard.Instance.raceConfig.CPUCars[0].name = LocalizationManager.getInstance().GetText("BOSS_MSG_TIER_" + currentTier + "_CATEGORY_" + (int)currentRaceCategory + "_NAME");
                        Blackboard.Instance.raceConfig.CPUCars[0].carConfig = TRN2Utils.GetBossCar(currentTier, currentRaceCategory);
                        // This public flag is rewritten on every boss start. It is true only in
                        // the Shop and Bosses tutorial states, which suppresses the hard-race
                        // popup there.
                        if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop ||
                            Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Bosses)
                        {
                            skipHardRaceWarning = true;
                        }
                        else
                        {
                            skipHardRaceWarning = false;
                        }
                        var smallerThan = false;
                        if (BuildManager.Instance.GetTypeBuild() == TypeBuild.OnDemand)
                        {
                            smallerThan = cpuWarningSettings.LessEqual(playerSettings, cpuWarningSettings.stiffness / 4f);
                        }
                        else
                        {
                            // Outside OnDemand builds the boss counts as easy only when its stat
                            // sum is strictly below the player's. Equal sums still trigger the
                            // warning.
                            smallerThan = careerBoss.cpuSettings.accel + careerBoss.cpuSettings.speed + careerBoss.cpuSettings.stiffness <
                        playerSettings.accel + playerSettings.speed + playerSettings.stiffness;
                        }
                        if (!smallerThan && !skipHardRaceWarning)
                        {
                            CharacterPopUp.ShowCharacterPopUp3Buttons(CharacterPopUp.Character.Mechanic, "MESSAGE_HARD_RACE", "OPTION_IMPROVE", "OPTION_RACE", "OPTION_CANCEL", () =>
                                {
                                    string area;
                                    int idxPart;
                                    TRN2Utils.GetBestNextPiece(currentRaceCategory, out area, out idxPart);
                                    owner.GoToShop(currentRaceCategory, area, idxPart);
                                },
                                () =>
                                    {
                                        Blackboard.Instance.gasMeter.Consume();
                                        SceneLoader.LoadScene(stage.scene.ToString());
                                        MenuState2.jumpToMap = true;
                                    }, () =>
                                        {
                                        });
                        }
                        else
                        {
                            Blackboard.Instance.gasMeter.Consume();
                            SceneLoader.LoadScene(stage.scene.ToString());
                            MenuState2.jumpToMap = true;
                        }
                    }
                    else
                    {
                        CharacterPopUp.ShowFuelPopUp(Blackboard.Instance.gasMeter, () =>
                        {
                        }, 0);
                    }
                    break;
                }
            default:
                {
                    CharacterPopUp.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "We are still working on this feature, sorry about that. Stay tunned for next builds!", () =>
                        {
                        }, 0);
                    break;
                }
        }
    }

    /// <summary>
    /// Debug-only shortcut, wired only in debug builds, that settles the shown race without driving
    /// it. Multiplayer uses its own gas meter. The outcome is a win when the race's CPU is
    /// LessEqual to the player.
    /// </summary>
    public void OnSimulateClicked(BoundingBoxButton _button)
    {
        var careerTier = Blackboard.Instance.careerDef.tier[currentTier];
        var playerSettings = TRN2Utils.GetCarSpecs(currentRaceCategory);
        var isMultiplayer = (currentRaceType == TierNode.ItemType.Multiplayer);
        var gasMeter = isMultiplayer ? Blackboard.Instance.multiplayerGasMeter : Blackboard.Instance.gasMeter;
        if (gasMeter.GetNumUnits() > 0)
        {
            gasMeter.Consume();
            // The rewards are read back from the panel labels. Every panel fill writes a number to
            // them, even when they are hidden.
            var reward = int.Parse(rewardTxt.GetText());
            var reward2 = int.Parse(reward2Txt.GetText());
            switch (currentRaceType)
            {
                case TierNode.ItemType.Multiplayer:
                    {
                        // Multiplayer changes no progress, but the parsed rewards are still paid
                        // below.
                        break;
                    }
                case TierNode.ItemType.DailyRace:
                    {
                        Blackboard.Instance.saveGame.careerProgression.dailyRacesInfo.Increase();
                        break;
                    }
                case TierNode.ItemType.Race:
                    {
                        if (careerTier.tierRaces[(int)currentRaceCategory].ladderRaces.races[currentTrack].cpuSettings.LessEqual(playerSettings))
                        {
                            var category = Blackboard.Instance.saveGame.careerProgression.GetTierProgression(currentTier).Get(currentRaceCategory);
                            // Progress advances only when the frontier stage itself is won.
                            // Winning an earlier stage leaves raceSeriesStage unchanged because of
                            // the Max with currentTrack + 1.
                            category.raceSeriesStage = Mathf.Max(category.raceSeriesStage, currentTrack+1);
                        }
                        else
                        {
                            reward = 0;
                            reward2 = 0;
                        }
                        break;
                    }
                case TierNode.ItemType.Boss:
                    {
                        // The boss is indexed by currentTrack, which SetStageBossInfo set to
                        // bossStage. A win moves on to the next boss.
                        if (careerTier.tierRaces[(int)currentRaceCategory].bossRaces.races[currentTrack].cpuSettings.LessEqual(playerSettings))
                        {
                            Blackboard.Instance.saveGame.careerProgression.GetTierProgression(currentTier).Get(currentRaceCategory).bossStage++;
                        }
                        else
                        {
                            reward = 0;
                            reward2 = 0;
                        }
                        break;
                    }
            }            
            Blackboard.Instance.saveGame.money += reward;
            Blackboard.Instance.saveGame.money2 += reward2;
            // The tier node is refreshed so the map shows the updated progress.
            careerMap.tierNodes[currentTier].Refresh();
            // The panel closes once every boss in the category is beaten, or once the daily race
            // index passes 2. Otherwise the same item is clicked again, so the panel shows the new
            // frontier stage or boss.
            if ((currentRaceType == TierNode.ItemType.Boss &&
                Blackboard.Instance.saveGame.careerProgression.GetTierProgression(currentTier).Get(currentRaceCategory).bossStage 
                >= Blackboard.Instance.careerDef.tier[currentTier].tierRaces[(int)currentRaceCategory].bossRaces.races.Length)
                ||
                (currentRaceType == TierNode.ItemType.DailyRace &&
                 Blackboard.Instance.saveGame.careerProgression.dailyRacesInfo.GetRaceIndex() > 2) )
            {
                ShowContent(false);
            }
            else
            {
                OnItemClicked(currentTier, currentRaceCategory, currentRaceType, _button.transform);
            }
            // Progress and money are saved after the panel is refreshed. The fuel for this
            // simulation was spent at the top.
            Blackboard.Instance.Save();
        }
        else
        {
            CharacterPopUp.ShowFuelPopUp(gasMeter, () =>
            {
            }, 0);
        }
    }

    /// <summary>
    /// Gives the mean of the three stats. For example, speed 0.6, accel 0.3 and stiffness 0.9 give
    /// 0.6.
    /// </summary>
    public static float HandicapToFloat(Blackboard.RaceConfig.CPUSettings _settings)
    {
        return (_settings.speed + _settings.accel + _settings.stiffness) / 3f;
    }

    /// <summary>
    /// Turns the player's position along the ladder into a target CPU index and an offset. A player
    /// whose average is clearly below the first race gets the fixed fallback of target 8 and offset
    /// 10.
    /// </summary>
    public static Blackboard.RaceConfig.HandicapSettings GetHandicap(Blackboard.RaceConfig.CPUSettings[] _racesCPU, Blackboard.RaceConfig.CPUSettings _playerSetttings, int _selectedIdx)
    {
        int targetCPUOut;
        float handicapOffsetOut;
        if (HandicapToFloat(_playerSetttings) < HandicapToFloat(_racesCPU[0]) && !Mathf.Approximately(HandicapToFloat(_playerSetttings), HandicapToFloat(_racesCPU[0])))
        {
            Debug.Log("Unable to calculate handicap");
            targetCPUOut = 8;
            handicapOffsetOut = 10f;
        }
        else
        {
            // step is the player's fractional position on the ladder, starting at the ladder
            // length for when every race from index 1 is LessEqual to the player. At the first
            // race the player does not beat, it interpolates between the averages of that race and
            // the one before it. For example, averages 0.4, 0.5 and 0.6 with a player average of
            // 0.55 give step = 1 + 0.05 / 0.1 = 1.5.
            float step = _racesCPU.Length;
            for (var i = 1; i < _racesCPU.Length; i++)
            {
                if (!_racesCPU[i].LessEqual(_playerSetttings))
                {
                    step = (i - 1f) + (HandicapToFloat(_playerSetttings) - HandicapToFloat(_racesCPU[i - 1])) / (HandicapToFloat(_racesCPU[i]) - HandicapToFloat(_racesCPU[i - 1]));
                    break;
                }
            }
            // When the player is at or beyond the selected stage, the race leader is targeted and
            // the offset goes further negative as the player's lead grows. For example, selected 1
            // with averages 0.55 against 0.5 gives -5 - 0.05 / 0.008 = -11.25.
            if (step > _selectedIdx || Mathf.Approximately(step, _selectedIdx))
            {
                targetCPUOut = 0;
                handicapOffsetOut = -5f - (HandicapToFloat(_playerSetttings) - HandicapToFloat(_racesCPU[_selectedIdx])) / 0.008f;
            }
            else
            {
                var CPUs = 4;
                
                // Each stage the player is behind counts as 4 CPU slots. For example, selected 2
                // and step 1.4 give 2.4, so the target is CPU 2 and the offset is 0.4 * 6 - 3 =
                // -0.6. The offset always lies in the range [-3, 3).
                var percentage = ((_selectedIdx - step) / (1f / CPUs));
                targetCPUOut = Mathf.FloorToInt(percentage);
                handicapOffsetOut = (percentage - targetCPUOut) * 6 - 3;
            }
        }        
        return new Blackboard.RaceConfig.HandicapSettings
        {
            targetCPU = targetCPUOut,
            handicapOffset = handicapOffsetOut,
            hardPathOffset = handicapOffsetOut,
            minHandicap = -0.3f,
            maxHandicap = 0.3f
        };
    }

    /// <summary>
    /// The boss handicap starts at -3 when the boss is LessEqual to the player, and at +3
    /// otherwise. It then shifts by the average gap divided by 0.008. For example, a player at 0.5
    /// against a boss at 0.54 gives 3 + 5 = 8. The clamps of plus or minus 0.4 are wider than the
    /// ladder's 0.3.
    /// </summary>
    public static Blackboard.RaceConfig.HandicapSettings GetBossHandicap(Blackboard.RaceConfig.CPUSettings _CPUsettings, Blackboard.RaceConfig.CPUSettings _playerSetttings)
    {
        var handicapOffsetOut = 10f;
        if (_CPUsettings.LessEqual(_playerSetttings))
        {
            handicapOffsetOut = -3f - (HandicapToFloat(_playerSetttings) - HandicapToFloat(_CPUsettings)) / 0.008f;
        }
        else
        {
            handicapOffsetOut = 3f - (HandicapToFloat(_playerSetttings) - HandicapToFloat(_CPUsettings)) / 0.008f;
        }
        var settings = new Blackboard.RaceConfig.HandicapSettings();
        settings.targetCPU = 0;
        settings.handicapOffset = handicapOffsetOut;
        settings.hardPathOffset = handicapOffsetOut;
        settings.minHandicap = -0.4f;
        settings.maxHandicap = 0.4f;
        return settings;
    }

    /// <summary>
    /// Reverses Enter: the menu camera and bars come back and every handler added in Enter is
    /// removed. The icons camera returns under this state's camera, and its local position is not
    /// reset.
    /// </summary>
    public override void Exit()
    {
        base.Exit();
        owner.bottomBar.gameObject.SetActive(true);
        owner.cameraManager.MoveToTarget(owner.menuCamera.GetComponent<Camera>(), 1f);
        iconsCamera.transform.parent = camera.transform;
        careerMap.onTierChanged -= OnTierChanged;
        careerMap.onItemClicked -= OnItemClicked;
        speedButton.onTouch -= OnSpecClicked;
        accelerationButton.onTouch -= OnSpecClicked;
        handlingButton.onTouch -= OnSpecClicked;
        trackSelector.onSelectionChanged -= OnStageSelectionChanged;
        gobutton.onTouch -= OnGoClicked;
        owner.barBottom.Show();
    }

    /// <summary>
    /// Laps for daily, ladder and boss races. nCarPerCarrer only sets the ladder field size, since
    /// daily races use 8 cars and bosses use 2.
    /// </summary>
    public int nLapsCarrer = 3;
    public int nCarPerCarrer = 6;
    #region Mono Behaviour
    public Camera camera;
    public Camera iconsCamera;
    public CareerMap careerMap;

    public BravoText tierText;
    /// <summary>
    /// Indexed by tier number in OnTierChanged.
    /// </summary>
    public exSprite[] scrollDots;
    public GameObject difficultyNode;
    public exSprite[] difficultyDots;
    public GameObject warningsNode;
    public GameObject warningSpeed;
    public GameObject warningAcceleration;
    public GameObject warningHandling;
    public BravoText lockedText;

    public BoundingBoxButton gobutton;

    public exSprite stageSpriteBG;
    public exSprite stageSprite;
    public GameObject bossNode;
    public Transform bossPivot;
    public BravoText raceTitleTxt;
    public BravoText raceDescriptionTxt;
    public BravoText rewardTxt;
    public BravoText reward2Txt;
    public TrackSelector trackSelector;
    public BoundingBoxButton simulateButton;

    public GameObject rightBarContent;

    public GameObject wavesEffect;
    #endregion

    #region Variables
    /// <summary>
    /// The tier whose races the panel and all the race lookups use.
    /// </summary>
    public int currentTier = 0;
    /// <summary>
    /// The type and category come from the last map click. currentTrack is a ladder stage index, or
    /// the boss index after a boss click.
    /// </summary>
    TierNode.ItemType currentRaceType;
    Blackboard.ScenarioType currentRaceCategory;
    int currentTrack;
    #endregion

    public bool skipHardRaceWarning = false;
    #region Spec Popup
    public BoundingBoxButton speedButton;
    public BoundingBoxButton accelerationButton;
    public BoundingBoxButton handlingButton;

    /// <summary>
    /// Holds the CPU from the last SetWarnings call. The spec popup and the OnDemand hard-race
    /// checks in OnGoClicked read it.
    /// </summary>
    private Blackboard.RaceConfig.CPUSettings cpuWarningSettings;
    #endregion
}
