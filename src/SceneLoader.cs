using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneLoader
{
    /// <summary>
    /// The next scene starts at normal speed, also when it is loaded from a paused race.
    /// </summary>
    public static void LoadScene(string _sceneName, bool _showLoading = true, Action _onLoaded = null)
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(_sceneName);
    }
}
