/*
 * Keeps one CriticalZoneData record per zone name as zones report in. On request it sends one
 * GameAnalytics design event for each nonzero critical or dead counter, labelled with race state,
 * category, race, scene and circuit.
 */
using GameAnalyticsSDK;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CriticalZoneManager : MonoBehaviour
{
    private static CriticalZoneManager instance;
    public static CriticalZoneManager Instance {
        get {
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this.gameObject.GetComponent<CriticalZoneManager>();
        }
    }

    public List<CriticalZoneData> criticalPool = new List<CriticalZoneData>();

    public void SaveCriticalData(CriticalZoneData _criticalData)
    {
        // Drops the first earlier record with the same name and appends the new one, so the pool
        // holds each zone's latest counters.
        CriticalZoneData _oldCriticalData = criticalPool.Find(x => x.name == _criticalData.name);
        criticalPool.Remove(_oldCriticalData);
        criticalPool.Add(_criticalData);
    }

    public void SendAnalyticsData(string _category, string _raceName, string circuitName)
    {
        string _state = String.Empty;
        string[] splitedSceneName = SceneManager.GetActiveScene().name.Split('_');
        // Keeps parts 0 and 2 of the underscore-split scene name, so the name needs at least three
        // parts; "track_F1_03" gives "track_03_".
        string completeName = splitedSceneName[0] + "_" + splitedSceneName[2] + "_";
        if (Blackboard.Instance.saveGame.firstTime)
            _state = "first_Time";
        else
            _state = "other_Time";

        // A replay overrides the first-time label whatever the firstTime flag says.
        if (Blackboard.Instance.saveGame.replay)
            _state = "replay";
        
        for (var i = 0; i < criticalPool.Count; i++)
        {
            // Zones that were never entered, or had only short stays, send nothing.
            if (criticalPool[i].criticalCounter > 0)
            {
                // The category is prefixed with "Category_0", so category "3" gives "Category_03";
                // the counter is sent as the event value.
                GameAnalytics.NewDesignEvent("CriticalZones:Race_State_" + _state + ":Category_0" + _category + "_" + _raceName + ":" + completeName + circuitName + ":" + criticalPool[i].name, criticalPool[i].criticalCounter);
            }
            if (criticalPool[i].deadCounter > 0)
            {
                GameAnalytics.NewDesignEvent("DeadZones:Race_State_" + _state + ":Category_0" + _category + "_" + _raceName + ":" + completeName + circuitName + ":" + criticalPool[i].name, criticalPool[i].deadCounter);
            }
        }
    }
}
