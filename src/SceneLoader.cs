using System;
using UnityEngine.SceneManagement;

public static class SceneLoader
{
    public static void LoadScene(string _sceneName, bool _showLoading = true, Action _onLoaded = null)
    {
        SceneManager.LoadScene(_sceneName);
    }
}
