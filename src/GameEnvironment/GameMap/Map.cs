/*
 * Scene-side data for one battlefield: spawn point lists, two single spawn points, a menu camera
 * anchor and a fatality backdrop sprite. GetRandomSpawnPointsPair builds a random left/right pair
 * from _spawnPoints, while the apple-shooting and tutorial methods return preset pairs. The
 * backdrop is faded out on Start and tweened to its colour by ShowFatalityBack.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameEnvironment.GameMap
{
    public class Map : MonoBehaviour
    {
        [SerializeField] private List<Transform> _spawnPoints;
        [SerializeField] private Transform _birdsHuntSpawnPoint;
        [SerializeField] private Transform _rewardCharacterSpawnPoint;

        [SerializeField] private List<PointsPair> _spawnPointsAppleShooting;
        [SerializeField] private int _tutorialSpawnPointA = 0;
        [SerializeField] private int _tutorialSpawnPointB = 1;

        [SerializeField] private SpriteRenderer _fatalityBack;
        [SerializeField] private UnityEngine.Color _fatalityBackColor;

        [SerializeField] private Transform _menuCameraPosition;

        public UnityEngine.Color TextsColor { get; set; }

        public Transform BirdsHuntSpawnPoint => _birdsHuntSpawnPoint;
        public Transform RewardCharacterSpawnPoint => _rewardCharacterSpawnPoint;

        public Transform MenuCameraPosition => _menuCameraPosition;

        private void Start()
        {
            HideFatalityBack();
        }

        /// <summary>
        /// Returns null when basePoint is not one of _spawnPoints. Otherwise it returns the points
        /// on the chosen side whose horizontal distance is 30 to 50 inclusive. Example: for a base
        /// at x=10, the right side gives the points with x from 40 to 60.
        /// </summary>
        private List<Transform> GetFreePoints(Transform basePoint, bool getRight)
        {
            if (_spawnPoints != null && _spawnPoints.Contains(basePoint))
            {
                if (getRight)
                {
                    return _spawnPoints.Where(p => p.position.x > basePoint.position.x && Mathf.Abs(p.position.x - basePoint.position.x) >= 30 && Mathf.Abs(p.position.x - basePoint.position.x) <= 50).ToList();
                }
                else
                {
                    return _spawnPoints.Where(p => p.position.x < basePoint.position.x && Mathf.Abs(basePoint.position.x - p.position.x) >= 30 && Mathf.Abs(p.position.x - basePoint.position.x) <= 50).ToList();
                }
            }

            return null;
        }

        public void ShowFatalityBack()
        {
            if(_fatalityBack != null)
            {
                _fatalityBack.gameObject.SetActive(true);

                // DOColor tweens alpha too, so an opaque _fatalityBackColor brings the sprite back
                // from the zero alpha that HideFatalityBack leaves.
                _fatalityBack.DOColor(_fatalityBackColor, 2f);
            }
        }

        public void HideFatalityBack()
        {
            if (_fatalityBack != null)
            {
                // Only fades the sprite; the GameObject stays active.
                _fatalityBack.DOFade(0f, 2f);
            }
        }

        public PointsPair GetTutorialSpawnPoint()
        {
            // Builds a new pair on each call. The indices refer to the current order of
            // _spawnPoints, which GetRandomSpawnPointsPair re-sorts by x, so the same indices can
            // name different points before and after that call.
            var pointsPair = new PointsPair();

            pointsPair.LeftPoint = _spawnPoints[_tutorialSpawnPointA];
            pointsPair.RightPoint = _spawnPoints[_tutorialSpawnPointB];

            return pointsPair;
        }

        /// <summary>
        /// Needs more than two spawn points, else returns null. The left point comes from the left
        /// half after sorting by x, and the right point from 30 to 50 units to its right (the
        /// rightmost point when none lies there).
        /// </summary>
        public PointsPair GetRandomSpawnPointsPair()
        {
            if(_spawnPoints != null && _spawnPoints.Count > 2)
            {
                // The sorted list replaces the field itself, so the order persists for later calls
                // and for the tutorial indices.
                _spawnPoints = _spawnPoints.OrderBy(point => point.position.x).ToList();

                var pointsPair = new PointsPair();

                // The integer Random.Range excludes its upper bound. Example: with 5 points, index
                // is 0 or 1, which are the two leftmost points.
                var index = Random.Range(0, _spawnPoints.Count / 2);
                pointsPair.LeftPoint = _spawnPoints[index];

                var freePoints = GetFreePoints(pointsPair.LeftPoint, true);
                if(freePoints != null)
                {
                    // If no point lies in the distance band, the rightmost point is taken.
                    var randomIndex = Random.Range(0, freePoints.Count);

                    pointsPair.RightPoint = freePoints.Count > 0 ? freePoints[randomIndex] : _spawnPoints[_spawnPoints.Count - 1];
                }

                return pointsPair;
            }

            return null;
        }

        public PointsPair GetRandomSpawnPointsPairForAppleShooting()
        {
            if(_spawnPointsAppleShooting != null && _spawnPointsAppleShooting.Any())
            {
                // Returns the stored PointsPair instance itself, so a caller that edits it changes
                // the map's own entry.
                int index = Random.Range(0, _spawnPointsAppleShooting.Count);

                return _spawnPointsAppleShooting[index];
            }

            return null;
        }
    }
}
