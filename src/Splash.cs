/*
 * Runs the boot splash. It starts a one-second fade, initializes ads and records the launch in the
 * save and in analytics, then after length seconds pulls remote settings and data files and fades
 * to the first scene. Init asks TweaksManager for configuration. On success it copies tunables
 * into gameParams and checks two remote JSON URLs in a chain; on failure it goes straight on. A
 * five-second timer covers a service that never answers. The finishing and updatingFuseboxxData
 * flags keep the timer and the callbacks from each going on to Finish.
 */
using UnityEngine;
using GameAnalyticsSDK;

// Splash
public class Splash : MonoBehaviour {
	public Fader fader;
	public float length;
	private float time;
    private LoadingPopUp miniLoadingPopUp;
    /// <summary>
    /// Set once remote settings arrive; from then on the five-second timer leaves finishing to the
    /// update chain.
    /// </summary>
    private bool updatingFuseboxxData = false;
    /// <summary>
    /// Set when Finish starts or an error popup opens. Late callbacks check it so they don't start
    /// a second finish.
    /// </summary>
    private bool finishing = false;

	void Start () {
		fader.Fade (Fader.FadeType.FadeOut,1.0f);
		time = length;
    	Blackboard bb = Blackboard.Instance;
    	bb.gameObject.SetActive (true);
    	AdsManager.Initialize ();
		if(bb.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.NOT_STARTED)
		{
			GameAnalytics.NewDesignEvent("Tutorial:1:StartLoading_1");
		}
    	// runCount is raised and saved before the events so both report this launch's count.
    	bb.saveGame.runCount++;
    	bb.Save();
    	// Launch event named by the highest tier and the last race, for example
    	// "Start_app:Category_02:..." for tier 2, with the run count as its value.
    	GameAnalytics.NewDesignEvent("Start_app:Category_0" + bb.saveGame.careerProgression.GetHighestTier().ToString() + ":" + bb.saveGame.lastRaceReal.ToString(), bb.saveGame.runCount);

        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Category_0" + bb.saveGame.careerProgression.GetHighestTier().ToString(), bb.saveGame.lastRaceReal, bb.saveGame.runCount);
	}
	
	void Update () {
		// time counts down from length, and Init runs on the frame it first reaches zero or below;
		// the time > 0 guard keeps Init from running a second time.
		if(time>0){
			time-=Time.deltaTime;
			if(time<=0){
                Init();
            }
		}
	}

    private void Init()
    {
        miniLoadingPopUp = TRN2Utils.ShowMiniLoadingPopUp("Updating");

        TweaksManager.Initialize(() => 
        {
            // The Unity null check on this is true once the splash is destroyed, so callbacks that
            // arrive after the scene is unloaded do nothing.
            if (this != null && !finishing)
            {
                updatingFuseboxxData = true;

                UpdateGameParams();

                // Checks the career definition first and then, in its done callback, the vehicle
                // specs; Finish runs only after both. Each check calls its done callback whether
                // it downloads, skips or fails, so the chain always reaches Finish.
                CheckUpdates("careerURLKey", Blackboard.Instance.saveGame.careerURL,
                    (string _data, string _url) => { this.UpdateVersion<CareerDef>(_data, _url, ref Blackboard.Instance.saveGame.careerURL, DataStore.persistentDataPath + "/careerDef.json", ref Blackboard.Instance.careerDef); },
                    () => {
                        CheckUpdates("vehicleSpecsURLKey", Blackboard.Instance.saveGame.vehicleSpecsURL,
                            (string _data, string _url) => { this.UpdateVersion<VehicleSpecs>(_data, _url, ref Blackboard.Instance.saveGame.vehicleSpecsURL, DataStore.persistentDataPath + "/vehicleSpecs.json", ref Blackboard.Instance.vehicleSpecs); },
                            () => { Finish(); });
                    });
            }
        },
        (string _error) => 
        {
            if (this != null && !finishing)
            {
                // In development builds the error is shown and finishing is set first, so the
                // timer cannot load the next scene while the popup is open. Release builds carry
                // on at once with the data already stored.
                if (Debug.isDebugBuild)
                {
                    finishing = true;
                    TRN2Utils.ShowInfoPopUp("Unable to initialize fuseboxx: " + _error, () => { Finish(); });
                }
                else
                {
                    Finish();
                }
            }
        });

        // Fallback for when TweaksManager has neither succeeded nor failed within five seconds.
        TRN2Utils.DoAfterSeconds(this, 5.0f, () => { if (!updatingFuseboxxData && !finishing) { Finish(); } });
    }

