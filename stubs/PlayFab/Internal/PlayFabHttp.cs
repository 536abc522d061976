// Stand-in for the PlayFab SDK's PlayFabHttp (PlayFab.Internal): a request is served at once by the local cloud and
// its callback comes on the main thread in the next frame, as the SDK delivers its web replies. An offline device
// reaches nothing.
using System;
using System.Collections.Generic;
using System.IO;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab.Internal
{
    internal static class PlayFabHttp
    {
        private static readonly Queue<KeyValuePair<int, Action>> s_Replies = new Queue<KeyValuePair<int, Action>>();

        static PlayFabHttp()
        {
            EngineHost.BeforeUpdate += DeliverReplies;
            EngineHost.Cleared += s_Replies.Clear;
        }

        internal static void MakeApiCall<TResult>(Func<TResult> serve, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
            where TResult : PlayFabResultCommon
        {
            TResult result = null;
            PlayFabError error = null;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                error = new PlayFabError { ErrorMessage = "Cannot resolve destination host" };
            }
            else
            {
                try
                {
                    result = serve();
                }
                catch (PlayFabException e)
                {
                    error = e.Error;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    error = new PlayFabError { ErrorMessage = "Service unavailable: " + e.Message };
                }
            }
            s_Replies.Enqueue(new KeyValuePair<int, Action>(Time.frameCount, () =>
            {
                if (error != null)
                {
                    errorCallback?.Invoke(error);
                }
                else
                {
                    resultCallback?.Invoke(result);
                }
            }));
        }

        private static void DeliverReplies()
        {
            // Only what was queued in an earlier frame.
            while (s_Replies.Count > 0 && s_Replies.Peek().Key < Time.frameCount)
            {
                try
                {
                    s_Replies.Dequeue().Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    // A request the cloud refuses.
    internal sealed class PlayFabException : Exception
    {
        internal PlayFabException(string message) : base(message)
        {
            Error = new PlayFabError { ErrorMessage = message };
        }

        internal PlayFabError Error { get; }
    }
}
