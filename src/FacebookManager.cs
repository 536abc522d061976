using System;
using UnityEngine;

/// <summary>
/// Logs the player in to Facebook. Stand-in for the Facebook SDK: the login always succeeds for a
/// local user and the logout always finishes.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    private static FacebookManager _instance;

    /// <summary>
    /// Gets true when the player logged in with the login button.
    /// </summary>
    public Action<bool> OnFbLoggedIn;
    public Action OnFbLoggedOut;

    public static FacebookManager Instance => _instance;

    public bool IsLoggedIn { get; private set; }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    public void LogInFacebook()
    {
        IsLoggedIn = true;
        Debug.Log("Facebook: logged in as the local user");
        OnFbLoggedIn?.Invoke(true);
    }

    public void LogOutFacebook()
    {
        IsLoggedIn = false;
        Debug.Log("Facebook: logged out");
        OnFbLoggedOut?.Invoke();
    }
}