    /// <summary>
    /// Parses a downloaded JSON body into T. On success it writes the file, records the new URL in
    /// the save game, saves, and swaps the in-memory definition through _ref. The URL is recorded
    /// only after a good parse, so a bad download leaves the old URL and the next launch tries
    /// again.
    /// </summary>
    private void UpdateVersion<T>(string _data, string _url, ref string _saveGameURL, string _path, ref T _ref)
    {
        Debug.Log("New " + _path + " vesion found: " + _url);
        T _def = JsonFx.Json.JsonReader.Deserialize<T>(_data);
        if (_def != null)
        {
            DataStore.Save<T>(_def, _path);
            _saveGameURL = _url;
            Blackboard.Instance.Save();
            _ref = _def;
        }
        else
        {
            Debug.LogError("Cannot parse json");
        }
    }

    /// <summary>
    /// Downloads the URL configured under _urlKey only when it differs from the one already applied
    /// and is not null, empty or "0". _onNewURLGet receives the response text and the URL.
    /// _onCheckDone runs after a download, after a failed request, or right away when the check is
    /// skipped, which keeps the chain moving.
    /// </summary>
    private void CheckUpdates(string _urlKey, string _currentURL, System.Action<string, string> _onNewURLGet, System.Action _onCheckDone)
    {
        string _url = TweaksManager.GetGameConfigurationValue(_urlKey);
        if (_url == _currentURL || _url == null || _url == string.Empty || _url == "0")
        {
            _onCheckDone();
        }
        else
        {
            HTTPRequest.DoRequest(new HTTP.Request("GET", _url),
                (HTTP.Request r) => 
                {
                    _onNewURLGet(r.response.Text, _url);
                    _onCheckDone();
                },
                (int status, int code, string msg) => 
                {
                    Debug.LogError("Error getting settings:" + msg);
                    _onCheckDone();
                });
        }
    }
    
