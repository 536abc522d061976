using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Signs the device in to PlayFab at start and keeps the player's progress in its PlayFab user
/// data. Results arrive on the main thread in a later frame.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
    private static PlayFabManager _instance;

    private bool _isLoggingIn;

    /// <summary>
    /// Found on first use, because GameDataBase asks for it in its Awake, which may run before
    /// this Awake.
    /// </summary>
    public static PlayFabManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlayFabManager>();
            }
            return _instance;
        }
    }

    public bool IsLoggedIn => PlayFabClientAPI.IsClientLoggedIn();

    public event Action<bool> OnAuthResult;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void Start()
    {
        Login();
    }

    /// <summary>
    /// Signs in again after a failed sign-in; OnAuthResult reports the outcome.
    /// </summary>
    public void Reconnect()
    {
        if (!IsLoggedIn)
        {
            Login();
        }
    }

    private void Login()
    {
        if (_isLoggingIn)
        {
            return;
        }

        _isLoggingIn = true;
        var request = new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFailure);
    }

    private void OnLoginSuccess(LoginResult result)
    {
        _isLoggingIn = false;
        Debug.Log("PlayFab: signed in as " + result.PlayFabId);
        OnAuthResult?.Invoke(true);
    }

    private void OnLoginFailure(PlayFabError error)
    {
        _isLoggingIn = false;
        Debug.LogWarning("PlayFab: sign-in failed: " + error.ErrorMessage);
        OnAuthResult?.Invoke(false);
    }

    /// <summary>
    /// Loads all of the player's user data; onFailed runs when not signed in or the request fails.
    /// </summary>
    public void TryLoadFromCloud(Action<GetUserDataResult> onSuccess, Action onFailed)
    {
        if (!IsLoggedIn)
        {
            onFailed?.Invoke();
            return;
        }

        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), onSuccess, error =>
        {
            Debug.LogWarning("PlayFab: loading user data failed: " + error.ErrorMessage);
            onFailed?.Invoke();
        });
    }

    /// <summary>
    /// Writes the given keys to the player's user data; a null or empty value removes its key.
    /// Each save raises the cloud DataVersion by one.
    /// </summary>
    public void SaveOnCloud(Dictionary<string, string> data)
    {
        if (!IsLoggedIn)
        {
            Debug.LogWarning("PlayFab: not signed in, nothing saved to the cloud");
            return;
        }

        var request = new UpdateUserDataRequest
        {
            Data = new Dictionary<string, string>(),
            KeysToRemove = new List<string>()
        };
        foreach (var pair in data)
        {
            if (string.IsNullOrEmpty(pair.Value))
            {
                request.KeysToRemove.Add(pair.Key);
            }
            else
            {
                request.Data.Add(pair.Key, pair.Value);
            }
        }

        PlayFabClientAPI.UpdateUserData(request,
            result => Debug.Log("PlayFab: user data saved, version " + result.DataVersion),
            error => Debug.LogWarning("PlayFab: saving user data failed: " + error.ErrorMessage));
    }
}
