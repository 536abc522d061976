/*
 * Chooses which of several map GameObjects is active and exposes it as CurrentMap through a static
 * Instance set by the first Awake. Awake copies each entry's TextsColor onto its Map.
 * GetMapByIndex and GetRandomMap hide all maps, activate one and record it, and an optional test
 * map overrides both when TestMapEnabled is set. Only GetRandomMap raises OnMapChanged.
 */
using GameEnvironment.GameMap;
using QuickPool;
using System;
using UnityEngine;

namespace GameEnvironment
{
    public class EnvironmentController : MonoBehaviour
    {
        private static EnvironmentController _instance;

        public static EnvironmentController Instance => _instance;

        [SerializeField] private EnvironmentMapSettings[] _maps;
        [SerializeField] private EnvironmentMapSettings _testMap;
        /// <summary>
        /// Any value outside 0 to _maps.Length - 1, including the default -1, means GetRandomMap
        /// picks at random.
        /// </summary>
        [SerializeField] private int _forceMapUse = -1;
        private Map _currentMap;
        public Map CurrentMap => _currentMap;

        public bool TestMapEnabled = false;

        public event Action<EnvironmentMapSettings> OnMapChanged;

        private void Awake()
        {
            // A later instance does not replace the first, but it still runs the colour copy for
            // its own maps.
            if(_instance == null)
            {
                _instance = this;
            }

            // Only the _maps entries get their colour copied; the test map's TextsColor is not
            // copied here.
            for (int i = 0; i < _maps.Length; i++)
            {
                _maps[i].EnvironmentMap.TextsColor = _maps[i].TextsColor;
            }
        }

        private void HideAllMaps()
        {
            for (int i = 0; i < _maps.Length; i++)
            {
                _maps[i].EnvironmentMap.gameObject.SetActive(false);
            }

            if(_testMap != null && _testMap.EnvironmentMap != null)
            {
                _testMap.EnvironmentMap.gameObject.SetActive(false);
            }
        }

        public int GetIndexByMap(Map map)
        {
            for (int i = 0; i < _maps.Length; i++)
            {
                if (_maps[i].EnvironmentMap == map)
                {
                    return i;
                }
            }

            // A map that is not in _maps also gives 0, which is the same result as for the first
            // map.
            return 0;
        }

        public Map GetMapByIndex(int index)
        {
            HideAllMaps();

            // With the test map enabled, the index is ignored and no OnMapChanged event is raised.
            if (TestMapEnabled && _testMap != null)
            {
                _currentMap = _testMap.EnvironmentMap;
                _currentMap.gameObject.SetActive(true);

                return _testMap.EnvironmentMap;
            }

            _currentMap = _maps[index].EnvironmentMap;
            _currentMap.gameObject.SetActive(true);

            return _maps[index].EnvironmentMap;
        }

        public Map GetRandomMap()
        {
            if (TestMapEnabled && _testMap != null)
            {
                HideAllMaps();

                _currentMap = _testMap.EnvironmentMap;
                _currentMap.gameObject.SetActive(true);

                OnMapChanged?.Invoke(_testMap);

                return _testMap.EnvironmentMap;
            }

            // Example: with 3 maps, a _forceMapUse of 1 always yields the second map, while 5 or
            // -1 falls through to a random pick.
            if(_forceMapUse < 0 || _forceMapUse >= _maps.Length)
            {
                int index = UnityEngine.Random.Range(0, _maps.Length);

                // Picking the map that is already current skips hiding and reactivating it, but
                // OnMapChanged still fires for that same map.
                if (_maps[index].EnvironmentMap != _currentMap)
                {
                    HideAllMaps();

                    _currentMap = _maps[index].EnvironmentMap;
                    _currentMap.gameObject.SetActive(true);
                }
            
                OnMapChanged?.Invoke(_maps[index]);

                return _currentMap;
            }
            else
            {
                if (_maps[_forceMapUse].EnvironmentMap != _currentMap)
                {
                    HideAllMaps();

                    _currentMap = _maps[_forceMapUse].EnvironmentMap;
                    _currentMap.gameObject.SetActive(true);
                }

                OnMapChanged?.Invoke(_maps[_forceMapUse]);

                return _currentMap;
            }
            
        }
    }
}