    /// <summary>
    /// Copies remote tunables into Blackboard's gameParams and writes them to gameParams.json. Each
    /// Parse helper leaves its field unchanged when the key is missing or unparseable, so the
    /// values already held stay as defaults.
    /// </summary>
    private void UpdateGameParams()
    {
        GameParams _gameParams = Blackboard.Instance.gameParams;

        ParseFloat(TweaksManager.GetGameConfigurationValue("rechargingSpeed"), ref _gameParams.rechargingSpeed);
        ParseInt(TweaksManager.GetGameConfigurationValue("fuelCells"), ref _gameParams.fuelCells);
        ParseFloat(TweaksManager.GetGameConfigurationValue("multiplayerRechargingSpeed"), ref _gameParams.multiplayerRechargingSpeed);
        ParseInt(TweaksManager.GetGameConfigurationValue("multiplayerFuelCells"), ref _gameParams.multiplayerFuelCells);
        ParseBool(TweaksManager.GetGameConfigurationValue("refillCostByIAP"), ref _gameParams.refillCostByIAP);
        ParseInt(TweaksManager.GetGameConfigurationValue("refillCostInDiamonds"), ref _gameParams.refillCostInDiamonds);
        ParseBool(TweaksManager.GetGameConfigurationValue("remotelyDisabledAds"), ref _gameParams.remotelyDisabledAds);
        ParseInt(TweaksManager.GetGameConfigurationValue("sessionsPerAd"), ref _gameParams.sessionsPerAd);
        ParseInt(TweaksManager.GetGameConfigurationValue("bestCoinsValue"), ref _gameParams.bestCoinsValue);
        ParseInt(TweaksManager.GetGameConfigurationValue("bestDiamondsValue"), ref _gameParams.bestDiamondsValue);

        ParseInt(TweaksManager.GetGameConfigurationValue("coinspack0"), ref _gameParams.coinspack0);
        ParseInt(TweaksManager.GetGameConfigurationValue("coinspack1"), ref _gameParams.coinspack1);
        ParseInt(TweaksManager.GetGameConfigurationValue("coinspack2"), ref _gameParams.coinspack2);
        ParseInt(TweaksManager.GetGameConfigurationValue("coinspack3"), ref _gameParams.coinspack3);
        ParseInt(TweaksManager.GetGameConfigurationValue("coinspack4"), ref _gameParams.coinspack4);
        ParseInt(TweaksManager.GetGameConfigurationValue("coins2pack0"), ref _gameParams.coins2pack0);
        ParseInt(TweaksManager.GetGameConfigurationValue("coins2pack1"), ref _gameParams.coins2pack1);
        ParseInt(TweaksManager.GetGameConfigurationValue("coins2pack2"), ref _gameParams.coins2pack2);
        ParseInt(TweaksManager.GetGameConfigurationValue("coins2pack3"), ref _gameParams.coins2pack3);
        ParseInt(TweaksManager.GetGameConfigurationValue("coins2pack4"), ref _gameParams.coins2pack4);

        string _dailyRacesStartTimeStr = TweaksManager.GetGameConfigurationValue("dailyRacesStartTime");
        // The value is expected as "H:M". A string with no ':' keeps the old minutes.
        if (_dailyRacesStartTimeStr != null)
        {
            // For example, "18:30" gives hour 18 and minutes 30.
            string[] _dailyRacesStartTime = _dailyRacesStartTimeStr.Split(':');
            ParseInt(_dailyRacesStartTime[0], ref _gameParams.dailyRacesStartTimeHour);
            ParseInt(_dailyRacesStartTime.Length > 1 ? _dailyRacesStartTime[1] : null, ref _gameParams.dailyRacesStartTimeMinutes);
        }

        ParseInt(TweaksManager.GetGameConfigurationValue("gachaMachinePrice"), ref _gameParams.gachaMachinePrice);

        System.Collections.ArrayList _gachaRewardSequence = TweaksManager.GetGameConfigurationArray("gachaRewardSequence");
        if (_gachaRewardSequence != null)
        {
            // The array is rebuilt at the remote list's size, so an element that fails to parse
            // stays 0 instead of keeping an earlier value.
            _gameParams.gachaRewardSequence = new int[_gachaRewardSequence.Count];
            for (int i = 0; i < _gachaRewardSequence.Count; i++)
            {
                ParseInt(_gachaRewardSequence[i].ToString(), ref _gameParams.gachaRewardSequence[i]);
            }
        }

        System.Collections.ArrayList _gachaDefaultChances = TweaksManager.GetGameConfigurationArray("gachaDefaultChances");
        if (_gachaDefaultChances != null)
        {
            // Same rebuild for the chances: an unparseable element stays 0.
            _gameParams.gachaDefaultChances = new float[_gachaDefaultChances.Count];
            for (int i = 0; i < _gachaDefaultChances.Count; i++)
            {
                ParseFloat(_gachaDefaultChances[i].ToString(), ref _gameParams.gachaDefaultChances[i]);
            }
        }
        
        ParseFloat(TweaksManager.GetGameConfigurationValue("inGameRewardNitro"), ref _gameParams.inGameRewards.nitro);
        ParseFloat(TweaksManager.GetGameConfigurationValue("inGameRewardNitroChainMult"), ref _gameParams.inGameRewards.nitroChainMult);
        ParseFloat(TweaksManager.GetGameConfigurationValue("inGameRewardOvertake"), ref _gameParams.inGameRewards.overtake);
        ParseFloat(TweaksManager.GetGameConfigurationValue("inGameRewardDrift"), ref _gameParams.inGameRewards.drift);
        ParseInt(TweaksManager.GetGameConfigurationValue("numBossesToUnlockDailyRaces"), ref _gameParams.numBossesToUnlockDailyRaces);
        ParseInt(TweaksManager.GetGameConfigurationValue("numBossesToUnlockMultiplayer"), ref _gameParams.numBossesToUnlockMultiplayer);
        // Remote values below these floors are raised, so a remote 1 becomes 2 for daily races and
        // 3 for multiplayer.
        _gameParams.numBossesToUnlockDailyRaces = Mathf.Max(2, _gameParams.numBossesToUnlockDailyRaces);
        _gameParams.numBossesToUnlockMultiplayer = Mathf.Max(3, _gameParams.numBossesToUnlockMultiplayer);
        ParseBool(TweaksManager.GetGameConfigurationValue("useNewMatchMakingMode"), ref _gameParams.useNewMatchMakingMode);

        DataStore.Save<GameParams>(_gameParams, DataStore.persistentDataPath + "/gameParams.json");
    }

