/*
 * Looks up the app's current version on its store web page and reports it through callbacks.
 * Checking stores the callbacks and starts CheckCoroutine, which downloads the page and tries two
 * patterns to extract a version. The check ends in SetLoaded or Failed. _inProgress stops a second
 * check from starting while one runs, and a found version is cached in _lastLoaded.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class VersionCheckManager : MonoBehaviour
{
    private bool _alreadyLoaded;
    private Action<string> _callback;
    private Action _failed;
    private bool _forceUpdate;
    private bool _inProgress;

    private string _lastLoaded = string.Empty;

    public string CountryCode = "us";

    /// <summary>
    /// Callbacks are replaced on every call, so a check that is already running reports to the
    /// newest ones. The coroutine is started by its name.
    /// </summary>
    public void Checking(Action<string> callback, Action failed, bool forceUpdate = false)
    {
        _callback = callback;
        _failed = failed;
        _forceUpdate = forceUpdate;
        StartCoroutine("CheckCoroutine");
    }

    public IEnumerator CheckCoroutine()
    {
        // A start made while a check is running ends here.
        if (_inProgress)
            yield break;

        // A cached version is reported at once unless forceUpdate is set.
        if (_alreadyLoaded && !_forceUpdate)
            Callback(_lastLoaded);

        _inProgress = true;

        using var wwwGoogle = new WWW(string.Format("https://play.google.com/store/apps/details?id={0}&hl=en", Application.identifier));
        yield return wwwGoogle;
        if (wwwGoogle.isDone)
            try
            {
                var responseString = wwwGoogle.text;
                var regexGoogle =
                    new Regex(
                        "<div[^>]*?>Current\\sVersion<\\/div><span[^>]*?><div><span[^>]*?>(.*?)<\\/span><\\/div><\\/span><\\/div><div[^>]*?>.*?><span[^>]*?>.*?<\\/span>");
                var matchVersion = regexGoogle.Match(responseString);
                // Group 1 of the first pattern holds the version text when the page layout matches
                // it.
                if (matchVersion.Success && matchVersion.Groups[1].Success)
                {
                    SetLoaded(matchVersion.Groups[1].Value);
                    yield break;
                }

                // Fallback: the first span whose text starts with a digit.
                var regex = new Regex("<span[^>]*?>[0-9]{1,3}[\\.[0-9]{1,9}]*<\\/span>");
                matchVersion = regex.Match(responseString);

                if (matchVersion.Success)
                {
                    // Only the text between the first '>' and the next '<' is kept, and only if
                    // every character is a digit or a dot. For example, <span class=v>1.2.3</span>
                    // yields 1.2.3, while 1.2a is rejected.
                    var s = matchVersion.Value;
                    var indexOf = s.IndexOf('>');
                    if (indexOf >= 0)
                    {
                        s = s.Substring(indexOf + 1);
                        indexOf = s.IndexOf('<');
                        if (indexOf >= 0)
                        {
                            s = s.Substring(0, indexOf);
                            var result = false;
                            for (var i = 0; i < s.Length; i++)
                                if (char.IsDigit(s[i]) || s[i] == '.')
                                    result = true;
                                else
                                {
                                    result = false;
                                    break;
                                }

                            if (result)
                            {
                                SetLoaded(s);
                                yield break;
                            }

                            Debug.Log("Incorrect parsed version string: " + s);
                        }
                    }
                }

                Debug.Log("Version check from google play failed");
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

        // Reached when nothing matches, when the string is rejected, and after a caught exception.
        Failed();
    }

    [ContextMenu("Test google version")]
    private void TestGoogleWebVersion()
    {
        StartCoroutine(TestGoogleWebVersionRoutine());
    }

    private IEnumerator TestGoogleWebVersionRoutine()
    {
        using var wwwGoogle = new WWW(string.Format("https://play.google.com/store/apps/details?id={0}&hl=en", Application.identifier));
        yield return wwwGoogle;
        if (wwwGoogle.isDone)
            try
            {
                var responseString = wwwGoogle.text;

                var regexGoogle =
                    new Regex(
                        "<div[^>]*?>Current\\sVersion<\\/div><span[^>]*?><div><span[^>]*?>(.*?)<\\/span><\\/div><\\/span><\\/div><div[^>]*?>.*?><span[^>]*?>.*?<\\/span>");

                var version = regexGoogle.Match(responseString);

                if (!version.Success)
                    version = new Regex("<span[^>]*?>[0-9]{1,3}[\\.[0-9]{1,9}]*<\\/span>").Match(responseString);

                Debug.Log("Version get: " + version.Success);

                if (version.Success && version.Groups[0].Success) Debug.Log("Version:" + version.Groups[0].Value);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
    }

    private void Callback(string version)
    {
        if (_callback != null)
            _callback(version);
    }

    /// <summary>
    /// The failure callback runs before _inProgress is cleared, so a check started from inside it
    /// stops at once.
    /// </summary>
    private void Failed()
    {
        if (_failed != null)
            _failed();
        _inProgress = false;
    }

    /// <summary>
    /// An empty version counts as a failure. A found version is cached, and the success callback
    /// runs before _inProgress is cleared, so calling Checking from inside that callback exits
    /// without a new check.
    /// </summary>
    private void SetLoaded(string version)
    {
        if (!string.IsNullOrEmpty(version))
        {
            _lastLoaded = version;
            _alreadyLoaded = true;
            Callback(_lastLoaded);
            _inProgress = false;
            return;
        }

        Failed();
    }
}
