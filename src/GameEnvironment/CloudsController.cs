/*
 * Keeps a population of pooled cloud sprites drifting horizontally. Start spawns 20 clouds at
 * random points, and each Update moves every cloud, ages it and replaces any cloud past its
 * lifetime. Expired clouds are despawned and first gathered in _unusedClouds, so no element is
 * removed from _spawnedClouds while the aging loop indexes it. ClearUnusedClouds then removes each
 * expired cloud and spawns a replacement, so the count stays at 20 unless a pool spawn returns
 * null.
 */
using DG.Tweening;
using QuickPool;
using System.Collections.Generic;
using UnityEngine;

namespace GameEnvironment
{
    public class CloudsController : MonoBehaviour
    {
        [SerializeField] private GameObject _cloudPrefab;
        [SerializeField] private CloudsControllerBounds _bounds;
        private List<EnvironmentCloud> _spawnedClouds;
        private List<EnvironmentCloud> _unusedClouds;

        private void Start()
        {
            _spawnedClouds = new List<EnvironmentCloud>();
            _unusedClouds = new List<EnvironmentCloud>();

            for (int i = 0; i < 20; i++)
            {
                CreateNewCloud(GetRandomPoint());
            }
        }

        private void Update()
        {
            // If every spawn failed and the list is empty, Update does nothing, and no respawn is
            // ever attempted.
            if(_spawnedClouds != null && _spawnedClouds.Count > 0)
            {
                MoveClouds(Time.deltaTime);

                CheckCloudsLifetime();

                ClearUnusedClouds();
            }
        }

        private CloudSettings GetRandomPoint()
        {
            CloudSettings setup = new CloudSettings();

            Vector2 point = new Vector2();

            // Each side is chosen with even odds. Example: with the controller at (0,0), Width 20
            // and Height 10, a left cloud gets x in [-10,0] and y in [0,5] and moves +x. A right
            // cloud gets x in [0,10] and moves -x, so clouds on either side head toward the
            // middle.
            if (Random.Range(0, 100) < 50)
            {
                point.x = Random.Range(transform.position.x, transform.position.x - _bounds.Width / 2);
                point.y = Random.Range(transform.position.y, transform.position.y + _bounds.Height / 2);

                setup.MovementDirection = new Vector3(1f, 0f, 0f);
            }
            else
            {
                point.x = Random.Range(transform.position.x, transform.position.x + _bounds.Width / 2);
                point.y = Random.Range(transform.position.y, transform.position.y + _bounds.Height / 2);

                setup.MovementDirection = new Vector3(-1f, 0f, 0f);
            }

            setup.Position = point;

            return setup;
        }

        private void CreateNewCloud(CloudSettings setup)
        {
            // Returns silently when the pool gives null, so the cloud count drops by one rather
            // than being retried.
            var cloud = PoolsManager.Spawn(_cloudPrefab, setup.Position, Quaternion.identity);

            if (cloud != null)
            {
                cloud.transform.SetParent(transform);

                var component = cloud.GetComponent<EnvironmentCloud>();
                // The Vector3 direction is implicitly converted to the Vector2 field, which drops
                // z, and z is 0 anyway.
                component.MovementDirection = setup.MovementDirection;
                // MoveClouds multiplies this by deltaTime, so clouds travel 0.1 to 1 units per
                // second.
                component.Speed = Random.Range(0.1f, 1f);

                // Timing trace for a 20 s lifetime: the cloud fades in over 0 to 2 s, fades out
                // from 2 s to 12 s (half the lifetime), and stays invisible until it is despawned
                // once LifeTime passes 20.
                var targetLifeTime = Random.Range(10f, 30f);
                component.TargetLifeTime = targetLifeTime;

                // Alpha is set to 0 before the fade-in, so a pooled object reused with leftover
                // alpha still starts transparent.
                var color = component.SpriteRenderer.color;
                color.a = 0f;
                component.SpriteRenderer.color = color;
                component.SpriteRenderer.DOFade(1f, 2f).OnComplete(() => {
                    component.SpriteRenderer.DOFade(0f, targetLifeTime / 2f);
                });

                // A reused pooled component keeps its old LifeTime, so it must be reset here or
                // the cloud would expire at once.
                component.LifeTime = 0;

                _spawnedClouds.Add(component);
            }
        }

        private void MoveClouds(float deltaTime)
        {
            for (int i = 0; i < _spawnedClouds.Count; i++)
            {
                // Translate moves in the cloud's own local space by default; with an unrotated
                // cloud this matches world x.
                _spawnedClouds[i].transform.Translate(_spawnedClouds[i].MovementDirection * _spawnedClouds[i].Speed * deltaTime);
            }
        }

        private void CheckCloudsLifetime()
        {
            for (int i = 0; i < _spawnedClouds.Count; i++)
            {
                // The comparison is strict, and an expired cloud no longer ages. The cloud stays
                // in _spawnedClouds until ClearUnusedClouds runs later in the same Update.
                if(_spawnedClouds[i].LifeTime > _spawnedClouds[i].TargetLifeTime)
                {
                    _spawnedClouds[i].gameObject.Despawn();

                    _unusedClouds.Add(_spawnedClouds[i]);
                }
                else
                {
                    _spawnedClouds[i].LifeTime += Time.deltaTime;
                }
            }
        }

        private void ClearUnusedClouds()
        {
            if (_unusedClouds != null && _unusedClouds.Count > 0)
            {
                for (int i = 0; i < _unusedClouds.Count; i++)
                {
                    // The Contains guard means a cloud listed twice is removed and replaced only
                    // once.
                    if (_spawnedClouds.Contains(_unusedClouds[i]))
                    {
                        _spawnedClouds.Remove(_unusedClouds[i]);

                        CreateNewCloud(GetRandomPoint());
                    }
                }

                // Cleared after every pass, so _unusedClouds holds entries only between
                // CheckCloudsLifetime and ClearUnusedClouds within one Update.
                _unusedClouds.Clear();
            }
        }
    }
}
