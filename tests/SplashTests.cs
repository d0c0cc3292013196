/*
 * Checks what the splash scene loads and stores on start. Serve answers HTTP requests on the
 * loopback address from a dictionary, GAME_SETTINGS_URL points the game at the served
 * settings.json, and Launch steps frames in real time until the active scene is no longer the
 * splash. The tests then read gameParams.json, careerDef.json and the Blackboard. The first test's
 * second run reuses the same server by replacing dictionary entries, which works because the
 * serving thread looks each path up on every request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class SplashTests
{
    /// <summary>
    /// Serves each path's text from 127.0.0.1 on a free port, and gives the base URL.
    /// </summary>
    private static string Serve(Dictionary<string, string> _files)
    {
        // Binding to port 0 makes the system pick a free port; the probe is stopped so the
        // HttpListener can take that port.
        TcpListener _probe = new TcpListener(IPAddress.Loopback, 0);
        _probe.Start();
        int _port = ((IPEndPoint)_probe.LocalEndpoint).Port;
        _probe.Stop();
        HttpListener _listener = new HttpListener();
        _listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
        _listener.Start();
        new Thread(() =>
        {
            while (_listener.IsListening)
            {
                // GetContext blocks until the next request arrives.
                HttpListenerContext _context = _listener.GetContext();
                string _text;
                // A path not in the dictionary gets 404 with the body "missing", because _text is
                // then null.
                _context.Response.StatusCode = _files.TryGetValue(_context.Request.Url.AbsolutePath, out _text) ? 200 : 404;
                byte[] _body = Encoding.UTF8.GetBytes(_text ?? "missing");
                _context.Response.OutputStream.Write(_body, 0, _body.Length);
                _context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return "http://127.0.0.1:" + _port;
    }

    /// <summary>
    /// Launches the game at the splash and runs frames, in real time, until a scene is loaded.
    /// </summary>
    private static string Launch()
    {
        SceneManager.LoadScene("splash");
        Engine.Frame();
        // Up to 600 frames with 33 ms sleeps, about 20 seconds, so the served downloads have
        // wall-clock time to finish.
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().name == "splash"; i++)
        {
            Engine.Frame();
            Thread.Sleep(33);
        }
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void FreshSaveTakesServedSettingsAndGoesToTheTutorialRace()
    {
        string _data = EngineCollection.Fresh();
        Dictionary<string, string> _files = new Dictionary<string, string>();
        string _url = Serve(_files);
        // A value that does not parse (sessionsPerAd) keeps the old one.
        _files["/settings.json"] = "{\"fuelCells\":\"7\",\"dailyRacesStartTime\":\"9:30\",\"gachaRewardSequence\":[5,6],\"numBossesToUnlockDailyRaces\":1,\"sessionsPerAd\":\"many\",\"careerURLKey\":\"" + _url + "/career.json\"}";
        _files["/career.json"] = "{\"tier\":[{\"multiplayerReward\":77}]}";
        Environment.SetEnvironmentVariable("GAME_SETTINGS_URL", _url + "/settings.json");

        Assert.Equal("track_F1_03", Launch());

        GameParams _params = JsonFx.Json.JsonReader.Deserialize<GameParams>(File.ReadAllText(_data + "/gameParams.json"));
        Assert.Equal(7, _params.fuelCells);
        Assert.Equal(9, _params.dailyRacesStartTimeHour);
        Assert.Equal(30, _params.dailyRacesStartTimeMinutes);
        Assert.Equal(new[] { 5, 6 }, _params.gachaRewardSequence);
        Assert.Equal(2, _params.numBossesToUnlockDailyRaces);
        Assert.Equal(3, _params.sessionsPerAd);
        Assert.Equal(77, Blackboard.Instance.careerDef.tier[0].multiplayerReward);
        Assert.True(File.Exists(_data + "/careerDef.json"));
        Assert.Equal(_url + "/career.json", Blackboard.Instance.saveGame.careerURL);
        // A fresh save goes to the tutorial race: circuit 4, 8 laps, one car.
        Assert.Equal(4, Blackboard.Instance.raceConfig.circuitIdx);
        Assert.Equal(8, Blackboard.Instance.raceConfig.nLaps);
        Assert.Equal(1, Blackboard.Instance.raceConfig.nCars);
        Assert.Equal(new[] { "design Tutorial:1:StartLoading_1", "design Start_app:Category_00: = 1" }, GameAnalyticsSDK.GameAnalytics.events.GetRange(0, 2));

        // A start time with no minutes keeps the old ones, and a device that writes decimals with
        // a comma reads the served ones as written.
        _data = EngineCollection.Fresh();
        // The second run starts from a new data folder; the server keeps running with the replaced
        // settings.
        _files["/settings.json"] = "{\"rechargingSpeed\":\"0.5\",\"dailyRacesStartTime\":\"9\"}";
        Environment.SetEnvironmentVariable("GAME_SETTINGS_URL", _url + "/settings.json");
        CultureInfo _culture = CultureInfo.CurrentCulture;
        // German culture writes decimals with a comma, so "0.5" must still be read as 0.5 here.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("track_F1_03", Launch());
        }
        finally
        {
            // The culture is restored in finally, so a failed launch does not leave it for later
            // tests.
            CultureInfo.CurrentCulture = _culture;
        }
        _params = JsonFx.Json.JsonReader.Deserialize<GameParams>(File.ReadAllText(_data + "/gameParams.json"));
        // "9" has no minutes, so the minutes stay 0 from the fresh folder.
        Assert.Equal(new[] { 9, 0 }, new[] { _params.dailyRacesStartTimeHour, _params.dailyRacesStartTimeMinutes });
        Assert.Equal(0.5f, _params.rechargingSpeed);
    }

    [Fact]
    public void WithoutSettingsASavePastTheTutorialGoesToTheMenuAndCountsRuns()
    {
        string _data = EngineCollection.Fresh();
        // A save on tutorial state 1 that has been run once.
        File.WriteAllText(_data + "/saveGame.json", "{\"tutorialInfo\":{\"mainTutorialState\":1},\"runCount\":1}");
        Assert.Equal("main_menu", Launch());
        Assert.Equal(2, Blackboard.Instance.saveGame.runCount);
        // The run count goes from 1 to 2, and with no gameParams.json, no settings were stored.
        Assert.False(File.Exists(_data + "/gameParams.json"));
    }
}
