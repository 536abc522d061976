/*
 * Declares ErrorCallback, the handler signature that receives a PlayFabError.
 */
using PlayFab.SharedModels;
using PlayFab.Internal;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
    public delegate void ErrorCallback(PlayFabError error);
}