    /// <summary>
    /// Dismisses the loading popup that Init created, starts a one-second fade and, when the fader
    /// reports the fade is done, loads the next scene. That scene is a fixed tutorial race when the
    /// main tutorial has not started, and main_menu otherwise.
    /// </summary>
    private void Finish()
    {
        finishing = true;
        miniLoadingPopUp.Dismiss(() => {});
        fader.Fade(Fader.FadeType.FadeIn, 1.0f);
        fader.onFadeFinish += (Fader.FadeType fType) => 
        {
            if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.NOT_STARTED)
            {
                Blackboard.Instance.raceConfig.circuitIdx = 4;
                Blackboard.Instance.raceConfig.nLaps = 8;
                Blackboard.Instance.raceConfig.nCars = 1;
                Blackboard.Instance.raceConfig.gameMode = Blackboard.GameMode.Championship;
                Blackboard.Instance.raceConfig.careerSettings.ignoreCareerSettings = false;
                GameAnalytics.NewDesignEvent("Tutorial:2:StartLoading_2");
                // The tutorial race's scene depends on the build type; any type other than Dirt or
                // Boat loads the F1 track.
                switch (BuildManager.Instance.GetTypeBuild())
                {
                    case TypeBuild.Dirt:
                    SceneLoader.LoadScene("track_dirt_03");
                    break;

                    case TypeBuild.Boat:
                    SceneLoader.LoadScene("Water_Track_3");
                    break;

                    default:
                    SceneLoader.LoadScene("track_F1_03");
                    break;
                }
            }
            else
            {
                SceneLoader.LoadScene("main_menu");
            }
        };
	}
    
    /// <summary>
    /// Writes _f only when parsing succeeds, using the invariant culture so "0.5" reads the same on
    /// every device locale. Otherwise, null included, it logs, returns false and leaves _f as it
    /// was.
    /// </summary>
    private bool ParseFloat(string _str, ref float _f)
    {
        float _tempFloat;
        if (float.TryParse(_str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _tempFloat))
        {
            _f = _tempFloat;
            return true;
        }
        Debug.LogError("ERROR Value float received is " + _str);
        return false;
    }

    /// <summary>
    /// Same contract as ParseFloat, but int.TryParse here uses the current culture.
    /// </summary>
    private bool ParseInt(string _str, ref int _i)
    {
        int _tempInt;
        if (int.TryParse(_str, out _tempInt))
        {
            _i = _tempInt;
            return true;
        }
        Debug.LogError("ERROR Value INT received is " + _str);
        return false;
    }

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any letter case; values such as "1" or "yes" are
    /// rejected and leave _b unchanged.
    /// </summary>
    private bool ParseBool(string _str, ref bool _b)
    {
        bool _tempBool;
        if (bool.TryParse(_str, out _tempBool))
        {
            _b = _tempBool;
            return true;
        }
        Debug.LogError("ERROR Value bool received is " + _str);
        return false;
    }
}
