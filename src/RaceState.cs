/*
 * Runs a single race scene from setup to results. Start picks the configured circuit, spawns CPU,
 * ghost and user cars on the grid, registers each with a LapCounter, and then enters a small state
 * machine: debug menu, countdown, race, pause, car reset and race end. Each nested state class
 * holds this component as its owner and reads or writes its fields directly. LapCounter callbacks
 * drive the end of a race: OnLapCompleted settles rewards, career progress and ghost files per
 * game mode, and asynchronous matches are settled through FinishAssynchMatch. Game-wide settings
 * and save data are read and written through Blackboard.Instance throughout.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/////////////////////////////////////////////////
// Controls the flow of one race:
//  - countdown
//  - in race
//  - pause
//  - race beaten
//  - race over
/////////////////////////////////////////////////
public class RaceState : MonoBehaviour
{
    /////////////////////////////////////////////////
    // Public
    /////////////////////////////////////////////////
    public GameObject countdownPrefab;
    public GameObject pauseMenuPrefab;
    public GameObject DisplayPrefab;
    public GameObject goalPrefab;
    /// <summary>
    /// Selects per-category behaviour: the AI look-ahead distance, the spec type for daily cars,
    /// reward tables indexed by (int)scenarioType, and whether off-track resets happen at all.
    /// </summary>
    public Blackboard.ScenarioType scenarioType;

    /// <summary>
    /// One entry per circuit in the scene. Only the entry at raceConfig.circuitIdx is activated and
    /// turned into circuit, and SetIACircuit indexes this array with the same index.
    /// </summary>
    public CircuitConf[] circuits;
    public AudioClip music;

    /// <summary>
    /// Filled in Start in grid order, so index i is also grid slot i. The handicap chain in
    /// SetRaceHandicap relies on that order. It is an empty array when no circuit was found.
    /// </summary>
    private GameObject[] carsCPU;
    /// <summary>
    /// Stays null while only ghosts are watched, so the code that touches the user car checks it
    /// first.
    /// </summary>
    public GameObject carUser;

    ////////////////////////////////////////
    // NAMES
    ///////////////////////////////////////

    public List<string> cpuNames;
    /// <summary>
    /// -1 means no starting name has been picked yet; otherwise it is one past the index getCPUName
    /// returned last.
    /// </summary>
    private int currentName = -1;

    /////////////////////////////////////////////////
    // Private
    /////////////////////////////////////////////////
    private FSM fsm;
    /// <summary>
    /// Public serializable state objects whose inspector fields, such as the debug menu prefab,
    /// come from the scene. Start calls Init on each one before any ChangeState.
    /// </summary>
    public StateCountdown stateCountdown;
    public StateRace stateRace;
    public StatePause statePause;
    public StateRaceEnd stateRaceEnd;
    public StateResetCar stateResetCar;
    public StateDebugMenu stateDebugMenu;

    /// <summary>
    /// Static, and set in Start from the active circuit's GameObject name; StateRaceEnd passes it
    /// to CriticalZoneManager analytics.
    /// </summary>
    private static string _currentCircuitName = string.Empty;

    /// <summary>
    /// Built from the active circuit's data. It stays null when circuitIdx matched no entry, and
    /// Start then creates no goal and no cars and enters no state.
    /// </summary>
    private Circuit circuit;
    /// <summary>
    /// Filled by CreateGhostPlayer in creation order. In WatchingResults, when both ghosts load,
    /// index 0 and index 1 are the ghosts of player 0 and player 1; in the other modes index 0 is
    /// the only ghost.
    /// </summary>
    private List<GhostPlayer> carsGhost = new List<GhostPlayer>();

    [HideInInspector]
    public Display display;
    /// <summary>
    /// Seconds since the countdown ended. StateRace.Execute adds to it, and so does
    /// StateRaceEnd.Execute after the finish, so cars that finish later still get later times.
    /// ResetRace sets it back to 0.
    /// </summary>
    private float raceTime;

    [HideInInspector]
    public LapCounter lapCounter;
	/// <summary>
	/// The user car's circuit percent, updated every race frame; it is static, so it can be read
	/// through the class.
	/// </summary>
	public static float racePercent;
    /// <summary>
    /// Lap data from the most recent OnLapCompleted call for any car. AnalyticsWinLose reports its
    /// position.
    /// </summary>
    private LapCounter.TargetData dataTemp;

    /////////////////////////////////////////////////
    // External methods
    /////////////////////////////////////////////////
    void Start()
    {
        // prevent holding brakes from campaign
        Blackboard.Instance.saveGame.brakesPressedval = 0;

        // On the lowest quality level every Water component is stripped. Its renderer gets a
        // cheaper shader looked up by name, and Destroy removes only the Water component, so the
        // mesh keeps rendering with the new shader.
        if(QualitySettings.GetQualityLevel() == 0)
        {
            Water[] waters = (Water[])FindObjectsOfType(typeof(Water));
            foreach(Water water in waters)
            {
                MeshRenderer mr = water.GetComponent<MeshRenderer>();
                mr.material.shader = Shader.Find("TRN2/SimpleWater");
                
                Destroy(water);
            }
        }



        // cambiar a TimeScaleIndependentUpdate  para los DOTWEEN
        Go.defaultUpdateType = GoUpdateType.TimeScaleIndependentUpdate;

        // delete residual cars
        UnityEngine.Object[] gameobjects = GameObject.FindObjectsOfType(typeof(GameObject));
        // Every GameObject carrying a Vehicle that is still in the scene is destroyed before any
        // new car is spawned.
        foreach (UnityEngine.Object o in gameobjects)
        {
            GameObject go = (GameObject)o;
            if (go.GetComponent<Vehicle>() != null)
            {
                Destroy(go);
            }
        }

        // activate correct circuit
        for (int i = 0; i < circuits.Length; i++)
        {
            // Only the entry matching circuitIdx is activated, and every other circuit root is
            // deactivated. When circuitIdx is out of range all of them end up inactive and circuit
            // stays null.
            if (i == Blackboard.Instance.raceConfig.circuitIdx)
            {
                circuits[i].gameObject.SetActive(true);
                RaceState._currentCircuitName = circuits[i].gameObject.name;

                circuit = new Circuit();
                circuit.Set(circuits[i].circuit);
            }
            else
            {
                circuits[i].gameObject.SetActive(false);
            }
        }

        // Create goal
        if (circuit != null)
        {
            // The goal is placed on the circuit's first point, facing from point 1 toward point 0.
            // A downward ray from there then moves it one unit past the surface it hits, that is
            // one unit below the ground. With no hit it stays at the point's height.
            GameObject go = GameObject.Instantiate(goalPrefab, circuit.GetPoint(0), Quaternion.LookRotation(circuit.GetPoint(0) - circuit.GetPoint(1))) as GameObject;

            Ray ray = new Ray(go.transform.position, Vector3.down);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit))
            {
                go.transform.position = ray.GetPoint(hit.distance + 1.0f);
            }
        }

        // The lap counter has to exist before any car is created, because the CPU, ghost and user
        // spawn paths all call AddTarget on it. Its two events send finished laps and off-track
        // cars back into this class.
        lapCounter = gameObject.AddComponent<LapCounter>();
        lapCounter.circuit = circuit;
        lapCounter.onLapCompleted += OnLapCompleted;
        lapCounter.onTargetOutOfCircuit += OnTargetOutOfCircuit;

        // delete residual race cameras
        RaceCamera camera = FindObjectOfType(typeof(RaceCamera)) as RaceCamera;
        if (camera != null)
        {
            Destroy(camera.gameObject);
        }

        // setup display
        display = FindObjectOfType(typeof(Display)) as Display;
        // display has to be found or created before the states are initialised, because
        // StateRaceEnd.Init calls display.rankings.SetButtons.
        if (display == null)
        {
            display = GameObject.Instantiate<GameObject>(DisplayPrefab).GetComponent<Display>();
        }

        // create fsm
        fsm = gameObject.AddComponent<FSM>();
        stateCountdown.Init(this);
        stateRace.Init(this);
        statePause.Init(this);
        stateRaceEnd.Init(this);
        stateResetCar.Init(this);
        stateDebugMenu.Init(this);

        // Create players
        int userIdx = 0;
        if (circuit != null)
        {
            // cpu
            carsCPU = new GameObject[Blackboard.Instance.raceConfig.CPUCars.Length];
            for (int i = 0; i < carsCPU.Length; ++i)
            {
                // A CPU entry without a car config gets a randomly built car. Random.Range with
                // ints excludes the upper bound, so both random arguments are 0 to 3.
                if (Blackboard.Instance.raceConfig.CPUCars[i].carConfig == null)
                {
                    carsCPU[i] = TRN2Utils.CreateCar(scenarioType, UnityEngine.Random.Range(0, 4), UnityEngine.Random.Range(0, 4), 0);
                }
                else
                {
                    carsCPU[i] = TRN2Utils.CreateCar(scenarioType, Blackboard.Instance.raceConfig.CPUCars[i].carConfig, true);
                }

                // A null or empty configured name falls back to getCPUName, which cycles through
                // cpuNames.
                if (Blackboard.Instance.raceConfig.CPUCars[i].name == null || Blackboard.Instance.raceConfig.CPUCars[i].name == string.Empty)
                {
                    carsCPU[i].name = getCPUName();
                }
                else
                {
                    carsCPU[i].name = Blackboard.Instance.raceConfig.CPUCars[i].name;
                }

                // Each CPU gets an AI driver on the circuit's AI paths, grid slot i, a lap-counter
                // entry, and the shared speed, acceleration and stiffness from
                // raceConfig.cpuSettings.
                CarIA ia = carsCPU[i].AddComponent<CarIA>();
                SetIACircuit(ia);
                SetTransformOnGoalPos(carsCPU[i].transform, i);
                lapCounter.AddTarget(carsCPU[i].transform);

                IVehicle carIVehicle = carsCPU[i].GetComponent<IVehicle>();
                TRN2Utils.SetupCar(carIVehicle, scenarioType, Blackboard.Instance.raceConfig.cpuSettings.speed,
                    Blackboard.Instance.raceConfig.cpuSettings.accel, Blackboard.Instance.raceConfig.cpuSettings.stiffness);
            }
        }
        else
        {
            carsCPU = new GameObject[0];
        }

        if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.Championship)
        {
            userIdx = carsCPU.Length;
        }

        if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.TimeTrial)
        {
            // cpu
            userIdx = carsCPU.Length;

            // ghost if exists
            if (GhostPlayer.Exists(TRN2Utils.GetGhostPath()))
            {
                GameObject ghost = CreateGhostPlayer(GhostData.Load(TRN2Utils.GetGhostPath()));
                display.rankings.raceResults.AddRank(ghost.name, ghost.GetComponent<GhostPlayer>().info.raceTime);
            }
        }

        if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.VsAsynch)
        {
            Match match = Blackboard.Instance.assynchMatchInfo.match;
            userIdx = TRN2Utils.GetAssynchPlayerIdx();
            string message = string.Empty;

            ///////////////////////////////
            // ARBITER GAME STARTED
            ///////////////////////////////
            statePause.pauseMenu.retryButton.gameObject.SetActive(false);

            // The match state decides what this race is: replaying both recorded ghosts, racing
            // against the opponent's ghost, or recording a run for the opponent.
            switch (Blackboard.Instance.assynchMatchInfo.match.RaceState)
            {
                case Match.MatchState.WatchingResults:
                    // no user car just watch ghosts!
                    userIdx = -1;
                    GameObject[] ghosts = new GameObject[] { CreateGhostPlayer(GhostData.LoadFromBase64String(match.solvedRace.ghost0URL)),
                          CreateGhostPlayer(GhostData.LoadFromBase64String(match.solvedRace.ghost1URL)) };

                    // Names, markers and ranks are set only when both ghosts loaded. The loop
                    // copies i into index so each asynchronous name callback writes to its own
                    // ghost. The local player's ghost gets a white marker and the other one a gray
                    // marker.
                    if (ghosts[0] != null && ghosts[1] != null)
                    {
                        for (int i = 0; i < 2; ++i)
                        {
                            int index = i;
                            match.GetPlayer(index).user.GetUserName(true, (string userName) =>
                            {
                                ghosts[index].name = userName;
                                display.ghostMarkers[index] = display.CreateCarMarker(ghosts[index].transform, userName, TRN2Utils.GetAssynchPlayerIdx() == index ? Color.white : Color.gray);
                                display.rankings.raceResults.AddRank(ghosts[index].name, ghosts[index].GetComponent<GhostPlayer>().info.raceTime);
                            });
                        }

                        // The camera is pointed at the opponent's ghost one frame later.
                        TRN2Utils.DoOnNextFrame(this, () =>
                        {
                            display.SetTarget(ghosts[TRN2Utils.GetAssynchOpponentIdx()].transform);
                        });
                    }

                    message = LocalizationManager.getInstance().GetText("ASSYNCH_WATCHING_RESULT");
                    display.ShowAssynchMultiplayerMessage(message);
                    break;
                case Match.MatchState.RaceAgainstOpponent:
                    // Only the opponent's ghost is loaded here. When its user name arrives, the
                    // ghost is renamed, marked gray and ranked with its recorded time, and the %
                    // placeholder in the localized message is replaced with that name.
                    int idx = TRN2Utils.GetAssynchOpponentIdx();
                    GameObject ghost = CreateGhostPlayer(GhostData.LoadFromBase64String(match.solvedRace.GetGhost(idx)));
                    if (ghost != null)
                    {
                        match.GetPlayer(idx).user.GetUserName((string userName) =>
                        {
                            ghost.name = userName;
                            display.CreateCarMarker(ghost.transform, userName, Color.gray);
                            display.rankings.raceResults.AddRank(ghost.name, ghost.GetComponent<GhostPlayer>().info.raceTime);

                            message = LocalizationManager.getInstance().GetText("ASSYNCH_RACE_AGAINST");
                            message = message.Replace("%", userName);
                            display.ShowAssynchMultiplayerMessage(message);
                        });

                        Match matchCopy = Match.Decode(match.Encode());
                        matchCopy.solvedRace = new Match.RaceData(string.Empty, 0, null, null);
                        matchCopy.onGoingRace = new Match.RaceData(string.Empty, 0, null, null);
                        matchCopy.GetPlayer(TRN2Utils.GetAssynchOpponentIdx()).score++;

                        LoadingPopUp synchronizingLoading = TRN2Utils.ShowMiniLoadingPopUp("SAVING");
                    }
                    break;
                case Match.MatchState.RecordingRaceForOpponent:
                    User opponent = match.GetPlayer(TRN2Utils.GetAssynchOpponentIdx()).user;
                    // The name request and its message are skipped when the opponent has no
                    // objectId.
                    if (!String.IsNullOrEmpty(opponent.objectId))
                    {
                        opponent.GetUserName((string userName) =>
                        {
                            message = LocalizationManager.getInstance().GetText("ASSYNCH_RECORDING_RACE");
                            message = message.Replace("%", userName);
                            display.ShowAssynchMultiplayerMessage(message);
                        });
                    }
                    break;
            }
            ///////////////////////////////
            // ARBITER GAME FINISHED
            ///////////////////////////////
        }

        // ResetRace runs before the user car exists, so it only freezes the CPUs, resets their AI
        // and zeroes raceTime. The CPUs stay kinematic until the countdown's Exit.
        ResetRace();

        // create player
        if (circuit != null)
        {
            if (userIdx != -1)
            {
                // A daily race gets a random-spec car. Any other race builds the saved car and
                // tunes it from the specs of the parts selected for this category.
                if (Blackboard.Instance.raceConfig.careerSettings.tierItem == TierNode.ItemType.DailyRace)
                {
                    carUser = CreateDailyRacesCar();
                }
                else
                {
                    carUser = TRN2Utils.CreateSavedCar(scenarioType);
                    Blackboard.RaceConfig.CPUSettings newSpec = TRN2Utils.GetCarSpecs(scenarioType, Blackboard.Instance.saveGame.selectedPart.GetParts(scenarioType));
                    TRN2Utils.SetupCar(carUser.GetComponent<IVehicle>(), scenarioType, newSpec.speed, newSpec.accel, newSpec.stiffness);
                }
                // The car is placed on its grid slot first. SetupUserCar then renames it,
                // registers it with the lap counter and applies the handicap, which reads the lap
                // data of the CPU cars registered above.
                SetTransformOnGoalPos(carUser.transform, userIdx);
                SetupUserCar(carUser);

                Blackboard.RaceConfig.CareerSettings _careerSettings = Blackboard.Instance.raceConfig.careerSettings;
                // With ignoreCareerSettings the race goes to the debug menu instead of the
                // countdown. With career settings in use, the countdown is entered only when the
                // tutorial state is not NOT_STARTED. A boss race first shows the boss start pop-up
                // and enters the countdown when it is dismissed, sending Bosses and Shop tutorial
                // events both when the pop-up is shown and when it is dismissed.
                if (!_careerSettings.ignoreCareerSettings)
                {
                    // Career tutorial info
                    if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState != SaveGame.TutorialInfo.MaintutorialState.NOT_STARTED)
                    {
                        if (_careerSettings.tierItem == TierNode.ItemType.Boss)
                        {
                            if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Bosses)
                            {
                                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:44:ShowPopUpBoss_2");
                            }
                            else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
                            {
                                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:88:ShowPopUpBoss_3");
                            }

                            CharacterPopUp.ShowBossPopUp(
                                scenarioType,
                                _careerSettings.tier,
                                "BOSS_MSG_TIER_" + _careerSettings.tier + "_CATEGORY_" + ((int)scenarioType) + "_RACE_" + _careerSettings.raceIdx + "_START",
                                new TRN2PopUp.OnPopUpDismissed(() =>
                                {
                                    if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Bosses)
                                    {
                                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:45:PushPopUpBoss_2");
                                    }
                                    else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
                                    {
                                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:89:PushPopUpBoss_2");
                                    }

                                    fsm.ChangeState(stateCountdown);
                                })
                            );
                        }
                        else
                        {
                            fsm.ChangeState(stateCountdown);
                        }
                    }
                }
                else
                {
                    fsm.ChangeState(stateDebugMenu);
                }
            }
            else
            {
                // With no user car, as when watching results, the countdown starts at once and a
                // replay start event is sent.
                fsm.ChangeState(stateCountdown);
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Start_race:replay:Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx);
            }
        }
        if (music != null)
        {
            MusicManager.Instance.Play(music);
        }
    }

    /// <summary>
    /// Builds a car that replays recorded GhostData and returns its GameObject. Null data returns
    /// null, and the callers in Start check the result before using it.
    /// </summary>
    public GameObject CreateGhostPlayer(GhostData _info)
    {
        if (_info == null)
        {
            return null;
        }

        GameObject ghostCar = TRN2Utils.CreateCar(scenarioType, _info.carData, true);
        ghostCar.name = "Ghost";
        ghostCar.GetComponent<Rigidbody>().isKinematic = true;

        // setup layers on ghost and disable collisions
        Collider[] cols = ghostCar.GetComponentsInChildren<Collider>();
        for (int j = 0; j < cols.Length; ++j)
        {
            cols[j].gameObject.layer = LayerMask.NameToLayer("Ghost");
        }

        // avoid collision sound
        SimpleCar simpleCar = ghostCar.GetComponent<SimpleCar>();
        if (simpleCar != null)
        {
            simpleCar.squidSound = null;
        }

        // A trail effect loaded from Resources is parented to the ghost, 0.3 units behind its
        // origin and aligned with its rotation.
        GameObject tex = GameObject.Instantiate(Resources.Load("GhostTrail")) as GameObject;
        tex.transform.parent = ghostCar.transform;
        tex.transform.position = ghostCar.transform.position - ghostCar.transform.forward * 0.3f;
        tex.transform.rotation = ghostCar.transform.rotation;

        GhostPlayer ghostPlayer = ghostCar.AddComponent<GhostPlayer>();
        ghostPlayer.target = ghostCar.transform;
        carsGhost.Add(ghostPlayer);
        ghostPlayer.Set(_info);
        ghostPlayer.paused = true; // will be unpaused when countdown ends

        // The ghost also gets an AI driver, disabled while the recording plays. When the replay is
        // done, the AI takes over: physics and all colliders are turned back on, and the rigidbody
        // starts with the replay's final velocity, so the car keeps going instead of stopping. In
        // VsAsynch the end of a replay also ends the match with no winner and an infinite time.
        CarIA ia = ghostCar.AddComponent<CarIA>();
        SetIACircuit(ia);
        ia.controEnabled = false;
        ghostPlayer.onGhostPlayDone += delegate ()
        {
            ia.controEnabled = true;
            ghostCar.GetComponent<Rigidbody>().isKinematic = false;
            ghostCar.GetComponent<Rigidbody>().velocity = ghostPlayer.GetFinalSpeed();
            Collider[] cols2 = ghostCar.GetComponentsInChildren<Collider>();
            foreach (Collider col in cols2)
            {
                col.enabled = true;
            }
            if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.VsAsynch)
            {
                FinishAssynchMatch(null, Mathf.Infinity);
            }
        };

        // Registering the ghost with the lap counter means its laps also reach OnLapCompleted.
        // There its final lap is not ranked, but it can end a TimeTrial or asynchronous race.
        lapCounter.AddTarget(ghostCar.transform);

        return ghostCar;
    }

    /// <summary>
    /// Gives a CarIA two paths from the active circuit's data. With at least one AI path, the hard
    /// path follows the first one and the easy path is that path projected onto the main circuit.
    /// With no AI paths, both follow the main circuit.
    /// </summary>
    private void SetIACircuit(CarIA _ia)
    {
        _ia.easyCircuit = new Circuit();
        _ia.hardCircuit = new Circuit();
        if (circuits[Blackboard.Instance.raceConfig.circuitIdx].iaPaths.Length > 0)
        {
            _ia.hardCircuit.Set(circuits[Blackboard.Instance.raceConfig.circuitIdx].iaPaths[0]);
            _ia.easyCircuit.SetFromProjection(circuits[Blackboard.Instance.raceConfig.circuitIdx].iaPaths[0], circuits[Blackboard.Instance.raceConfig.circuitIdx].circuit);
        }
        else
        {
            _ia.hardCircuit.Set(circuits[Blackboard.Instance.raceConfig.circuitIdx].circuit);
            _ia.easyCircuit.Set(circuits[Blackboard.Instance.raceConfig.circuitIdx].circuit);
        }

        // nextPointDist is 0.45 for DIRT and F1 and 0.75 for WATER. Any other category keeps the
        // CarIA's own value and only logs a message.
        switch (scenarioType)
        {
            case Blackboard.ScenarioType.DIRT:
                _ia.nextPointDist = 0.45f;
                break;
            case Blackboard.ScenarioType.F1:
                _ia.nextPointDist = 0.45f;
                break;
            case Blackboard.ScenarioType.WATER:
                _ia.nextPointDist = 0.75f;
                break;
            default:
                Debug.Log("Undefined nextPointDist for IA");
                break;
        }
    }

    /// <summary>
    /// Sends seven design events. Their names share one prefix built from the given label, the
    /// highest tier, lastRaceReal, the scene name and the circuit index. Their values are the
    /// position from the last lap data (sent as stored, without the +1 used for display), raceTime,
    /// nitro coins, total coins, overtake coins, drift coins and the brake count. Nothing is sent
    /// when the display's current target has no VehicleFeedback.
    /// </summary>
    private void AnalyticsWinLose(string winLose)
    {
        VehicleFeedback feedBack = display.target.GetComponent<VehicleFeedback>();

        if (feedBack != null)
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(winLose + "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx + ":Position", dataTemp.position);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(winLose + "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx + ":Time", raceTime);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(winLose + "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx + ":Nitros", feedBack.nitroCoins);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(winLose + "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx + ":Coins", (feedBack.driftCoins + feedBack.nitroCoins + feedBack.overtakeCoins));
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(winLose + "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx + ":Advancement", feedBack.overtakeCoins);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(winLose + "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx + ":Skid", feedBack.driftCoins);
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(winLose + "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx + ":Brakes", Blackboard.Instance.saveGame.brakesPressedval);
        }
    }

    /// <summary>
    /// LapCounter calls this each time any target finishes a lap, passing the number of the lap
    /// just completed. It stores the data for analytics, sends tutorial lap events for the user,
    /// and on the final lap settles that car's finish according to the game mode.
    /// </summary>
    public void OnLapCompleted(LapCounter.TargetData _data, int _nLaps)
    {
        dataTemp = _data;

        //////////////////
        // Analytics
        //////////////////
        if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.RacingSeries)
        {
            // The user's car is recognised by the name "You" that SetupUserCar gives it. Positions
            // are sent one-based, so position 0 becomes Position_1, and only laps 1 to 3 send an
            // event.
            if (_data.target.name == "You")
            {
                switch (_nLaps)
                {
                    case 1:
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:24:Race_2_EndLap_1:Position_" + (_data.position + 1));
                        break;
                    case 2:
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:25:Race_2_EndLap_2:Position_" + (_data.position + 1));
                        break;
                    case 3:
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:26:EndRace_2:Position_" + (_data.position + 1));
                        break;
                }
            }
        }
        else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Bosses)
        {
            if (_data.target.name == "You")
            {
                switch (_nLaps)
                {
                    case 1:
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:48:Race_3_EndLap_1:Position_" + (_data.position + 1));
                        break;
                    case 2:
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:49:Race_3_EndLap_2:Position_" + (_data.position + 1));
                        break;
                    case 3:
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:50:EndRace_3:Position_" + (_data.position + 1));
                        break;
                }
            }
        }
        else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
        {
            if (_data.target.name == "You")
            {
                switch (_nLaps)
                {
                    case 1:
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:92:Race_4_EndLap_1:Position_" + (_data.position + 1));
                        break;
                    case 2:
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:93:Race_4_EndLap_2:Position_" + (_data.position + 1));
                        break;
                    case 3:
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:94:EndRace_4:Position_" + (_data.position + 1));
                        break;
                }
            }
        }

        // Only the lap equal to raceConfig.nLaps counts as a finish; earlier laps end the method
        // here.
        if (_nLaps == Blackboard.Instance.raceConfig.nLaps)
        {
            GhostPlayer ghost = _data.target.GetComponent<GhostPlayer>();

            // Ghost times were already ranked when each ghost was created, so only real cars are
            // added here, with the current raceTime.
            if (ghost == null)
            {
                display.rankings.raceResults.AddRank(_data.target.name, raceTime);
            }

            // NOTE: Keep weel disabled to avoid sound fx on crashes
            TRN2Utils.DisableComponent<WheelController>(_data.target.gameObject);
            TRN2Utils.DisableComponent<FingerFollow>(_data.target.gameObject);
            TRN2Utils.DisableComponent<TurnController>(_data.target.gameObject);

            CarIA ia = _data.target.GetComponent<CarIA>();
            if (ia != null && !ia.controEnabled)
            {
                ia.controEnabled = true; // let the car finish
            }

            // Avoid crashes on GPS accuracy periods after finishing
            TRN2Utils.DisableComponent<VehicleFeedback>(_data.target.gameObject);

            GhostRecorder ghostRecorder = _data.target.GetComponent<GhostRecorder>();
            if (ghostRecorder != null)
            {
                // A finished car's recorder is paused, so no frames after the finish line are
                // recorded.
                ghostRecorder.paused = true;
            }

            if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.Championship)
            {
                // Only the car the display follows, normally the user car, gets rewards, progress
                // and the results screen. A CPU finish ends after the component changes above.
                if (_data.target == display.target)
                {
                    int money = 0;
                    int money2 = 0;

                    // Rewards and progress come from the career tables only when career settings
                    // are in use. Otherwise money stays 0 and only the coins collected in the race
                    // are paid.
                    if (Blackboard.Instance.raceConfig.careerSettings.ignoreCareerSettings == false)
                    {
                        Blackboard.RaceConfig.CareerSettings _careerSettings = Blackboard.Instance.raceConfig.careerSettings;
                        CareerDef.Tier _tier = Blackboard.Instance.careerDef.tier[_careerSettings.tier];

                        switch (Blackboard.Instance.raceConfig.careerSettings.tierItem)
                        {
                            case TierNode.ItemType.Race:
                                        // A normal race pays its two rewards for positions 0 to 2.
                                        // It counts as a replay when currentRaceVal is below
                                        // lastRaceVal, and that choice sets the analytics label.
                                        if(_data.position < 3)
                                        {
                                            money = _tier.tierRaces[(int)scenarioType].ladderRaces.races[_careerSettings.raceIdx].reward;
                                            money2 = _tier.tierRaces[(int)scenarioType].ladderRaces.races[_careerSettings.raceIdx].reward2;

                                            //Analytics
                                            Blackboard.Instance.saveGame.replay = true;
                                            if (Blackboard.Instance.saveGame.currentRaceVal < Blackboard.Instance.saveGame.lastRaceVal)
                                            {
                                                AnalyticsWinLose("Win_race:replay:");

                                            }
                                            else
                                            {
                                                AnalyticsWinLose("Win_race:first_time:");
                                                Blackboard.Instance.saveGame.firstLose = true;
                                            }

                                            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier(), Blackboard.Instance.saveGame.lastRaceReal);
                                        }
                                        else
                                        {
                                            // On a loss, firstLose chooses the label. A replay
                                            // sets the flag and is reported as replay. A loss at
                                            // the current race with the flag false is reported as
                                            // other_time. Any other case is reported as first_time
                                            // and clears the flag.
                                            if (Blackboard.Instance.saveGame.currentRaceVal < Blackboard.Instance.saveGame.lastRaceVal)
                                            {
                                                Blackboard.Instance.saveGame.firstLose = true;
                                            }

                                            if (Blackboard.Instance.saveGame.currentRaceVal < Blackboard.Instance.saveGame.lastRaceVal && Blackboard.Instance.saveGame.firstLose == true)
                                            {
                                                AnalyticsWinLose("Lose_race:replay:");
                                            }
                                            else if (Blackboard.Instance.saveGame.currentRaceVal == Blackboard.Instance.saveGame.lastRaceVal && Blackboard.Instance.saveGame.firstLose == false)
                                            {
                                                AnalyticsWinLose("Lose_race:other_time:");
                                            }
                                            else
                                            {
                                                AnalyticsWinLose("Lose_race:first_time:");
                                                Blackboard.Instance.saveGame.firstLose = false;
                                            }


                                            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier().ToString(), Blackboard.Instance.saveGame.lastRaceReal);
                                        }

                                        SaveGame.CareerProgression.TierProgression.CategoryProgression _categoryProgression = Blackboard.Instance.saveGame.careerProgression.GetTierProgression(_careerSettings.tier).Get(scenarioType);

                                        // The series stage advances only when this race is the
                                        // current stage and the car finished in the top three, so
                                        // replaying an earlier race leaves it unchanged.
                                        if (_careerSettings.raceIdx == _categoryProgression.raceSeriesStage)
                                        {
                                            if (_data.position <= 2)
                                            {
                                                _categoryProgression.raceSeriesStage++;
                                            }

                                        }
                                break;

                            case TierNode.ItemType.Boss:
                                // A boss race pays only for first place, which also advances
                                // bossStage. StateRaceEnd later compares bossStage with raceIdx to
                                // pick the win or the lose pop-up.
                                if (_data.position == 0)
                                {
                                    money = _tier.tierRaces[(int)scenarioType].bossRaces.races[_careerSettings.raceIdx].reward;
                                    money2 = _tier.tierRaces[(int)scenarioType].bossRaces.races[_careerSettings.raceIdx].reward2;

                                    //Analytics
                                    AnalyticsWinLose("Win_race:first_time:");
                                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier(), Blackboard.Instance.saveGame.lastRaceReal); 

                                    Blackboard.Instance.saveGame.careerProgression.GetTierProgression(_careerSettings.tier).Get(scenarioType).bossStage++;
                                }
                                else
                                {
                                    //Analytics
                                    if (Blackboard.Instance.saveGame.firstBossRace == false)
                                    {
                                        AnalyticsWinLose("Lose_race:other_time:");
                                    }
                                    else
                                    {

                                        AnalyticsWinLose("Lose_race:first_time:");
                                        Blackboard.Instance.saveGame.firstBossRace = false;
                                    }


                                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier().ToString(), Blackboard.Instance.saveGame.lastRaceReal);
                                }

                                break;

                            case TierNode.ItemType.DailyRace:
                                // A daily race pays positions 0 to 2 with the daily reward of the
                                // highest tier reached. firstWinDaily and firstLoseDaily each
                                // label one event as first_time before being cleared.
                                if (_data.position < 3)
                                {
                                    money = Blackboard.Instance.careerDef.tier[Blackboard.Instance.saveGame.careerProgression.GetHighestTier()].dailyRacesReward;

                                    //Analytics
                                    if (Blackboard.Instance.saveGame.firstWinDaily == true)
                                    {
                                        AnalyticsWinLose("Win_race:first_time:");
                                        Blackboard.Instance.saveGame.firstWinDaily = false;
                                    }
                                    else
                                    {
                                        AnalyticsWinLose("Win_race:other_time:");
                                    }

                                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier().ToString(), "Daily_00");
                                }
                                else
                                {
                                    //Analytics
                                    if (Blackboard.Instance.saveGame.firstLoseDaily == true)
                                    {
                                        AnalyticsWinLose("Lose_race:first_time:");
                                        Blackboard.Instance.saveGame.firstLoseDaily = false;
                                    }
                                    else
                                    {
                                        AnalyticsWinLose("Lose_race:other_time:");
                                    }

                                    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier().ToString(), "Daily_00");
                                }

                                // A free gacha round is added whenever dailyRaceIndex is 3 or
                                // more, whether the race was won or lost.
                                if (Blackboard.Instance.saveGame.careerProgression.dailyRacesInfo.dailyRaceIndex >= 3)
                                {
                                    Blackboard.Instance.saveGame.gachaFreeRounds++;
                                }
                                    
                                break;
                        }

                        // The career reward is split by finishing place: a reward of 300 pays 300
                        // for first, 150 for second and 100 for third. money2 is not divided. A
                        // boss pays only place 0, so its reward is unchanged.
                        money = money / (_data.position + 1);
                    }

                    // Which result buttons are enabled depends on the race kind. For a boss the
                    // second flag is true only after a loss.
                    switch (Blackboard.Instance.raceConfig.careerSettings.tierItem)
                    {
                        case TierNode.ItemType.Race:
                            display.rankings.SetButtons(false, true, true);
                            break;
                        case TierNode.ItemType.Boss:
                            display.rankings.SetButtons(false, _data.position != 0, true);
                            break;
                        case TierNode.ItemType.DailyRace:
                            display.rankings.SetButtons(false, false, true);
                            break;
                        default:
                            display.rankings.SetButtons(true, true, true);	
                            break;
                    }

                    // The animation receives the one-based place and the race reward before the
                    // coins are added below, so the coins collected in the race are paid on top of
                    // the amount the animation shows.
                    display.rankings.StartMessageEndAnimation((_data.position + 1), _data.target, money, money2, true);

                    // coins
                    VehicleFeedback feedback = _data.target.GetComponent<VehicleFeedback>();
                    if (feedback != null)
                    {
                        money += feedback.nitroCoins + feedback.driftCoins + feedback.overtakeCoins;
                    }
                    Blackboard.Instance.saveGame.money += money;
                    Blackboard.Instance.saveGame.money2 += money2;
                    // The save happens before ChangeState, so money and progress are stored before
                    // the results state runs.
                    Blackboard.Instance.Save();
                    fsm.ChangeState(stateRaceEnd);
                }
            }
            else if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.TimeTrial)
            {
                // In TimeTrial the first final lap decides the result. Once StateRaceEnd is
                // entered, later finishes are only ranked above.
                if (fsm.GetCurrentState() != stateRaceEnd)
                {
                    if (_data.target == display.target)
                    {
                        if (ghostRecorder != null)
                        {
                            // The new run replaces the saved ghost only when no ghost was loaded
                            // or the loaded ghost was slower; for example, a stored 62.4 s is
                            // replaced by a new 60.1 s. The recorder is then destroyed either way.
                            if (carsGhost.Count == 0 || carsGhost[0].info.raceTime > raceTime)
                            {
                                ghostRecorder.Save(TRN2Utils.GetGhostPath(), raceTime);
                            }
                            Destroy(ghostRecorder);
                        }

                        // A user finish wins against no ghost or against a slower one. Any other
                        // target reaching its final lap first shows a loss.
                        display.rankings.StartMessageEndAnimation(((carsGhost.Count == 0 || raceTime < carsGhost[0].info.raceTime) ? "You win" : "You Lose"), _data.target, 0, 0, true);
                    }
                    else
                    {
                        display.rankings.StartMessageEndAnimation("You Lose", _data.target, 0, 0, true);
                    }

                    display.rankings.SetButtons(true, true, false);
                    fsm.ChangeState(stateRaceEnd);
                }
            }
            else if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.VsAsynch)
            {
                // In VsAsynch the first final lap, from the user or from a ghost, ends the match
                // with that car as the winner and the current time.
                FinishAssynchMatch(_data.target, raceTime);
            }
        }
    }

    /// <summary>
    /// Settles an asynchronous match once; after StateRaceEnd is entered, further calls do nothing.
    /// _winner is the transform that finished. It is null when a replay ended, the recorder filled
    /// or the skip button was used, and _raceTime is infinity in those cases.
    /// </summary>
    public void FinishAssynchMatch(Transform _winner, float _raceTime)
    {
        if (fsm.GetCurrentState() != stateRaceEnd)
        {
            // Disable user controls if existing
            if (carUser != null)
            {
                // NOTE: Keep weel disabled to avoid sound fx on crashes
                TRN2Utils.DisableComponent<WheelController>(carUser);
                TRN2Utils.DisableComponent<FingerFollow>(carUser);
                TRN2Utils.DisableComponent<TurnController>(carUser);

                CarIA ia = carUser.GetComponent<CarIA>();
                if (ia != null && !ia.controEnabled)
                {
                    ia.controEnabled = true; // let the car finish
                }

                // Avoid crashes on GPS accuracy periods after finishing
                TRN2Utils.DisableComponent<VehicleFeedback>(carUser);
            }

            LoadingPopUp synchronizingLoading = TRN2Utils.ShowMiniLoadingPopUp("SAVING");

            // The reward is the multiplayer reward of the highest tier. It is kept on a win or a
            // draw and set to 0 on a loss, and the recording state pays nothing.
            int money = Blackboard.Instance.careerDef.tier[Blackboard.Instance.saveGame.careerProgression.GetHighestTier()].multiplayerReward;
            Match match = Blackboard.Instance.assynchMatchInfo.match;
            display.rankings.SetButtons(false, false, true);
            switch (match.RaceState)
            {
                // When watching results, the finished race is moved out: solvedRace takes the
                // ongoing race and a new empty ongoing race replaces it. The outcome compares the
                // two ghosts' recorded times by player index, which matches carsGhost because
                // Start creates ghost 0 before ghost 1.
                case Match.MatchState.WatchingResults:
                    match.solvedRace.ghost0URL = null;
                    match.solvedRace.ghost1URL = null;
                    match.solvedRace = match.onGoingRace;
                    match.onGoingRace = new Match.RaceData(string.Empty, 0, null, null);

                    if (carsGhost[TRN2Utils.GetAssynchPlayerIdx()].info.raceTime < carsGhost[TRN2Utils.GetAssynchOpponentIdx()].info.raceTime)
                    {
                        display.rankings.StartMessageEndAnimation("YOU_WIN", null, money, 0, true);
                    }
                    else if (carsGhost[TRN2Utils.GetAssynchPlayerIdx()].info.raceTime > carsGhost[TRN2Utils.GetAssynchOpponentIdx()].info.raceTime)
                    {
                        money = 0;
                        display.rankings.StartMessageEndAnimation("YOU_LOSE", null, 0, 0, true);
                    }
                    else
                    {
                        display.rankings.StartMessageEndAnimation("DRAW", null, money, 0, true);
                    }

                    display.rankings.rankingsMultiplayer.Set(Blackboard.Instance.assynchMatchInfo.match);

                    Blackboard.Instance.saveGame.money += money;
                    Blackboard.Instance.Save();

                    fsm.ChangeState(stateRaceEnd);
                    break;
                case Match.MatchState.RaceAgainstOpponent:
                    // The user's time counts only when the user's car is the finisher. A ghost
                    // finish, a full recorder or an ended replay gives infinity, which loses to
                    // any finite ghost time. Equal times are a draw and change no score.
                    float finalRaceTime = carUser.transform == _winner ? _raceTime : Mathf.Infinity;

                    if (finalRaceTime < carsGhost[0].GetComponent<GhostPlayer>().info.raceTime)
                    {
                        match.GetPlayer(TRN2Utils.GetAssynchPlayerIdx()).score++;
                        display.rankings.StartMessageEndAnimation("YOU_WIN", carUser.transform, money, 0, true);
                    }
                    else if (finalRaceTime > carsGhost[0].GetComponent<GhostPlayer>().info.raceTime)
                    {
                        match.GetPlayer(TRN2Utils.GetAssynchOpponentIdx()).score++;
                        money = 0;
                        display.rankings.StartMessageEndAnimation("YOU_LOSE", carUser.transform, 0, 0, true);
                    }
                    else
                    {
                        display.rankings.StartMessageEndAnimation("DRAW", carUser.transform, money, 0, true);
                    }

                    GhostRecorder carUserGhostRecorder = carUser.GetComponent<GhostRecorder>();
                    // The user's run is saved and encoded as base64, then stored in solvedRace
                    // under the player's index inside the user-name callback.
                    string ghost = Convert.ToBase64String(carUserGhostRecorder.Save(finalRaceTime));
                    Blackboard.Instance.assynchMatchInfo.user.GetUserName((string userName) =>
                    {
                        match.solvedRace.SetGhost(TRN2Utils.GetAssynchPlayerIdx(), ghost);
                    });

                    display.rankings.rankingsMultiplayer.Set(Blackboard.Instance.assynchMatchInfo.match);

                    Blackboard.Instance.saveGame.money += money;
                    Blackboard.Instance.Save();
                    fsm.ChangeState(stateRaceEnd);
                    break;
                case Match.MatchState.RecordingRaceForOpponent:
                    GhostRecorder carUserGhostRecorder2 = carUser.GetComponent<GhostRecorder>();
                    string ghost2 = Convert.ToBase64String(carUserGhostRecorder2.Save(_raceTime));

                    // The user's run goes into solvedRace when the player's slot there is empty,
                    // and otherwise into onGoingRace. The opponent's slot is cleared, the scene
                    // and circuit are recorded, and the turn passes to the opponent.
                    Match.RaceData raceDataToSet = string.IsNullOrEmpty(match.solvedRace.GetGhost(TRN2Utils.GetAssynchPlayerIdx())) ? match.solvedRace : match.onGoingRace;
                    raceDataToSet.scenario = Application.loadedLevelName;
                    raceDataToSet.circuitIdx = Blackboard.Instance.raceConfig.circuitIdx;
                    raceDataToSet.SetGhost(TRN2Utils.GetAssynchPlayerIdx(), ghost2);
                    raceDataToSet.SetGhost(TRN2Utils.GetAssynchOpponentIdx(), null);

                    match.turn = TRN2Utils.GetAssynchOpponentIdx();

                    display.rankings.StartMessageEndAnimation("FINISHED", null, 0, 0, false);
                    fsm.ChangeState(stateRaceEnd);
                    break;
            }
        }
    }

    /// <summary>
    /// Returns names from cpuNames in order, starting at a random index the first time and wrapping
    /// back to the start. With three names and a start of 1 it returns names 1, 2, 0, 1 and so on.
    /// The int Random.Range excludes its upper bound, so the start is at most Count - 2.
    /// </summary>
    private string getCPUName(){
        if (currentName == -1) {
            currentName = UnityEngine.Random.Range(0, cpuNames.Count - 1);
        }

        if (currentName >= cpuNames.Count) {
            currentName =  0;
        }

        currentName++;

        return cpuNames[currentName-1];
    }

    /// <summary>
    /// Off-track resets never happen in WATER races. The player goes through the fading reset
    /// state, and it is entered only once and not once the race has ended. CPU cars are reset at
    /// once.
    /// </summary>
    public void OnTargetOutOfCircuit(LapCounter.TargetData _target, float _offset)
    {
        if (scenarioType != Blackboard.ScenarioType.WATER)
        {
            if (_target.target.gameObject == carUser)
            {
                if (fsm.GetCurrentState() != stateResetCar && fsm.GetCurrentState() != stateRaceEnd)
                {
                    fsm.ChangeState(stateResetCar);
                }
            }
            else
            {
                ResetCar(_target.target.gameObject);
            }
        }
    }

    /// <summary>
    /// Freezes every CPU car and resets its AI, then zeroes raceTime. The user car and the ghosts
    /// are not touched.
    /// </summary>
    public void ResetRace()
    {
        for (int i = 0; i < carsCPU.Length; ++i)
        {
            GameObject car = carsCPU[i];
            car.GetComponent<Rigidbody>().isKinematic = true;
            car.GetComponent<CarIA>().Reset();
        }

        raceTime = 0;
    }

    /// <summary>
    /// Calls the lap counter's ResetTarget for the car, then clears its linear and angular velocity
    /// so it starts again from rest.
    /// </summary>
    public void ResetCar(GameObject car)
    {
        lapCounter.ResetTarget(car.transform);
        car.GetComponent<Rigidbody>().velocity = Vector3.zero;
        car.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
    }

    /// <summary>
    /// Grid placement is handed to the circuit and skipped when no circuit is active.
    /// </summary>
    private void SetTransformOnGoalPos(Transform _t, int _pos)
    {
        if (circuit != null)
        {
            circuit.SetTransformOnGoalPos(_t, _pos);
        }
    }

    /// <summary>
    /// Prepares a newly built car as the user's. The name "You" is what OnLapCompleted checks for
    /// tutorial events. The car stays kinematic until the countdown's Exit, and its AI driver stays
    /// disabled until the finish.
    /// </summary>
    public void SetupUserCar(GameObject _car)
    {
        carUser = _car;
        carUser.name = "You";
        carUser.GetComponent<Rigidbody>().isKinematic = true;

        CarIA ia = carUser.AddComponent<CarIA>();
        SetIACircuit(ia);
        ia.controEnabled = false;

        // The car is registered with the lap counter before SetRaceHandicap runs, because the CPU
        // in the target slot follows the user's lap data.
        lapCounter.AddTarget(carUser.transform);
        SetRaceHandicap(); 

        VehicleFeedback vehicleFeedBack = carUser.AddComponent<VehicleFeedback>();
        // VehicleFeedback reads the lap counter, and its coin counts feed rewards and analytics.
        vehicleFeedBack.Set(lapCounter);

        // The camera target, control type and wheel layout are applied on the next frame instead
        // of during Start.
        TRN2Utils.DoOnNextFrame(this, () =>
        {
            display.SetTarget(carUser.transform);
            display.raceCamera.Step(1f, 1f, 1f);
            display.SetControl(Blackboard.Instance.saveGame.gameConfig.controlType);
            display.SetWheel(Blackboard.Instance.saveGame.gameConfig.wheelPosition, Blackboard.Instance.saveGame.gameConfig.wheelSize);
        });

        // Add ghost recorder
        if ((Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.TimeTrial)
            || (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.VsAsynch &&
            (Blackboard.Instance.assynchMatchInfo.match.RaceState == Match.MatchState.RecordingRaceForOpponent || Blackboard.Instance.assynchMatchInfo.match.RaceState == Match.MatchState.RaceAgainstOpponent)))
        {
            // A recorder is added in TimeTrial and in the two asynchronous states where the user
            // drives. It records the user car with its current specs and parts, and stays paused
            // until the countdown ends.
            GhostRecorder ghostRecorder = carUser.AddComponent<GhostRecorder>();
            ghostRecorder.transform.parent = carUser.transform;
            ghostRecorder.SetTarget(carUser.transform, TRN2Utils.GetCarSpecs(scenarioType), Blackboard.Instance.saveGame.selectedPart.GetParts(scenarioType));
            ghostRecorder.SetFrameSkip(14, 600);
            ghostRecorder.paused = true; // will be unpaused when countdown ends

            // When the recorder fills, a time trial just drops it, so OnLapCompleted finds no
            // recorder and saves no ghost. An asynchronous race ends at once with no winner and an
            // infinite time.
            ghostRecorder.onGhostRecordFull += delegate()
            {
                switch (Blackboard.Instance.raceConfig.gameMode)
                {
                    case Blackboard.GameMode.TimeTrial:
                        Destroy(ghostRecorder);
                        break;
                    case Blackboard.GameMode.VsAsynch:
                        switch (Blackboard.Instance.assynchMatchInfo.match.RaceState)
                        {
                            case Match.MatchState.RaceAgainstOpponent:
                                FinishAssynchMatch(null, Mathf.Infinity);
                                break;
                            case Match.MatchState.RecordingRaceForOpponent:
                                FinishAssynchMatch(null, Mathf.Infinity);
                                break;
                        }
                        break;
                }
            };
        }
    }

    /// <summary>
    /// Coroutine that points the display at the user car after the current frame has finished.
    /// </summary>
    public IEnumerator SetCarUserOnCamera()
    {
        yield return new WaitForEndOfFrame();
        display.SetTarget(carUser.transform);
    }

    /// <summary>
    /// Chains CPU handicaps around the user. The CPU at targetCPU follows the user with the
    /// configured offsets. CPUs before it each follow the next CPU with offsets of 5, and CPUs
    /// after it follow the previous one with offsets of -5. The min and max handicap widen by 0.05
    /// per step away from targetCPU: with min -0.2, max 0.2 and targetCPU 2, CPU 0 gets -0.3 and
    /// 0.3.
    /// </summary>
    public void SetRaceHandicap()
    {
        if (carUser == null)
        {
            return;
        }

        int targetCPU = Blackboard.Instance.raceConfig.handicapSettings.targetCPU;

        // A target past the last CPU is pulled back to the last one, so for three CPUs a targetCPU
        // of 5 becomes 2. handicapOffset is then forced to -10 in raceConfig, which later calls
        // also read.
        if (targetCPU > carsCPU.Length - 1)
        {
            targetCPU = carsCPU.Length - 1;
            Blackboard.Instance.raceConfig.handicapSettings.handicapOffset = -10;
        }
        
        // setup cpu vs cpu
        for (int i = 0; i < carsCPU.Length; ++i)
        {
            // An existing CarHandicap is reused, so calling this again only sets new values.
            CarHandicap handicap = carsCPU[i].GetComponent<CarHandicap>();
            if (handicap == null)
            {
                handicap = carsCPU[i].AddComponent<CarHandicap>();
            }
          
            if (i < targetCPU)
            {
                if (i + 1 < carsCPU.Length)
                {
                    handicap.Set(scenarioType, lapCounter.GetTargetData(carsCPU[i].transform), lapCounter.GetTargetData(carsCPU[i + 1].transform),
                        Blackboard.Instance.raceConfig.handicapSettings.minHandicap - (targetCPU - i) * 0.05f, Blackboard.Instance.raceConfig.handicapSettings.maxHandicap + (targetCPU - i) * 0.05f,
                            5f, 5f, true);
                }
            }
            else if (i == targetCPU)   
            {
                handicap.Set(scenarioType, lapCounter.GetTargetData(carsCPU[i].transform), lapCounter.GetTargetData(carUser.transform),
                    Blackboard.Instance.raceConfig.handicapSettings.minHandicap, Blackboard.Instance.raceConfig.handicapSettings.maxHandicap,
                        Blackboard.Instance.raceConfig.handicapSettings.handicapOffset, Blackboard.Instance.raceConfig.handicapSettings.hardPathOffset, true);
            }
            else
            {
                handicap.Set(scenarioType, lapCounter.GetTargetData(carsCPU[i].transform), lapCounter.GetTargetData(carsCPU[i - 1].transform),
                    Blackboard.Instance.raceConfig.handicapSettings.minHandicap - (i - targetCPU) * 0.05f, Blackboard.Instance.raceConfig.handicapSettings.maxHandicap + (i - targetCPU) * 0.05f,
                        -5f, -5f, true);
            }
        }
    }

    /// <param name="_posPercent">_pos percent.</param>
    /// <param name="_carDistance">_car distance between each other.</param>
    public void SetRaceHandicap(float _posPercent, float _carDistance)
    {
        // Builds the same chain as the parameterless overload. Here the target CPU comes from
        // rounding _posPercent and clamping it to a valid index, and _carDistance replaces the
        // fixed offsets of 5; it also passes false as the last argument where the other overload
        // passes true. For example, 2.6 rounds to 3 and, with three CPUs, clamps to 2. raceConfig
        // is not changed.
        int targetCPU = Mathf.RoundToInt(_posPercent);
        targetCPU = Mathf.Clamp(targetCPU, 0, carsCPU.Length - 1);

        Debug.Log("" + _posPercent + "," + targetCPU);

        // setup cpu vs cpu
        for (int i = 0; i < carsCPU.Length; ++i)
        {
            CarHandicap handicap = carsCPU[i].GetComponent<CarHandicap>();
            if (handicap == null)
            {
                handicap = carsCPU[i].AddComponent<CarHandicap>();
            }

            if (i < targetCPU)
            {
                handicap.Set(scenarioType, lapCounter.GetTargetData(carsCPU[i].transform), lapCounter.GetTargetData(carsCPU[i + 1].transform),
                    Blackboard.Instance.raceConfig.handicapSettings.minHandicap - (targetCPU - i) * 0.05f, Blackboard.Instance.raceConfig.handicapSettings.maxHandicap + (targetCPU - i) * 0.05f,
                    _carDistance, _carDistance, false);
            }
            else if (i == targetCPU)   
            {
                handicap.Set(scenarioType, lapCounter.GetTargetData(carsCPU[i].transform), lapCounter.GetTargetData(carUser.transform),
                    Blackboard.Instance.raceConfig.handicapSettings.minHandicap, Blackboard.Instance.raceConfig.handicapSettings.maxHandicap,
                    Blackboard.Instance.raceConfig.handicapSettings.handicapOffset, Blackboard.Instance.raceConfig.handicapSettings.hardPathOffset, false);
            }
            else
            {
                handicap.Set(scenarioType, lapCounter.GetTargetData(carsCPU[i].transform), lapCounter.GetTargetData(carsCPU[i - 1].transform),
                    Blackboard.Instance.raceConfig.handicapSettings.minHandicap - (i - targetCPU) * 0.05f, Blackboard.Instance.raceConfig.handicapSettings.maxHandicap + (i - targetCPU) * 0.05f,
                    -_carDistance, -_carDistance,false);
            }
        }
    }

    //////////////////////////////////////////
    // SOME UTILS FUNCTIONS
    //////////////////////////////////////////

    public void OnConnectionError(int _status, int _code, string _message)
    {
        // Connection failures only forward the message; the status and code are not used.
        OnError(_message);
    }

    /// <summary>
    /// Shows the message and loads the main menu when the pop-up is dismissed.
    /// </summary>
    public void OnError(string _msg)
    {
        TRN2Utils.ShowInfoPopUp(_msg, new TRN2PopUp.OnPopUpDismissed(() =>
        {
            SceneLoader.LoadScene("main_menu");
        }));
    }

    /// <summary>
    /// Unity calls this when the application is paused or resumed, and the flag is not read. Only
    /// while in StateRace does it enter the pause state and send a pause event, labelled first_time
    /// once through firstPause and other_time afterwards. Pausing leaves StateRace, so a later call
    /// while paused does nothing.
    /// </summary>
    public void OnApplicationPause(bool _pauseStatus)
    {
        Debug.Log("Evento que nunca se mirará: entrada en OnApplicationPause");

        if (fsm != null && fsm.GetCurrentState() == stateRace)
        {
            if (fsm.GetCurrentState() != statePause)
            {
                fsm.ChangeState(statePause);
            }

            Debug.Log("Evento que nunca se mirará: entrada en primera condicion");

            if (Blackboard.Instance.saveGame.firstPause == true)
            {
                Debug.Log("Evento que nunca se mirará: Lanzado primer pause");
                AnalyticsWinLose("Pause_Race:first_time:");
				Blackboard.Instance.saveGame.firstPause = false;
			}
            else
            {
                Debug.Log("Evento que nunca se mirará: Lanzado segundo pause+");
                AnalyticsWinLose("Pause_Race:other_time:");
            }
        }
    }

    /// <summary>
    /// A retry costs one gas unit and reloads the current scene. With no units left the fuel pop-up
    /// is shown instead, and its dismiss handler does nothing.
    /// </summary>
    public void OnRetryClicked()
    {
        if (Blackboard.Instance.gasMeter.GetNumUnits() > 0)
        {
            Blackboard.Instance.gasMeter.Consume();
            SceneLoader.LoadScene(Application.loadedLevelName);
        }
        else
        {
			CharacterPopUp.ShowFuelPopUp(Blackboard.Instance.gasMeter, new TRN2PopUp.OnPopUpDismissed(() =>
			{
			}));
        }
    }

    /// <summary>
    /// Builds a random car for a daily race. Each field of the category's spec type (car specs for
    /// F1 and DIRT, boat specs for WATER) gets a random level from 7 to 9, since the int
    /// Random.Range excludes 10. An unknown category returns null.
    /// </summary>
    public GameObject CreateDailyRacesCar()
    {
        Dictionary<string, int> dailyCarSpecs = new Dictionary<string, int>();

        System.Type type;
        switch (scenarioType)
        {
            case Blackboard.ScenarioType.F1:
                type = typeof(VehicleSpecs.CarSpecs);
                break;
            case Blackboard.ScenarioType.DIRT:
                type = typeof(VehicleSpecs.CarSpecs);
                break;
            case Blackboard.ScenarioType.WATER:
                type = typeof(VehicleSpecs.BoatSpecs);
                break;
            default:
                Debug.LogError("Unknown category");
                return null;
        }

        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo fi in fields)
        {
            dailyCarSpecs[fi.Name] = UnityEngine.Random.Range(7, 10);
        }

        // Each common spec field gets a random index below the size that vehicleSpecs reports for
        // it in this category.
        System.Reflection.FieldInfo[] fields2 = typeof(VehicleSpecs.CommonSpecs).GetFields();
        foreach (System.Reflection.FieldInfo fi in fields2)
        {
            dailyCarSpecs[fi.Name] = UnityEngine.Random.Range(0, Blackboard.Instance.vehicleSpecs.GetSize(scenarioType, fi.Name));
        }

        GameObject car = TRN2Utils.CreateCar(scenarioType, dailyCarSpecs, true);

        // The same derived speed, acceleration and stiffness go to the user car and to every CPU,
        // replacing the CPU settings applied in Start.
        Blackboard.RaceConfig.CPUSettings newSpec = TRN2Utils.GetCarSpecs(scenarioType, dailyCarSpecs);
        TRN2Utils.SetupCar(car.GetComponent<IVehicle>(), scenarioType, newSpec.speed, newSpec.accel, newSpec.stiffness);
        foreach (GameObject g in carsCPU)
        {
            TRN2Utils.SetupCar(g.GetComponent<IVehicle>(), scenarioType, newSpec.speed, newSpec.accel, newSpec.stiffness);
        }

        // Fixed handicap values for daily races are written into raceConfig. The SetRaceHandicap
        // call here returns at once while carUser is unassigned, as in Start before this result is
        // stored, and the values take effect when SetupUserCar calls it again.
        Blackboard.Instance.raceConfig.handicapSettings.targetCPU = 0;
        Blackboard.Instance.raceConfig.handicapSettings.handicapOffset = -20;
        Blackboard.Instance.raceConfig.handicapSettings.hardPathOffset = -20;
        Blackboard.Instance.raceConfig.handicapSettings.minHandicap = -0.4f;
        Blackboard.Instance.raceConfig.handicapSettings.maxHandicap = 0.4f;
        SetRaceHandicap();

        return car;
    }

    /////////////////////////////////////////////////
    // State Implementation
    /////////////////////////////////////////////////

    [System.Serializable]
    public class StateDebugMenu : FSM.State
    {
        public GameObject debugMenuPrefab;

        private RaceState owner;

        private DebugMenu debugMenu;

        /// <summary>
        /// Instantiates the debug menu under the RaceState object, hooks its Go button and hides
        /// the menu until Enter shows it.
        /// </summary>
        public void Init(RaceState _owner)
        {
            owner = _owner;

            debugMenu = GameObject.Instantiate<GameObject>(debugMenuPrefab).GetComponent<DebugMenu>();
            debugMenu.transform.parent = owner.transform;

            debugMenu.goButton.onTouch += OnGoClicked;

            debugMenu.gameObject.SetActive(false);
        }
        public override void Enter()
        {
            debugMenu.gameObject.SetActive(true);
        }

        /// <summary>
        /// Go enters the countdown and hides the menu, then applies the menu's values to the user
        /// car, to every CPU and to the handicap settings, and rebuilds the handicap chain. The
        /// cars are still kinematic during the countdown, so these changes apply before anyone
        /// drives.
        /// </summary>
        public void OnGoClicked(BoundingBoxButton _okButton)
        {
            ChangeState(owner.stateCountdown);
            debugMenu.gameObject.SetActive(false);

            //actualizar coche usuario
            TRN2Utils.SetupCar(owner.carUser.GetComponent<IVehicle>(), owner.scenarioType,
                debugMenu.speed.val,
                debugMenu.acceleration.val,
                debugMenu.handling.val);

            //actualizar coches cpu
            foreach (GameObject o in owner.carsCPU)
            {
                TRN2Utils.SetupCar(o.GetComponent<IVehicle>(), owner.scenarioType,
                    debugMenu.CPUspeed.val,
                    debugMenu.CPUacceleration.val,
                    debugMenu.CPUhandling.val);
            }

            Blackboard.Instance.raceConfig.handicapSettings.handicapOffset = debugMenu.offset.val;
            Blackboard.Instance.raceConfig.handicapSettings.hardPathOffset = debugMenu.hardPathOffset.val;
            Blackboard.Instance.raceConfig.handicapSettings.minHandicap = debugMenu.minHandicap.val;
            Blackboard.Instance.raceConfig.handicapSettings.maxHandicap = debugMenu.maxHandicap.val;
            owner.SetRaceHandicap();
        }
    }
    [System.Serializable]
    public class StateCountdown : FSM.State
    {
        private RaceState owner;

        public void Init(RaceState _owner)
        {
            owner = _owner;
        }

        /// <summary>
        /// Clears the replay flag, shows the countdown and sends tutorial, race-start and
        /// progression-start analytics. The start event is labelled replay when currentRaceVal is
        /// below lastRaceVal.
        /// </summary>
        public override void Enter()
        {
            Blackboard.Instance.saveGame.replay = false;
            owner.display.countdown.gameObject.SetActive(true);

            //Analytics
            if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.RacingSeries)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:22:CountDown_Race_2");
            }
            else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Bosses)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:46:CountDown_Race_3");
            }
            else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:90:CountDown_Race_4");
            }

            if (Blackboard.Instance.saveGame.currentRaceVal < Blackboard.Instance.saveGame.lastRaceVal)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Start_race:replayCategory_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx);
            }
            else
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Start_race:first_timeCategory_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier() + "_" + Blackboard.Instance.saveGame.lastRaceReal + ":" + Application.loadedLevelName + "_circuit" + Blackboard.Instance.raceConfig.circuitIdx);
            }

            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Category_0" + Blackboard.Instance.saveGame.careerProgression.GetHighestTier().ToString(), Blackboard.Instance.saveGame.lastRaceReal);
        }

        /// <summary>
        /// Polls the countdown every frame and switches to racing once it reports done, which runs
        /// Exit below.
        /// </summary>
        public override void Execute()
        {
            if (owner.display.countdown.Done())
            {
                ChangeState(owner.stateRace);
            }
        }

        /// <summary>
        /// At the end of the countdown, all cars but the ghosts get physics (a ghost stays
        /// kinematic until its replay ends), and the recorder and ghosts are unpaused in the same
        /// frame so their times line up.
        /// </summary>
        public override void Exit()
        {
            foreach (GameObject o in owner.carsCPU)
            {
                o.GetComponent<Rigidbody>().isKinematic = false;
            }

            foreach (GhostPlayer p in owner.carsGhost)
            {
                p.GetComponent<Rigidbody>().isKinematic = true;
            }

            if (owner.carUser != null)
            {
                owner.carUser.GetComponent<Rigidbody>().isKinematic = false;
                if (owner.carUser.GetComponent<GhostRecorder>() != null)
                {
                    owner.carUser.GetComponent<GhostRecorder>().paused = false;
                }
            }

            if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.VsAsynch)
            {
                owner.display.HideAssynchMultiplayerMessage();
            }

            foreach (GhostPlayer p in owner.carsGhost)
            {
                p.paused = false;
            }

            // The user's steering wheel is unblocked only at this point.
            if (owner.carUser != null)
            {
                owner.carUser.GetComponent<TurnController>().blockWheel = false;
            }
            //Analytics
            if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.RacingSeries)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:23:StartRace_2");
            }
            else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Bosses)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:47:StartRace_3");
            }
            else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:91:StartRace_4");
            }
        }
    }

    [System.Serializable]
    public class StateRace : FSM.State
    {
        /// <summary>
        /// Records which HUD Enter showed and subscribed to, so that Exit unsubscribes and hides
        /// the same one. Because Enter subscribes on every entry and Exit unsubscribes on every
        /// exit, returning from pause or reset does not stack handlers.
        /// </summary>
        enum HudShown
        {
            Hud,
            HudSkip
        }

        private RaceState owner;
        private HudShown hudShown;

        public void Init(RaceState _owner)
        {
            owner = _owner;
        }

        public override void Enter()
        {
            // The normal HUD with pause and reset buttons is used unless this is an asynchronous
            // match in the WatchingResults state, which shows only a skip HUD.
            if (Blackboard.Instance.raceConfig.gameMode != Blackboard.GameMode.VsAsynch ||
                Blackboard.Instance.assynchMatchInfo.match.RaceState != Match.MatchState.WatchingResults)
            {
                owner.display.hud.pauseButton.onTouch += OnPauseClicked;
                owner.display.hud.resetButton.onTouch += OnResetClicked;
                owner.display.hud.Show();
                hudShown = HudShown.Hud;
            }
            else
            {
                owner.display.hudWatchRaceResults.SkipButton.onTouch += OnSkipRaceClicked;
                owner.display.hudWatchRaceResults.Show();
                hudShown = HudShown.HudSkip;
            }
        }

        /// <summary>
        /// Race time advances with Time.deltaTime only while this state runs. The user's circuit
        /// percent is published through racePercent.
        /// </summary>
        public override void Execute()
        {
            owner.raceTime += Time.deltaTime;
            owner.display.hud.SetTime(owner.raceTime);

            if (owner.carUser != null)
            {
                RaceState.racePercent = owner.lapCounter.GetTargetData(owner.carUser.transform).GetCircuitPercent();
            }
        }

        public override void Exit()
        {
            if (hudShown == HudShown.Hud)
            {
                owner.display.hud.pauseButton.onTouch -= OnPauseClicked;
                owner.display.hud.resetButton.onTouch -= OnResetClicked;
                owner.display.hud.Hide();
            }
            else
            {
                owner.display.hudWatchRaceResults.SkipButton.onTouch -= OnSkipRaceClicked;
                owner.display.hudWatchRaceResults.Hide();
            }
        }

        public void OnPauseClicked(BoundingBoxButton _button)
        {
            ChangeState(owner.statePause);
        }

        public void OnResetClicked(BoundingBoxButton _button)
        {
            ChangeState(owner.stateResetCar);
        }
        /// <summary>
        /// Skipping ends the match with no winner and an infinite time.
        /// </summary>
        public void OnSkipRaceClicked(BoundingBoxButton _button)
        {
            owner.FinishAssynchMatch(null, Mathf.Infinity);
        }
    }

    [System.Serializable]
    public class StatePause : FSM.State
    {
        [HideInInspector]
        public PauseMenu pauseMenu;

        private RaceState owner;

        private AudioListener audioListener;
        private Vector3 audioListenerPosition;

        /// <summary>
        /// Finds a pause menu already in the scene, or creates one from the owner's prefab, and
        /// then hides it. Start relies on pauseMenu being set once this returns.
        /// </summary>
        public void Init(RaceState _owner)
        {
            owner = _owner;
            pauseMenu = FindObjectOfType(typeof(PauseMenu)) as PauseMenu;

            if (pauseMenu == null)
            {
                pauseMenu = GameObject.Instantiate<GameObject>(owner.pauseMenuPrefab).GetComponent<PauseMenu>();
            }

            pauseMenu.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stops game time, hooks the menu's buttons and toggles, plays the in-animation and shows
        /// the top bar. The handlers stay hooked until the out-animation finishes.
        /// </summary>
        public override void Enter()
        {
            Time.timeScale = 0;

            pauseMenu.resumeButton.onTouch += OnResumeClicked;
            pauseMenu.exitButton.onTouch += OnExitClicked;
            pauseMenu.onPauseAnimFinished += OnPauseAnimFinished;
            pauseMenu.retryButton.onTouch += OnRetryClicked;
            
            pauseMenu.toggleControlButton.onTouch += OnControlTypeChanged;
            pauseMenu.toggleWheelPosition.onTouch += OnWheelSizeOrPositionChanged;
            pauseMenu.toggleWheelSize.onTouch += OnWheelSizeOrPositionChanged;
                        
            pauseMenu.PlayPauseAnimIn();

            owner.display.topBar.Show();

            // remove sound
            audioListener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
            // Sound is silenced by moving the first AudioListener found far away rather than
            // muting it. Its local position is saved here and restored in Exit.
            if (audioListener != null)
            {
                audioListenerPosition = audioListener.transform.localPosition;
                audioListener.transform.position = new Vector3(1000, 1000, 1000);
            }
        }

        /// <summary>
        /// Saves the game, restores time scale 1 and puts the listener back.
        /// </summary>
        public override void Exit()
        {
            Blackboard.Instance.Save();

            Time.timeScale = 1;

            // restore sound
            if (audioListener != null)
            {
                audioListener.transform.localPosition = audioListenerPosition;
            }
        }

        /// <summary>
        /// Resume only starts the out-animation; the state changes when OnPauseAnimFinished fires.
        /// </summary>
        public void OnResumeClicked(BoundingBoxButton _button)
        {
            pauseMenu.PlayPauseAnimOut();
            owner.display.topBar.Hide();
        }

        public void OnRetryClicked(BoundingBoxButton _button)
        {
            owner.OnRetryClicked();
        }

        /// <summary>
        /// Sends an exit event, labelled first time once through firstExit, then loads the main
        /// menu straight from this state.
        /// </summary>
        public void OnExitClicked(BoundingBoxButton _button)
        {
			if(Blackboard.Instance.saveGame.firstExit){
				owner.AnalyticsWinLose("Exit_Race:fisrt_time:");
				Blackboard.Instance.saveGame.firstExit = false;
			}else{
				owner.AnalyticsWinLose("Exit_Race:other_time:");
			}
            SceneLoader.LoadScene("main_menu");
        }

        /// <summary>
        /// Unhooks every handler Enter added, then returns to racing, which runs this state's Exit.
        /// </summary>
        public void OnPauseAnimFinished()
        {
            pauseMenu.resumeButton.onTouch -= OnResumeClicked;
            pauseMenu.exitButton.onTouch -= OnExitClicked;
            pauseMenu.onPauseAnimFinished -= OnPauseAnimFinished;
            pauseMenu.retryButton.onTouch -= OnRetryClicked;

            pauseMenu.toggleControlButton.onTouch -= OnControlTypeChanged;
            pauseMenu.toggleWheelPosition.onTouch -= OnWheelSizeOrPositionChanged;
            pauseMenu.toggleWheelSize.onTouch -= OnWheelSizeOrPositionChanged;
            ChangeState(owner.stateRace);
        }

        /// <summary>
        /// These handlers reapply the saved control type or wheel layout to the display after a
        /// toggle is touched.
        /// </summary>
        public void OnControlTypeChanged(ToggleBoundingboxButton _button, int idx, GameObject id)
        {
            owner.display.SetControl(Blackboard.Instance.saveGame.gameConfig.controlType);
        }

        public void OnWheelSizeOrPositionChanged(ToggleBoundingboxButton _button, int idx, GameObject id)
        {
            owner.display.SetWheel(Blackboard.Instance.saveGame.gameConfig.wheelPosition, Blackboard.Instance.saveGame.gameConfig.wheelSize);
        }

    }

    [System.Serializable]
    public class StateResetCar : FSM.State
    {
        private RaceState owner;

        public void Init(RaceState _owner)
        {
            owner = _owner;
        }
        /// <summary>
        /// Fades the screen in over 0.5 s and waits for the fader's finish event.
        /// </summary>
        public override void Enter()
        {
            Blackboard.Instance.fader.Fade(Fader.FadeType.FadeIn, 0.5f);
            Blackboard.Instance.fader.onFadeFinish += OnFadeFinish;
        }

        /// <summary>
        /// Unhooks itself first so a single fade finish triggers a single reset. It then resets the
        /// user car, makes it flicker with arguments 3 and 0.2, and fades back out over 0.5 s.
        /// </summary>
        public void OnFadeFinish(Fader.FadeType _type)
        {
            Blackboard.Instance.fader.onFadeFinish -= OnFadeFinish;

            owner.ResetCar(owner.carUser);
            Flickering flickering = owner.carUser.GetComponent<Flickering>();
            if (flickering == null)
            {
                flickering = owner.carUser.AddComponent<Flickering>();
            }
            flickering.Set(owner.carUser, 3, 0.2f);
            Blackboard.Instance.fader.Fade(Fader.FadeType.FadeOut, 0.5f);

            // A race that ended during the fade stays ended.
            if (fsm.GetCurrentState() == this)
            {
                ChangeState(owner.stateRace);
            }
        }
    }

    [System.Serializable]
    public class StateRaceEnd : FSM.State
    {
        private RaceState owner;

        /// <summary>
        /// Turns all result buttons off; OnLapCompleted and FinishAssynchMatch enable them per
        /// race.
        /// </summary>
        public void Init(RaceState _owner)
        {
            owner = _owner;
            owner.display.rankings.SetButtons(false, false, false);
        }

        public override void Enter()
        {
            if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.RacingSeries)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:27:ShowResults_1");
            }
            else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Bosses)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:51:ShowResults_2");
            }
            else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:95:ShowResults_3");
            }
            // A tutorial career race moves the tutorial on by one step: a series step to Bosses,
            // Bosses to Shop, Shop to End.
            SaveGame.TutorialInfo _tutorialInfo = Blackboard.Instance.saveGame.tutorialInfo;
            if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.Championship && !Blackboard.Instance.raceConfig.careerSettings.ignoreCareerSettings &&
                _tutorialInfo.mainTutorialState != SaveGame.TutorialInfo.MaintutorialState.NOT_STARTED && _tutorialInfo.mainTutorialState < SaveGame.TutorialInfo.MaintutorialState.End)
            {
                _tutorialInfo.mainTutorialState = (_tutorialInfo.mainTutorialState < SaveGame.TutorialInfo.MaintutorialState.Bosses) ? SaveGame.TutorialInfo.MaintutorialState.Bosses : _tutorialInfo.mainTutorialState + 1;
                Blackboard.Instance.Save();
            }

            // The three result buttons share one handler, which tells them apart by reference.
            owner.display.rankings.buttonMainMenu.onTouch += OnButtonTouch;
            owner.display.rankings.buttonRetry.onTouch += OnButtonTouch;
            owner.display.rankings.buttonNext.onTouch += OnButtonTouch;

            // Sends critical-zone analytics with the circuit name stored in Start, clears
            // firstTime and shows the top bar.
            CriticalZoneManager.Instance.SendAnalyticsData(Blackboard.Instance.saveGame.careerProgression.GetHighestTier().ToString(), Blackboard.Instance.saveGame.lastRaceReal, RaceState._currentCircuitName);
            Blackboard.Instance.saveGame.firstTime = false;
            owner.display.topBar.Show();
        }

        /// <summary>
        /// Time keeps running after the finish, so cars that finish later are ranked with later
        /// times.
        /// </summary>
        public override void Execute()
        {
            owner.raceTime += Time.deltaTime;
        }

        /// <summary>
        /// Sends tutorial analytics, then acts on the button: main menu, retry (which costs gas),
        /// or next, whose effect depends on the mode.
        /// </summary>
        public void OnButtonTouch(BoundingBoxButton _button)
        {
            if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Bosses)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:28:PushResults_1");
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:29:StartLoading_5");
            }
            else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:52:PushResults_2");
            }
            else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.End)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:96:PushResults_3");
            }

            if (_button == owner.display.rankings.buttonMainMenu)
            {
                SceneLoader.LoadScene("main_menu");
            }
            else if (_button == owner.display.rankings.buttonRetry)
            {
                owner.OnRetryClicked();
            }
            else if (_button == owner.display.rankings.buttonNext)
            {
                // Reset first Ad
                Blackboard.Instance.saveGame.firstTime = true;

                // Next in an asynchronous match loads the next match scene.
                if (Blackboard.Instance.raceConfig.gameMode == Blackboard.GameMode.VsAsynch)
                {
                    TRN2Utils.LoadNextAssynchMultiplayerScene();
                }
                else if (Blackboard.Instance.raceConfig.careerSettings.tierItem == TierNode.ItemType.Boss)
                {
                    SaveGame.CareerProgression _careerProgression = Blackboard.Instance.saveGame.careerProgression;
                    Blackboard.RaceConfig.CareerSettings _careerSettings = Blackboard.Instance.raceConfig.careerSettings;


                    string popUpId = "BOSS_MSG_TIER_" + _careerSettings.tier + "_CATEGORY_" + ((int)owner.scenarioType) + "_RACE_" + _careerSettings.raceIdx;
                    // Winning a boss raised bossStage past raceIdx in OnLapCompleted, so the
                    // pop-up id gets _WIN; for example, raceIdx 2 with bossStage now 3. A boss win
                    // after the tutorial is Done also grants a free gacha round. The pop-up's
                    // dismiss handler loads the main menu.
                    if (_careerProgression.GetTierProgression(_careerSettings.tier).Get(owner.scenarioType).bossStage > _careerSettings.raceIdx)
                    {
                        popUpId += "_WIN";
                        if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Done)
                        {
                            Blackboard.Instance.saveGame.gachaFreeRounds++;
                        }
                    }
                    else
                    {
                        popUpId += "_LOSE";
                    }

                    if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
                    {
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:53:ShowPopUpBoss_3");
                    }
                    else if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.End)
                    {
                        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:97:ShowPopUpBoss_4");
                    }

                    CharacterPopUp.ShowBossPopUp(
                        owner.scenarioType,
                        _careerSettings.tier,
                        popUpId,
                        new TRN2PopUp.OnPopUpDismissed(() =>
                        {
                            if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
                            {
                                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:54:PushPopUpBoss_3");
                                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:55:StartLoading_7");
                            }
                            if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.End)
                            {
                                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:98:PushPopUpBoss_4");
                                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:99:StartLoading_9");
                            }

                            SceneLoader.LoadScene("main_menu");
                        })
                    );

                    Blackboard.Instance.saveGame.lastRace = "Boss_" + Blackboard.Instance.raceConfig.circuitIdx;
                }
                else if (Blackboard.Instance.raceConfig.careerSettings.tierItem == TierNode.ItemType.DailyRace &&
                    Blackboard.Instance.saveGame.careerProgression.dailyRacesInfo.dailyRaceIndex >= 3)
                {
                    // Once dailyRaceIndex is 3 or more, the mechanic pop-up announces that the
                    // daily races are over and returns to the main menu when dismissed.
                    CharacterPopUp.ShowCharacterPopUp(
                        CharacterPopUp.Character.Mechanic,
                        "DAILY_RACES_OVER",
                        new TRN2PopUp.OnPopUpDismissed(() =>
                        {
                            SceneLoader.LoadScene("main_menu");
                        })
                    );

                    Blackboard.Instance.saveGame.lastRace = "Daily_" + Blackboard.Instance.raceConfig.circuitIdx;
                }
                else
                {
                    // Any other race opens the gacha pop-up once the tutorial is Done, and
                    // otherwise returns to the main menu. lastRace records the race kind and
                    // circuit index.
                    if(Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Done){
                        owner.display.rankings.gameObject.SetActive(false);
                        Gacha2PopUp.ShowGacha2PopUp();
                    }else{
                        SceneLoader.LoadScene("main_menu");
                    }
                    Blackboard.Instance.saveGame.lastRace = "Race_" + Blackboard.Instance.raceConfig.circuitIdx;
                }
            }
        }
    }
}
