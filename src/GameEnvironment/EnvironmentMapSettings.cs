/*
 * Inspector pairing of a Map with the text colour that EnvironmentController copies onto it in
 * Awake.
 */
using GameEnvironment.GameMap;
using System;
using UnityEngine;

namespace GameEnvironment
{
    [Serializable]
    public class EnvironmentMapSettings
    {
        public Map EnvironmentMap;
        public Color TextsColor;
    }
}
